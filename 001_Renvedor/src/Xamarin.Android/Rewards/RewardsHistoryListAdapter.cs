/*
 * Binds reward reservation history entries to an Android list, pairing each ReservationDetail with
 * a campground from a separate list by matching IDs. GetView inflates a row once, stores a view
 * holder on it as a tag, and attaches click handlers only on that first inflation. On recycled
 * rows it refreshes only the text, the images and the reserve button's tag. The handlers read the
 * row's current reservation from a position object tagged on the reserve button, so they report
 * the reservation now bound to the row. Row clicks raise OnHistorySelected with the campground ID
 * and external reference. Reserve clicks raise OnHistoryReserveSeletect with a reservation URL
 * built from the campground's Alias.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;
using UrlImageViewHelper;
using Java.IO;
using Android.Graphics;

namespace Renvedor.Mobile.AL.Rewards
{
	using Campground = Renvedor.Mobile.Models.Campground;

	internal class RewardsHistoryListAdapter : BaseAdapter<ReservationDetail>
	{
		/// <summary>
		/// Both events start with empty delegates so they can be raised without null checks.
		/// </summary>
		public event EventHandler<RewardsHistorySelectedEventArgs> OnHistorySelected = delegate{};
		public event EventHandler<RewardsHistoryReserveSelectedEventArgs> OnHistoryReserveSeletect = delegate{};
		
		private Context _cContext;
		private LayoutInflater _liInflater;
		/// <summary>
		/// May be replaced with null; Count then reports 0 and the indexer returns null.
		/// </summary>
		private List<ReservationDetail> _lList = new List<ReservationDetail>();
		/// <summary>
		/// When this list is null at inflation time, the reserve button is hidden and gets no click
		/// handler.
		/// </summary>
		private List<Campground> _lCampgrounds;


		#region Used for Row View
		private ContentProfile _cpProfile;
		/// <summary>
		/// Holds the campground matched for the row currently being bound and is overwritten on
		/// each GetView call.
		/// </summary>
		private Campground _cCampground;
		#endregion


		public RewardsHistoryListAdapter (Context cContext, List<ReservationDetail> lList, List<Campground> lListCampgrounds)
		{
			this._cContext = cContext;
			this._lList = lList;
			this._liInflater = (LayoutInflater) cContext.GetSystemService(Context.LayoutInflaterService);
			this._lCampgrounds = lListCampgrounds;
		}

		/// <summary>
		/// Only swaps the backing list; it does not call NotifyDataSetChanged itself.
		/// </summary>
		public void UpdateListItems(List<ReservationDetail> lList){
			_lList = lList;
		}


		#region Cell
		public override View GetView (int iPosition, View vConvertView, ViewGroup vgParent)
		{
			var vItem = vConvertView;
			ReservationDetailListViewHolder vhHolder = null;
			ReservationDetail oObject = _lList[iPosition];
			
			if(oObject!=null){

				#region Check If Campground
				if(_lCampgrounds!=null && _lCampgrounds.Count>0){
					// An empty CampgroundID is compared as 0, so only a campground whose ID
					// converts to 0 would match; Find returns null when nothing matches.
					_cCampground = _lCampgrounds.Find(c=> Convert.ToInt32(c.CampgroundID) == ((!string.IsNullOrEmpty(oObject.CampgroundID))? Convert.ToInt32(oObject.CampgroundID):0));
				}
				#endregion

				// A null convert view means there is no row to recycle, so one is inflated and its
				// holder built; otherwise the holder is read back from the tag.
				if (vItem == null) {					
					vItem = _liInflater.Inflate (Resource.Layout.RewardHistoryListRow, vgParent, false);
					vhHolder = new ReservationDetailListViewHolder ();

					vhHolder.ExternalReference = oObject.ExternalRef;

					#region Assign Holder Ids
					vhHolder.ivImageView = (ImageView)vItem.FindViewById (Resource.Id.ivRewardHistoryListItemThumb);
					vhHolder.btnReserve = vItem.FindViewById<ImageButton> (Resource.Id.btnRewardHistoryListItemReserve);
					vhHolder.tvName = (TextView)vItem.FindViewById (Resource.Id.tvRewardHistoryListItemName);
					vhHolder.tvLocation = (TextView)vItem.FindViewById (Resource.Id.tvRewardHistoryListItemLocation);
					vhHolder.tvDetailsDate = (TextView)vItem.FindViewById (Resource.Id.tvRewardHistoryListItemDetailsDate);
					vhHolder.tvDetailsNights = (TextView)vItem.FindViewById (Resource.Id.tvRewardHistoryListItemDetailsNights);					
					vhHolder.tvStatus = (TextView)vItem.FindViewById (Resource.Id.tvRewardHistoryListItemStatus);
					#endregion

					if(_cCampground!=null){
						vhHolder.CampgroundID = Convert.ToInt32(_cCampground.CampgroundID);
					}
					
					// Keyed by the layout resource ID, so both the row click handler and the
					// recycle branch below find this same holder.
					vItem.SetTag(Resource.Layout.RewardHistoryListRow,vhHolder);				
					
					// Attached once per inflated row; it reads the reservation from the reserve
					// button's tag at click time, so it still reports the right entry after the
					// row is reused.
					vItem.Click+= delegate(object sender, EventArgs e) {
						View vSender = sender as View;
						if(vSender!=null){
							ReservationDetailListViewHolder vHolder = (ReservationDetailListViewHolder)vSender.GetTag(Resource.Layout.RewardHistoryListRow);
							
							if(vHolder!=null && vHolder.btnReserve!=null){
								ReservationDetailListPostion clpPostion = (ReservationDetailListPostion)vHolder.btnReserve.GetTag(Resource.Id.btnRewardHistoryListItemReserve);
								
								OnHistorySelected(this,new RewardsHistorySelectedEventArgs{
									CampgroundID = clpPostion.CampgroundID,
									ExternalID = clpPostion.ExternalReference
								});
							}
						}
					};

					#region Reserve Button
					if(vhHolder.btnReserve!=null){
						if(_lCampgrounds!=null){
							vhHolder.btnReserve.Visibility=ViewStates.Visible;
							vhHolder.btnReserve.Click+= delegate(object sender, EventArgs e) {
								ImageButton iButton = sender as ImageButton;
								if(iButton!=null){
									ReservationDetailListPostion clpPostion = (ReservationDetailListPostion)iButton.GetTag(Resource.Id.btnRewardHistoryListItemReserve);
									if(clpPostion!=null){
										// Looks up the campground again at click time by the
										// tagged ID, so the URL uses the row's current campground.
										Campground cItem = _lCampgrounds.Find(c=> Convert.ToInt32(c.CampgroundID) == clpPostion.CampgroundID);
										if(cItem!=null){
											// The query parameters mark the app, Android and the
											// account history screen as the referral source, with
											// the term left empty.
											string sUrl = string.Format("https://m.renvedor.com/campgrounds/{0}/reserve/?utm_campaign={1}&utm_source={2}&utm_medium={3}&utm_content={4}&utm_term={5}",
											                            cItem.Alias,
											                            "renvedor%20app%20referrals",
											                            "mobileapp",
											                            "android",
											                            "account_history",
											                            ""
											                            );
											OnHistoryReserveSeletect(this,new RewardsHistoryReserveSelectedEventArgs{
												ReserveUrl = sUrl
											});
										}
									}
									
								}
							};
						}else{
							vhHolder.btnReserve.Visibility=ViewStates.Gone;
						}

					}
					#endregion
				}else{
					vhHolder = (ReservationDetailListViewHolder)vItem.GetTag(Resource.Layout.RewardHistoryListRow);
				}
					
				// Runs for new and recycled rows. Visibility follows whether this row matched a
				// campground, and the tag is replaced so the handlers see this position's
				// reservation. Example: CampgroundID "42" at position 3 stores Position 3 and
				// CampgroundID 42.
				if(vhHolder.btnReserve!=null){
					vhHolder.btnReserve.Visibility = (_cCampground!=null)? ViewStates.Visible : ViewStates.Gone;
					vhHolder.btnReserve.SetTag(Resource.Id.btnRewardHistoryListItemReserve,new ReservationDetailListPostion{
						Position = iPosition,
						ExternalReference = oObject.ExternalRef,
						CampgroundID = (!string.IsNullOrEmpty(oObject.CampgroundID))? Convert.ToInt32(oObject.CampgroundID):0,
					});
				}
				
				if(_cCampground!=null){
					if(vhHolder.ivImageView!=null){
						var vResources = _cContext.Resources;
						if(!string.IsNullOrEmpty(_cCampground.CampgroundImage)){
							UrlCampImageViewHelperHandler h = new UrlCampImageViewHelperHandler(_cContext,_cCampground);
							var oDevice = new DeviceProfileFactory().Construct();
							var iWidth = (oDevice.ScreenWidth<oDevice.ScreenHeight)? oDevice.ScreenHeight:oDevice.ScreenWidth;
							// Requests a 100 by 100 cropped image, shows the arrow drawable until
							// it loads, and uses a cache duration of 86400000 ms, which is 24
							// hours.
							vhHolder.ivImageView.SetUrlDrawable("https://renvedor.com/" + _cCampground.CampgroundImage + "?width=100&height=100&mode=crop&quality=60",Resource.Drawable.renvedor_right_arrow,86400000L,h);
						}else{
							// Without an image, favorites get the arrow with a heart layered on
							// top at alpha 128 of 255, about half opacity.
							if(_cCampground.IsFavorite){
								Drawable[] layers = {vResources.GetDrawable(Resource.Drawable.renvedor_left_arrow),vResources.GetDrawable(Resource.Drawable.whiteheart)};
								layers[1].SetAlpha(128);
								LayerDrawable layerDrawable = new LayerDrawable(layers);
								vhHolder.ivImageView.SetImageDrawable(layerDrawable);
							}else{
								vhHolder.ivImageView.SetImageDrawable(vResources.GetDrawable(Resource.Drawable.renvedor_left_arrow));
							}
						}
						
					}
					if(vhHolder.tvLocation!=null){
						vhHolder.tvLocation.Visibility = ViewStates.Visible;
						// Shows city and state code, such as "Springfield, IL".
						vhHolder.tvLocation.Text = _cCampground.City + ", " + _cCampground.StateProvinceCode;
					}
				}else{
					if(vhHolder.ivImageView!=null){
						vhHolder.ivImageView.SetImageDrawable(_cContext.Resources.GetDrawable(Resource.Drawable.renvedor_left_arrow));
					}
					vhHolder.tvLocation.Visibility = ViewStates.Gone;
				}

				if(vhHolder.tvName!=null){
					if(_cCampground!=null){
						vhHolder.tvName.Text = _cCampground.Name;
					}else{
						vhHolder.tvName.Text = oObject.CampgroundName;
					}
				}
				
				if(vhHolder.tvDetailsDate!=null){
					// Month abbreviation, two-digit day and four-digit year.
					vhHolder.tvDetailsDate.Text = oObject.ArrivalDate.ToString("MMM dd, yyyy");
				}

				if(vhHolder.tvStatus!=null){
					// Compared in lower case, so "Cancelled" and "CANCELLED" both match; a null
					// status hides the label.
					if(oObject.Status!=null && oObject.Status.ToLower()=="cancelled"){
						vhHolder.tvStatus.Visibility = ViewStates.Visible;
						vhHolder.tvStatus.Text = " (Cancelled)";
					}else{
						vhHolder.tvStatus.Visibility = ViewStates.Gone;
					}
				}
				
				if(vhHolder.tvDetailsNights!=null){
					string sPlural =" nights";
					// Only exactly 1 is singular, so 0 gives "0 nights".
					if(oObject.Nights==1){
						sPlural =" night";
					}
					vhHolder.tvDetailsNights.Text = oObject.Nights + sPlural;
				}



			}
			
			return vItem;
		}
		#endregion
		
		#region Various Properties
		public override long GetItemId (int iPosition)
		{
			// The position doubles as the item ID, so IDs follow list order rather than the
			// reservation.
			return iPosition;
		}

		public override int Count {
			get { 
				if(_lList != null){
					return _lList.Count;
				}
				return 0;
			}
		}

		public override ReservationDetail this [int iPosition] {
			get { 
				if(_lList != null){
					return _lList[iPosition];
				}
				return null;
			}
		}
		#endregion
		
	}

	/// <summary>
	/// Used to create a view holder object for a listiview item
	/// </summary>
	public class ReservationDetailListViewHolder : Java.Lang.Object {
		public string ExternalReference {get;set;}
		public ImageView ivImageView { get; set; }
		public TextView tvName { get; set; }
		public TextView tvLocation { get; set; }
		public TextView tvDetailsDate { get; set; }
		public TextView tvDetailsNights { get; set; }
		public TextView tvStatus { get; set; }
		public ImageButton btnReserve { get; set; }
		/// <summary>
		/// Set only when the row is first inflated, from the campground matched at that time.
		/// </summary>
		public int CampgroundID {get;set;}
	}

	/// <summary>
	/// Used to pass ID of list item being clicked back to parent.  
	/// You can't pass an int with the Java.Lang.Object, so we create this class to store ints in.
	/// </summary>
	public class ReservationDetailListPostion : Java.Lang.Object {
		/// <summary>
		/// The shown handlers read only CampgroundID and ExternalReference from this object.
		/// </summary>
		public int Position {get;set;}
		public int CampgroundID {get;set;}
		public string ExternalReference {get;set;}
	}


	public class RewardsHistorySelectedEventArgs : EventArgs
	{
		/// <summary>
		/// CampgroundID is 0 when the reservation had no campground ID.
		/// </summary>
		public int CampgroundID;
		public string ExternalID;
	}

	public class RewardsHistoryReserveSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// Complete reservation URL, ready for the subscriber to open.
		/// </summary>
		public string ReserveUrl;
	}
}
