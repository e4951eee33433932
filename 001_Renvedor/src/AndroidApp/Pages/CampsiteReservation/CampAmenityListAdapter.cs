/*
 * Drives the amenity filter rows the same way the accommodation adapter drives its own: a name and
 * a checkbox per row, with checked state held in a bool array indexed by position so recycled
 * views never carry it. The constructor seeds the flags by name from the initially checked list.
 * GetView binds each row and tags its checkbox with its position, and both click handlers flip the
 * tagged flag and raise OnItemCheckboxChanged. UpdateItems replaces the list and keeps the flags
 * by name.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Campground
{
  class CampAmenityListAdapter : BaseAdapter<Amenity>
  {
    private List<Amenity> _lList = new List<Amenity>(); 
    private Android.Content.Context _cContext;
    Android.Views.LayoutInflater _liInflater;
    /// <summary>
    /// Initial selection compared by Name. Once the adapter exists, it only decides the flags of
    /// items that are new to the list.
    /// </summary>
    List<Amenity> _lListChecked;
    /// <summary>
    /// One flag per row of _lList, which is the only place a row's checked state survives
    /// recycling.
    /// </summary>
    bool[] _aListPostionsChecked;
    /// <summary>
    /// The empty default delegate means raising the event never needs a null check.
    /// </summary>
    public event EventHandler<CampAmenityEventArgs> OnItemCheckboxChanged = delegate { };

    public CampAmenityListAdapter(Android.Content.Context cContext, List<Amenity> lList, List<Amenity> lListChecked) 
    { 
      _cContext = cContext; 
      _lList = lList; 
      _lListChecked = lListChecked;
      _aListPostionsChecked = new bool[lList.Count];
      int iIndex = 0;
      foreach (Amenity aAmenity in lList)
      {
          // Each amenity starts checked only if some amenity in the checked list has the same
          // Name.
          _aListPostionsChecked[iIndex] = (_lListChecked != null) ? _lListChecked.Exists(a => a.Name == aAmenity.Name) : false;
          iIndex++;
      }
      _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
    }

    /// <summary>
    /// Same effect as calling UpdateItems directly.
    /// </summary>
    public void UpdateAccounts(List<Amenity> lList)
    { 
      UpdateItems(lList);
    }
   
    public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) 
    {
      // define the view to return 
      View vView = vConvertView; 
      CampAmenityListViewHolder clvh = null; 
      Amenity aAmenity = _lList[iPosition]; 

      if (aAmenity != null) 
      { 
        if (vView == null) 
        { 
          vView = _liInflater.Inflate(Resource.Layout.CampgroundFilterDialogAmenityItem, vgParent, false); 
          clvh = new CampAmenityListViewHolder();

          clvh.chkCheck = vView.FindViewById<CheckBox>(Resource.Id.chkItem); 
          clvh.tvName = (TextView)vView.FindViewById(Resource.Id.filterItemCaptionLabel);
           
          // store the view holder on the view using SetTag
          vView.SetTag(Resource.Layout.CampgroundFilterDialogAmenityItem, clvh); 
          // Wired once at inflation, so the row position comes from the checkbox tag set by the
          // latest GetView and not from a captured variable.
          vView.Click += delegate(object sender, EventArgs e) 
          {
              View vClickedView = (sender as View);
              if (vClickedView != null)
              {
                  CampAmenityListViewHolder holder = (CampAmenityListViewHolder)vClickedView.GetTag(Resource.Layout.CampgroundFilterDialogAmenityItem);
                  if (holder != null && holder.chkCheck != null)
                  {
                      CampAmenityPostion pos = (CampAmenityPostion)holder.chkCheck.GetTag(Resource.Id.chkItem);
                      if (pos != null)
                      {
                          Amenity aSelected = _lList[pos.Position];
                          _aListPostionsChecked[pos.Position] = !_aListPostionsChecked[pos.Position];
                          // Tapping outside the checkbox leaves it unchanged on screen, so it is
                          // updated from the new flag here.
                          holder.chkCheck.Checked = _aListPostionsChecked[pos.Position];
                          OnItemCheckboxChanged(this, new CampAmenityEventArgs 
                          { 
                              Amenity = aSelected, 
                              Checked = _aListPostionsChecked[pos.Position] 
                          });
                      }
                  }
              }
          };
          if (clvh.chkCheck != null)
          {
              clvh.chkCheck.Click += delegate(object sender, EventArgs e)
              {
                  CheckBox chkSender = (sender as CheckBox);
                  if (chkSender != null)
                  {
                      CampAmenityPostion pos = (CampAmenityPostion)chkSender.GetTag(Resource.Id.chkItem);
                      if (pos != null)
                      {
                          Amenity aSelected = _lList[pos.Position];
                          // The checkbox toggled itself before this handler runs, so only the
                          // stored flag needs flipping.
                          _aListPostionsChecked[pos.Position] = !_aListPostionsChecked[pos.Position];
                          OnItemCheckboxChanged(this, new CampAmenityEventArgs 
                          { 
                              Amenity = aSelected, 
                              Checked = _aListPostionsChecked[pos.Position] 
                          });
                      }
                  }
              };
          }
        }
        else
        {
          // Reuses the holder stored on the recycled view when it was inflated.
          clvh = (CampAmenityListViewHolder)vView.GetTag(Resource.Layout.CampgroundFilterDialogAmenityItem); 
        } 

        if (clvh.chkCheck != null)
        {
            // Reset on each bind so that neither the old check state nor the old position tag of a
            // recycled row leaks through.
            clvh.chkCheck.Checked = _aListPostionsChecked[iPosition];
            clvh.chkCheck.SetTag(Resource.Id.chkItem , new CampAmenityPostion { Position = iPosition });
        }
        // return populated view 
        if (clvh.tvName != null) 
        { 
          clvh.tvName.Text = aAmenity.Name; 
        } 
      } 
      return vView; 
    }

    public override long GetItemId(int iPosition) 
    { 
      // Positions double as ids, so ids shift when UpdateItems reorders the list.
      return iPosition; 
    } 

    public override int Count
    {
        get
        {
            if (_lList != null)
            { 
                return _lList.Count; 
            } 
            else
            { 
                // systems convention is to return 0 
                return 0; 
            }
        }
    }

    public override Amenity this[int iPosition] 
    { 
      get 
      { 
        if (_lList != null) 
        { 
          return _lList[iPosition]; 
        } 
        else
        { 
          // return 
          return null; 
        } 
      } 
    }

    /// <summary>
    /// Each new item takes the flag it had in the old list, found by Name, or else whether the
    /// initial checked list contains it. For example, old [Wifi=true, Pool=false] and new [Pool,
    /// Wifi] give [false, true]. A null list leaves no rows.
    /// </summary>
    internal void UpdateItems(List<Amenity> lList)
    {
        List<Amenity> lOldList = _lList;
        bool[] aOldChecked = _aListPostionsChecked;
        _aListPostionsChecked = new bool[lList != null ? lList.Count : 0];
        for (int iIndex = 0; iIndex < _aListPostionsChecked.Length; iIndex++)
        {
            Amenity aAmenity = lList[iIndex];
            int iOldIndex = (lOldList != null) ? lOldList.FindIndex(a => a.Name == aAmenity.Name) : -1;
            _aListPostionsChecked[iIndex] = (iOldIndex >= 0 && iOldIndex < aOldChecked.Length)
                ? aOldChecked[iOldIndex]
                : ((_lListChecked != null) ? _lListChecked.Exists(a => a.Name == aAmenity.Name) : false);
        }
        // Replaced only after the loop, because the loop still reads the old list and flags.
        _lList = lList;
    }
  }
}
