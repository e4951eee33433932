/*
 * Lists saved campground filters. Each row shows the filter name and a comma-joined summary of its
 * accommodations and amenities. The filter whose ID equals App.Current.CampgroundFilterID gets a
 * bold italic name and italic details. A view holder is stored on each cell under the cell_filter
 * layout id. The delete button carries a CampFilterListPostion tag that is rewritten on every
 * bind, so the click handlers attached once at inflation always read the row currently shown. Row
 * clicks raise OnFilterSelected and delete clicks raise OnFilterDeleted. The adapter never edits
 * its list itself, and UpdateItems swaps in a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Renvedor.Mobile.Models;
using Android.OS;
using Renvedor.Mobile.AL.Factories;
using UrlImageViewHelper;
using Renvedor.AndroidApp;

namespace Renvedor.Mobile.AL.Campground
{
	class CampFilterListAdapter : BaseAdapter<CampgroundFilter>
	{
		Context _cContext;
		LayoutInflater _liInflater;
		List<CampgroundFilter> _lList = new List<CampgroundFilter>();

        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public event EventHandler<CampFilterDeletedEventArgs> OnFilterDeleted = delegate { };
        public event EventHandler<CampFilterClearedEventArgs> OnFilterCleared = delegate { };
        public event EventHandler<CampFilterSelectedEventArgs> OnFilterSelected = delegate { };

		#region Constructor(s)
        public CampFilterListAdapter(Context cContext, List<CampgroundFilter> lFilters)
		{
			this._cContext = cContext;
			this._lList = lFilters;

			this._liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
		}
		#endregion
        
        #region Public Overridden Method(s) (Adapter)
        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) {
            View vwCell = vConvertView;

			CampFilterListViewHolder viewHolder = null;

			var item = _lList [iPosition];
			
			if (item != null) {
				if (vwCell == null) {
                    vwCell = _liInflater.Inflate (Resource.Layout.cell_filter, vgParent, false);

					viewHolder = new CampFilterListViewHolder ();
                    viewHolder.btnDelete = vwCell.FindViewById<ImageButton> (Resource.Id.btnDelete);
                    viewHolder.tvName = vwCell.FindViewById<TextView>(Resource.Id.tvTitle);

                    // The keyed tag uses the layout id as its key, leaving the delete button free
                    // to carry its own tag under its view id.
                    vwCell.SetTag (Resource.Layout.cell_filter, viewHolder);

                    // Registered once per inflated cell; the filter ID is read from the delete
                    // button's tag at click time because the cell may have been rebound to another
                    // row.
                    vwCell.Click += (sender, e) => {
                        View vwSender = sender as View;
                        if (vwSender != null) {
							CampFilterListViewHolder vh = (CampFilterListViewHolder)vwSender.GetTag (Resource.Layout.cell_filter);
                            if (vh != null && vh.btnDelete != null) {
                                // A row click raises nothing when the cell has no delete button,
                                // since the ID lives only on that button's tag.
                                CampFilterListPostion clp = (CampFilterListPostion)vh.btnDelete.GetTag(Resource.Id.btnDelete);
                                this.OnFilterSelected(this, new CampFilterSelectedEventArgs() { ID = clp.ID });
                            }
                        }
                    };

                    if (viewHolder.btnDelete != null) {
                        viewHolder.btnDelete.Click += (sender, e) => {
                            ImageButton ibSender = sender as ImageButton;
                            if (ibSender != null) {
                                CampFilterListPostion clpPostion = (CampFilterListPostion)ibSender.GetTag(Resource.Id.btnDelete);
                                if (clpPostion != null) {
                                    // The filter is looked up by ID in the current list, so a
                                    // filter no longer present after UpdateItems raises no event.
                                    CampgroundFilter cfFilter = _lList.Find(c => c.ID == clpPostion.ID);
                                    if (cfFilter != null) {
                                        this.OnFilterDeleted(this, new CampFilterDeletedEventArgs() { ID = cfFilter.ID });
                                    }
                                }
                            }
                        };
                    }
				} else {
					viewHolder = (CampFilterListViewHolder)vwCell.GetTag(Resource.Layout.cell_filter);
				}

				if (viewHolder.btnDelete != null) {
					// Rewritten on every bind so the tag matches this row's position and filter ID
					// even on a recycled cell.
					viewHolder.btnDelete.SetTag(Resource.Id.btnDelete, new CampFilterListPostion() { Position = iPosition, ID = item.ID });
				}

				if (App.Current.CampgroundFilterID != null) {
					if (item.ID == App.Current.CampgroundFilterID.Value) {
						vwCell.Selected = true;
					}
				}

				if (viewHolder.tvName != null) {
					viewHolder.tvName.Text = item.Name;

					// Every branch sets a typeface, so a recycled cell loses the bold italic of a
					// previously active filter.
					if (App.Current.CampgroundFilterID != null) {
						if (item.ID == App.Current.CampgroundFilterID.Value) {
                            viewHolder.tvName.SetTypeface(null, TypefaceStyle.BoldItalic);
						} else {
                            viewHolder.tvName.SetTypeface(null, TypefaceStyle.Normal);
						}
					} else {
                        viewHolder.tvName.SetTypeface(null, TypefaceStyle.Normal);
					}
				}

                TextView tvFilterDetails = (TextView)vwCell.FindViewById(Resource.Id.tvFilterDetails);
				if (tvFilterDetails != null) {
					String sAccomodations = "";
					String sAmenities = "";
					String sDetails = "";

					if (item.Accomodations != null) {
						sAccomodations = String.Join(", ", item.Accomodations.Select(a => a.Name));
					}

					if (item.Amenities != null) {
						sAmenities = String.Join(", ", item.Amenities.Select(a => a.Name));
					}

					sDetails = sAccomodations;
					// The separator is added only when both parts are non-empty; accommodations
					// "Tent, RV" and amenities "Water" give "Tent, RV, Water".
					sDetails = (!String.IsNullOrEmpty(sAccomodations) && !String.IsNullOrEmpty(sAmenities)) ? sDetails + ", " : sDetails;
					sDetails += sAmenities;

					// Summaries over 200 characters are cut to 200 and followed by "...".
					tvFilterDetails.Text = sDetails.Length > 200 ? sDetails.Substring(0, 200) + "..." : sDetails;

					if (App.Current.CampgroundFilterID != null) {
						if (item.ID == App.Current.CampgroundFilterID.Value) {
                            tvFilterDetails.SetTypeface(null, TypefaceStyle.Italic);
						} else {
                            tvFilterDetails.SetTypeface(null, TypefaceStyle.Normal);
						}
					} else {
                        tvFilterDetails.SetTypeface(null, TypefaceStyle.Normal);
					}
				}
			}

			return vwCell;
		}

		public override long GetItemId (int iPosition)
		{
			return iPosition;
		}
		
		public override int Count
		{
			get 
			{ 
				if (this._lList != null) {
					return this._lList.Count; 
				}
				
				return 0;
			}
		}
		
		public override CampgroundFilter this[int iPosition]
		{
			get 
			{ 
				if (this._lList != null) {
					return this._lList[iPosition];
				}
				
				// With no list, the indexer returns null instead of throwing.
				return null;
			}
		}
        #endregion

        #region Public Method(s)
        internal void UpdateItems(List<CampgroundFilter> lFilters) {
			// Only replaces the reference; observers are not notified, so the list view shows the
			// new items after NotifyDataSetChanged is called.
			this._lList = lFilters;
		}
        #endregion
	}

    /// <summary>
    /// Derives from Java.Lang.Object so it can be stored with View.SetTag.
    /// </summary>
    public class CampFilterListViewHolder: Java.Lang.Object
    {
        public TextView tvName { get; set; }
        public ImageView btnDelete { get; set; }
    }

    /// <summary>
    /// Tag for the delete button; the click handlers read only ID.
    /// </summary>
    public class CampFilterListPostion: Java.Lang.Object
    {
        public int Position { get; set; }
        public int ID { get; set; }
    }

    public class CampFilterDeletedEventArgs : EventArgs
    {
        public int ID;
    }

    public class CampFilterClearedEventArgs : EventArgs
    {
		public int ID;
    }

    public class CampFilterSelectedEventArgs : EventArgs
    {
        public int ID;
    }
}
