/*
 * Shows a read-only list of amenity items as one text row each. It reuses a recycled row when one
 * is passed in and only sets that row's text.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Campground
{
  class CampAmenityAdditionalAdapter : BaseAdapter<CampAmenityItem>
  {
    List<CampAmenityItem> _caItems;
    Context _cContext; 
    LayoutInflater _liInflater;

    public CampAmenityAdditionalAdapter(Context cContext, List<CampAmenityItem> caItems) 
    { 
      _cContext = cContext; 
      _caItems = caItems; 
      _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
    }

    public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
    { 
      View vView = vConvertView; 
      CampAmenityItem caItem = _caItems[iPosition]; 

      if (caItem != null) 
      { 
        if (vView == null) 
        { 
          vView = _liInflater.Inflate(Resource.Layout.CampgroundAmenityItem, vgParent, false);
        }
        // No view holder is kept, so the text view is found again on every bind. A null item
        // returns the convert view unchanged.
        TextView tvText = (TextView)vView.FindViewById(Resource.Id.campground_amenityitem_textview);
        if (tvText != null)
        {
          tvText.Text = caItem.Text;
        }
      } 
      return vView; 
    }

    public override long GetItemId(int iPosition) 
    { 
      return iPosition; 
    } 

    public override int Count 
    { 
      get 
      { 
        return _caItems.Count; 
      } 
    }

    public override CampAmenityItem this[int iPosition] 
    { 
      get 
      { 
        return _caItems[iPosition]; 
      } 
    }
  }
}
