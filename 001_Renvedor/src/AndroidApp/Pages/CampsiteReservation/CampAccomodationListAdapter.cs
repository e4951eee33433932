/*
 * Backs a list of accommodations where each row shows a name and a checkbox. The check state lives
 * in a bool array indexed by position, not in the row views, because rows are recycled and rebound
 * to other items. The constructor seeds that array by name from the initially checked list, and
 * GetView binds each row and tags its checkbox with the current position. The row and checkbox
 * click handlers read that tag, flip the flag and raise OnItemCheckboxChanged. UpdateItems swaps
 * in a new list and carries each flag across by name.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Campground
{
  class CampAccomodationListAdapter : BaseAdapter<Accomodation>
  {
    private List<Accomodation> _lList = new List<Accomodation>(); 
    private Android.Content.Context _cContext;
    Android.Views.LayoutInflater _liInflater;
    /// <summary>
    /// The initial selection, matched by Name only. After construction it is consulted just for
    /// items that were not in the previous list.
    /// </summary>
    List<Accomodation> _lListChecked;
    /// <summary>
    /// Holds one flag per position of _lList, and its length has to match the list. The constructor
    /// and UpdateItems keep the two in step.
    /// </summary>
    bool[] _aListPostionsChecked;
    /// <summary>
    /// Starts with an empty delegate, so it can be raised without a null check when nobody has
    /// subscribed.
    /// </summary>
    public event EventHandler<CampAccomodationEventArgs> OnItemCheckboxChanged = delegate { };

    public CampAccomodationListAdapter(Android.Content.Context cContext, List<Accomodation> lList,
        List<Accomodation> lListChecked) 
    { 
      _cContext = cContext; 
      _lList = lList; 
      _lListChecked = lListChecked;
      _aListPostionsChecked = new bool[lList.Count];
      int iIndex = 0;
      foreach (Accomodation aAccomodation in lList)
      {
          // Example: list [Tent, Cabin] with checked list [Cabin] gives flags [false, true].
          _aListPostionsChecked[iIndex] = (_lListChecked != null) ? _lListChecked.Exists(a => a.Name == aAccomodation.Name) : false;
          iIndex++;
      }
      _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
    }

    /// <summary>
    /// Only forwards to UpdateItems.
    /// </summary>
    public void UpdateAccounts(List<Accomodation> lList)
    { 
      UpdateItems(lList);
    }

    // create a new or reuse an old row for getView 
    public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) 
    {
      // define the view to return 
      View vView = vConvertView; 
      CampAccomodationListViewHolder claCampAccomodationListViewHolder = null; 
      Accomodation aAccomodation = _lList[iPosition]; 

      if (aAccomodation != null) 
      { 
        if (vView == null) 
        { 
          vView = _liInflater.Inflate(Resource.Layout.CampgroundFilterDialogAccomodationItem, vgParent, false); 
          claCampAccomodationListViewHolder = new CampAccomodationListViewHolder();
          claCampAccomodationListViewHolder.chkCheck = vView.FindViewById<CheckBox>(Resource.Id.chkItem);
          claCampAccomodationListViewHolder.tvName = vView.FindViewById<TextView>(Resource.Id.filterItemCaptionLabel); 

          // store the view holder on the view using SetTag
          vView.SetTag(Resource.Layout.CampgroundFilterDialogAccomodationItem, claCampAccomodationListViewHolder); 
          // Handlers are attached once per inflated view, not once per bind, so they cannot
          // capture iPosition. They read the position tagged on the checkbox at the latest bind
          // instead.
          vView.Click += delegate(object sender, EventArgs e) 
          {
              View vClickedView = (sender as View);
              if (vClickedView != null)
              {
                  CampAccomodationListViewHolder holder = 
                    (CampAccomodationListViewHolder)vClickedView.GetTag(Resource.Layout.CampgroundFilterDialogAccomodationItem);
                  if (holder != null && holder.chkCheck != null)
                  {
                      CampAccomodationPostion pos = (CampAccomodationPostion)holder.chkCheck.GetTag(Resource.Id.chkItem);
                      if (pos != null)
                      {
                          Accomodation aSelected = _lList[pos.Position];
                          _aListPostionsChecked[pos.Position] = !_aListPostionsChecked[pos.Position];
                          // A tap on the row body does not toggle the checkbox, so its visible
                          // state is set here from the flipped flag.
                          holder.chkCheck.Checked = _aListPostionsChecked[pos.Position];
                          OnItemCheckboxChanged(this, new CampAccomodationEventArgs 
                          { 
                              Accomodation = aSelected, 
                              Checked = _aListPostionsChecked[pos.Position] 
                          });
                      }
                  }
              }
          };
          if (claCampAccomodationListViewHolder.chkCheck != null)
          {
              claCampAccomodationListViewHolder.chkCheck.Click += delegate(object sender, EventArgs e)
              {
                  CheckBox chkSender = (sender as CheckBox);
                  if (chkSender != null)
                  {
                      CampAccomodationPostion pos = (CampAccomodationPostion)chkSender.GetTag(Resource.Id.chkItem);
                      if (pos != null)
                      {
                          Accomodation aSelected = _lList[pos.Position];
                          // The checkbox has already toggled its own display on click, so only the
                          // stored flag is flipped to keep the two equal.
                          _aListPostionsChecked[pos.Position] = !_aListPostionsChecked[pos.Position];
                          OnItemCheckboxChanged(this, new CampAccomodationEventArgs 
                          { 
                              Accomodation = aSelected, 
                              Checked = _aListPostionsChecked[pos.Position] 
                          });
                      }
                  }
              };
          }
        }
        else
        {
          // A recycled view reuses the holder stored at inflation rather than looking its children
          // up again.
          claCampAccomodationListViewHolder = (CampAccomodationListViewHolder)vView.GetTag(Resource.Layout.CampgroundFilterDialogAccomodationItem); 
        } 

        if (claCampAccomodationListViewHolder.chkCheck != null)
        {
            // Rebinding happens on every call, because a recycled row may still show the state and
            // position of another item.
            claCampAccomodationListViewHolder.chkCheck.Checked = _aListPostionsChecked[iPosition];
            claCampAccomodationListViewHolder.chkCheck.SetTag(Resource.Id.chkItem , new CampAccomodationPostion { Position = iPosition });
        }
        // return populated view 
        if (claCampAccomodationListViewHolder.tvName != null) 
        { 
          claCampAccomodationListViewHolder.tvName.Text = aAccomodation.Name; 
        } 
      } 
      return vView; 
    }

    public override long GetItemId(int iPosition) 
    { 
      // Ids are plain positions, so they do not stay with an item across UpdateItems.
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

    public override Accomodation this[int iPosition] 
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
    /// Example: old list [A, B] has flags [true, false], the new list is [B, C, A] and C is in the
    /// initial checked list. B finds old index 1 and takes false, C is not in the old list so it
    /// falls back to the checked list and takes true, and A finds index 0 and takes true, giving
    /// [false, true, true]. Duplicate names take the flag of the first old match. A null list gives
    /// an empty array and a Count of 0. No change notification is raised here.
    /// </summary>
    internal void UpdateItems(List<Accomodation> lList)
    {
        List<Accomodation> lOldList = _lList;
        bool[] aOldChecked = _aListPostionsChecked;
        _aListPostionsChecked = new bool[lList != null ? lList.Count : 0];
        for (int iIndex = 0; iIndex < _aListPostionsChecked.Length; iIndex++)
        {
            Accomodation aAccomodation = lList[iIndex];
            int iOldIndex = (lOldList != null) ? lOldList.FindIndex(a => a.Name == aAccomodation.Name) : -1;
            _aListPostionsChecked[iIndex] = (iOldIndex >= 0 && iOldIndex < aOldChecked.Length)
                ? aOldChecked[iOldIndex]
                : ((_lListChecked != null) ? _lListChecked.Exists(a => a.Name == aAccomodation.Name) : false);
        }
        // Assigned last, so the old list is still available for the lookups above.
        _lList = lList;
    }
  }

  /// <summary>
  /// Deriving from Java.Lang.Object lets the holder be stored on a view through SetTag.
  /// </summary>
  public class CampAccomodationListViewHolder : Java.Lang.Object
  {
      public TextView tvName { get; set; }
      public CheckBox chkCheck { get; set; }
  }

  /// <summary>
  /// Wraps the row position in a Java object so it can be kept as a checkbox tag.
  /// </summary>
  public class CampAccomodationPostion : Java.Lang.Object
  {
      public int Position { get; set; }
  }
}
