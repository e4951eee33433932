/*
 * Shows category titles in an Android list view, one inflated row per category. Rows are reused
 * when a convert view is supplied, and the title view is looked up and set again on every bind.
 * UpdateItems replaces the backing list without raising any change notification.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Renvedor.Mobile.AL.Offers
{
    class OfferCategoryListAdapter : BaseAdapter<Renvedor.Mobile.Models.Category>
    {
        Context _cContext;
        LayoutInflater _liInflater;
        List<Renvedor.Mobile.Models.Category> _lList = new List<Renvedor.Mobile.Models.Category>();

        public OfferCategoryListAdapter(Context context, List<Renvedor.Mobile.Models.Category> lList)
        {
            _cContext = context;
            _lList = lList;
            _liInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }

        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {
            var vRowView = vConvertView;
            var pItem = _lList[iPosition];

            if (pItem != null)
            {
                // Reuses the recycled row when one is given. The title is rewritten below, so a
                // reused row shows the current category's title.
                vRowView = vConvertView ?? _liInflater.Inflate(Resource.Layout.OfferCategoriesListSingleItem, vgParent, false);

                var tvText = (TextView)vRowView.FindViewById(Resource.Id.OfferCategories_List_Title_TextView);

                if (tvText != null)
                {
                    tvText.Text = pItem.Title;
                }
            }
            return vRowView;
        }

        public override long GetItemId(int iPosition)
        {
            return iPosition;
        }

        public override int Count
        {
            get
            {
                // A null list counts as zero rows.
                if (_lList == null)
                {
                    return 0;
                }
                else
                {
                    return _lList.Count;
                }
            }
        }

        public void UpdateItems(List<Renvedor.Mobile.Models.Category> lList)
        {
            _lList = lList;
        }

        public override Renvedor.Mobile.Models.Category this[int position]
        {
            get
            {
                return _lList[position];
            }
        }
    }
}
