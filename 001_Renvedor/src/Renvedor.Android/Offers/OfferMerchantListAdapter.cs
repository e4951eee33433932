/*
 * Binds merchants to list-view rows that show a logo, name, city and state, offer count, and a
 * rounded distance text in the unit passed to the constructor. GetView inflates a row only when no
 * recycled view is supplied, and stores a holder of the row's child views as a tag keyed by the
 * layout id. For recycled rows it reads that holder back before refilling the fields. Count and
 * the indexer read the same list reference that the constructor and UpdateItems set.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;
using UrlImageViewHelper;
using Uri = Android.Net.Uri;

namespace Renvedor.Mobile.AL.Offers
{
    public class OfferMerchantListAdapter : BaseAdapter<Merchant>
    {
        private Context _cContext;
        private LayoutInflater _liInflater;
        private OfferMerchantListFragment _clfFragment;
        private DistanceType _dtDistanceType;

        private List<Merchant> _lList = new List<Merchant>();

        public OfferMerchantListAdapter(OfferMerchantListFragment clfFragment,Context cContext, List<Merchant> lMerchants, DistanceType dtDistanceType, OfferMerchantListFragment.ListTypes ltListType)
        {
            _cContext = cContext;
            _lList = lMerchants;
            _clfFragment = clfFragment;
            _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
            _dtDistanceType = dtDistanceType;
        }
        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {
            View vRow = vConvertView;
            OfferMerchantListViewHolder vhViewHolder = null;
            // The unit comes from the constructor argument: Kilometers gives "kms away" and "km",
            // and any other value gives miles.
            var dt = _dtDistanceType;


            // Indexed without a null check; with a null list Count is 0 and no row is requested.
            var oMerchant = _lList[iPosition];
            if (oMerchant != null)
            {
                if (vRow == null)
                {
                    vRow = this._liInflater.Inflate(Resource.Layout.MerchantListItemLayout, vgParent, false);

                    vhViewHolder = new OfferMerchantListViewHolder();
                    vhViewHolder.rlMerchantList = vRow.FindViewById<RelativeLayout>(Resource.Id.rlMerchantList);
                    vhViewHolder.ivImageView = (ImageView)vRow.FindViewById(Resource.Id.ivImageView);
                    vhViewHolder.tvName = (TextView)vRow.FindViewById(Resource.Id.tvName);
                    vhViewHolder.tvOffers = (TextView)vRow.FindViewById(Resource.Id.tvOffers);
                    vhViewHolder.tvLocation = (TextView)vRow.FindViewById(Resource.Id.tvLocation);
                    vhViewHolder.tvDistance = (TextView)vRow.FindViewById(Resource.Id.tvDistance);
                    // CouponID is taken from the merchant that first filled this row and is not
                    // updated when the row is recycled for another merchant.
                    vhViewHolder.CouponID = Convert.ToInt32(oMerchant.CouponID);

                    // The tag key is the layout id; the recycled-row branch reads it back with the
                    // same key, so the two must change together.
                    vRow.SetTag(Resource.Layout.MerchantListItemLayout, vhViewHolder);
                }
                else
                {
                    vhViewHolder = (OfferMerchantListViewHolder)vRow.GetTag(Resource.Layout.MerchantListItemLayout);
                }

                if (vhViewHolder.ivImageView != null)
                {
                    var res = _cContext.Resources;
                    // The logo URL is the merchant's logo path appended to the media base address,
                    // with the generic placeholder drawable as the helper's default image;
                    // 1000*60*60*24 is 86,400,000 ms (one day), passed as the helper's cache
                    // duration.
                    if (!string.IsNullOrEmpty(oMerchant.MerchantLogoUrl))
                    {
                        var deviceProfile = new DeviceProfileFactory().Construct();
                        vhViewHolder.ivImageView.SetUrlDrawable("https://media.example/content/coupons/merchants/" + oMerchant.MerchantLogoUrl, Resource.Drawable.no_APhoto_generic, 1000 * 60 * 60 * 24);
                    }
                    else
                    {
                        // With no logo path the placeholder is set directly, which also replaces
                        // any logo left on a recycled row.
                        vhViewHolder.ivImageView.SetImageResource(Resource.Drawable.no_APhoto_generic);
                    }
                }

                if (vhViewHolder.tvName != null)
                {
                    vhViewHolder.tvName.Text = oMerchant.MerchantName;
                }

                if (vhViewHolder.tvLocation != null)
                {
                    // A blank city clears the text even when a state is present; City A and State
                    // B give "A, B".
                    if (!string.IsNullOrWhiteSpace(oMerchant.City))
                    {
                        vhViewHolder.tvLocation.Text = oMerchant.City + ", " + oMerchant.State;
                    }
                    else
                    {
                        vhViewHolder.tvLocation.Text = "";
                    }
                }

                if (vhViewHolder.tvOffers != null)
                {
                    // A count of 3, for example, shows "3 Offers".
                    vhViewHolder.tvOffers.Text = oMerchant.CouponCount + " Offers";
                }

                string sDistanceUnits = dt == DistanceType.Kilometers ? "kms" : "miles";
                sDistanceUnits = sDistanceUnits + " away";
                string sBestRate = "";
                // A distance of zero or less hides the text. With kilometers, 42.6 reads "About 43
                // kms away.", 120 reads "More than 100 kms away.", and 230 goes through
                // RoundValueToNearst100 (2.3 rounds to 2) and reads "More than 200 kms away."
                if (vhViewHolder.tvDistance != null && oMerchant.Distance > 0)
                {
                    vhViewHolder.tvDistance.Visibility = ViewStates.Visible;
                    if (Convert.ToInt32(oMerchant.Distance) == 0)
                    {
                        vhViewHolder.tvDistance.Text = string.Format("Less than a {0} away{1}.", dt == DistanceType.Kilometers ? "km" : "mile", sBestRate);
                    }
                    else
                    {
                        if (oMerchant.Distance < 100)
                        {
                            vhViewHolder.tvDistance.Text = string.Format("About {0} {1}.", Convert.ToInt16(oMerchant.Distance), sDistanceUnits);
                        }
                        else
                        {
                            if (oMerchant.Distance < 150)
                            {
                                vhViewHolder.tvDistance.Text = string.Format("More than 100 {0}.", sDistanceUnits);
                            }
                            else
                            {
                                if (oMerchant.Distance < 200)
                                {
                                    vhViewHolder.tvDistance.Text = string.Format("More than 150 {0}.", sDistanceUnits);
                                }
                                else
                                {
                                    vhViewHolder.tvDistance.Text = string.Format("More than {0} {1}.", RoundValueToNearst100(oMerchant.Distance), sDistanceUnits);
                                }
                            }
                        }
                    }
                }
                else
                {
                    vhViewHolder.tvDistance.Visibility = ViewStates.Gone;
                }

            }
            return vRow;
        }
        /// <summary>
        /// Rounds to the nearest hundred, with halves going to the even number: 350 gives 400 (3.5
        /// to 4) and 450 also gives 400 (4.5 to 4). A positive value under 50 gives 100 instead of
        /// 0.
        /// </summary>
        private int RoundValueToNearst100(double dValue)
        {
            int rounded = (int)Math.Round(dValue / 100);
            if (dValue > 0 && rounded == 0)
            {
                rounded = 1;
            }
            return rounded * 100;
        }
        /// <summary>
        /// The position doubles as the id, so ids change when UpdateItems replaces the list.
        /// </summary>
        public override long GetItemId(int iPosition)
        {
            return iPosition;
        }
        public override int Count
        {
            get
            {
                // Make sure to check if the merchant list is null or not, and if so return 0.
                if (_lList != null)
                {
                    return _lList.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Returns null when no list is set; out-of-range positions still throw.
        /// </summary>
        public override Merchant this[int iPosition]
        {
            get
            {
                if (_lList != null)
                {
                    return _lList[iPosition];
                }
                else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// Replaces the reference without notifying the list view; the caller must call
        /// NotifyDataSetChanged for rows to redraw.
        /// </summary>
        public void UpdateItems(List<Merchant> lList)
        {
            _lList = lList;
        }


        /// <summary>
        /// Holds one row's child views; it derives from Java.Lang.Object so it can be stored with
        /// View.SetTag.
        /// </summary>
        public class OfferMerchantListViewHolder : Java.Lang.Object
        {
            public RelativeLayout rlMerchantList { get; set; }
            public ImageView ivImageView { get; set; }
            public TextView tvName { get; set; }
            public TextView tvLocation { get; set; }
            public TextView tvDistance { get; set; }
            public TextView tvOffers { get; set; }
            public int CouponID { get; set; }
        }
        /// <summary>
        /// Wraps a row position as a Java object so it can be kept in a view tag.
        /// </summary>
        public class OfferMerchantListPostion : Java.Lang.Object
        {
            public int Position { get; set; }
        }

    }
}
