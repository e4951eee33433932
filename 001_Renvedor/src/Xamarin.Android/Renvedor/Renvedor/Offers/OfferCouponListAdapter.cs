/*
 * Binds a list of coupon models to the rows of a list view. The constructor keeps the caller's
 * list and a layout inflater, and the list view then calls Count, the indexer and GetView. GetView
 * inflates a row only when no recycled view is passed in, and caches the row's child views in a
 * holder stored as a tag on that row. On every call it refills the logo, offer text, offer-type
 * icon and a distance phrase from the coupon. Distances of 200 or more go through
 * RoundValueToNearst100, and UpdateItems swaps the whole backing list.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Widget;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.App;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Helpers;
using UrlImageViewHelper;

namespace Renvedor.Mobile.AL.Offers
{
    public class OfferCouponListAdapter : BaseAdapter<Renvedor.Mobile.Models.Coupon>
    {
        Context _cContext;

        LayoutInflater _liInflater;

        /// <summary>
        /// Backing list, replaced wholesale by the constructor and UpdateItems; because the
        /// reference is kept rather than copied, changes the caller makes to the same list instance
        /// show up on the next redraw.
        /// </summary>
        List<Renvedor.Mobile.Models.Coupon> _lList = new List<Renvedor.Mobile.Models.Coupon>();

        DistanceType _dtDistanceType;

        AndroidApp.OfferCouponsListFragment _clfFragment;

        /// <summary>
        /// Caches a row's child views so that recycled rows skip FindViewById; it derives from
        /// Java.Lang.Object because Android view tags must be Java objects.
        /// </summary>
        public class OfferCouponListViewHolder : Java.Lang.Object
        {
            public Android.Widget.LinearLayout llCouponList { get; set; }
            public Android.Widget.FrameLayout flDistance { get; set; }
            public Android.Widget.ImageView ivImageView { get; set; }
            public Android.Widget.TextView tvOfferText { get; set; }
            public Android.Widget.TextView tvOfferType { get; set; }
            public Android.Widget.ImageView ivOfferType { get; set; }
            public Android.Widget.TextView tvDistance { get; set; }
            public Android.Widget.ImageView ivDistance { get; set; }
            public int CouponID { get; set; }
        }
        public class OfferCouponListPostion : Java.Lang.Object
        {
            public int Position { get; set; }
        }


        public OfferCouponListAdapter(AndroidApp.OfferCouponsListFragment clfFragment, Context cContext, List<Renvedor.Mobile.Models.Coupon> lCoupons, DistanceType dtDistanceType)
        {
            _cContext = cContext;
            _lList = lCoupons;
            _clfFragment = clfFragment;
            // Inflater taken from the context's system service once and reused by GetView for
            // every new row.
            _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
            _dtDistanceType = dtDistanceType;
        }

        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {

            // A non-null convert view is a recycled row that already carries a holder in its tag.
            View vRowView = vConvertView;

            OfferCouponListViewHolder offerHolder = null;
            offerHolder = new OfferCouponListViewHolder();

            var dType = DistanceType.Miles;

            // The position indexes the list directly; a null coupon skips all binding and returns
            // the view exactly as it was passed in.
            var pItem = _lList[iPosition];
            if (pItem != null)
            {
                if (vRowView == null)
                {

                    vRowView = _liInflater.Inflate(Resource.Layout.OfferCouponListSingleItem, vgParent, false);

                    offerHolder = new OfferCouponListViewHolder();
                    offerHolder.llCouponList = vRowView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.Coupons_List_Main_LinearLayout);
                    offerHolder.ivImageView = (ImageView)vRowView.FindViewById(Resource.Id.Coupons_List_MerchantLogo_ImageView);
                    offerHolder.tvOfferText = (TextView)vRowView.FindViewById(Resource.Id.Coupons_List_Offer_TextView);
                    offerHolder.ivOfferType = (ImageView)vRowView.FindViewById(Resource.Id.Coupons_List_OfferType_ImageView);
                    offerHolder.tvOfferType = (TextView)vRowView.FindViewById(Resource.Id.Coupons_List_OfferType_TextView);
                    offerHolder.tvDistance = (TextView)vRowView.FindViewById(Resource.Id.Coupons_List_Distance_TextView);
                    offerHolder.ivDistance = (ImageView)vRowView.FindViewById(Resource.Id.Coupons_List_Distance_ImageView);
                    offerHolder.flDistance = (FrameLayout)vRowView.FindViewById(Resource.Id.Coupons_List_Distance_FrameLayout);
                    offerHolder.CouponID = Convert.ToInt32(pItem.CouponID);

                    // Keyed by the layout resource id, so the GetTag call below must use the same
                    // key to get the holder back.
                    vRowView.SetTag(Resource.Layout.OfferCouponListSingleItem, offerHolder);
                }
                else
                {
                    offerHolder = (OfferCouponListViewHolder)vRowView.GetTag(Resource.Layout.OfferCouponListSingleItem);
                }

                if (offerHolder.ivImageView != null)
                {
                    var resources = _cContext.Resources;

                    // Coupons without a logo name show the no_image drawable; otherwise the logo
                    // is loaded from a URL, with no_image passed as the fallback drawable.
                    if (!string.IsNullOrEmpty(pItem.MerchantLogoUrl))
                    {
                        var dProfile = new DeviceProfileFactory().Construct();
                        offerHolder.ivImageView.SetUrlDrawable("https://merchants.example/content/coupons/merchants/" + pItem.MerchantLogoUrl, Resource.Drawable.no_image, 86400000);
                    }
                    else
                    {
                        offerHolder.ivImageView.SetImageResource(Resource.Drawable.no_image);
                    }
                }


                if (offerHolder.tvOfferText != null)
                {
                    offerHolder.tvOfferText.Text = pItem.OfferText;
                }

                if (offerHolder.tvOfferType != null)
                {
                    offerHolder.tvOfferType.Text = pItem.OfferType;
                }

                if (offerHolder.ivOfferType != null)
                {
                    // The comparison ignores case, so "Mobile" and "MOBILE" also get the barcode
                    // icon, and any other type gets the online icon.
                    if (pItem.OfferType.ToLower() == "mobile")
                    {
                        offerHolder.ivOfferType.SetImageResource(Resource.Drawable.barcode_icon);
                    }
                    else
                    {
                        offerHolder.ivOfferType.SetImageResource(Resource.Drawable.online_icon);
                    }

                }

                // The unit label follows the local dType: kilometres give "kms", and anything else
                // gives "miles".
                var sRightUOM = "miles";

                if (dType == DistanceType.Kilometers)
                {
                    sRightUOM = "kms";
                }

                // A distance is shown only when the coupon has at least one location and the first
                // one is more than zero away; otherwise all three distance views are hidden, which
                // also clears anything a recycled row showed before.
                if ((offerHolder.tvDistance != null) && (pItem.CouponLocations.Count > 0) && (pItem.CouponLocations[0].Distance > 0))
                {
                    offerHolder.tvDistance.Visibility = ViewStates.Visible;

                    if (offerHolder.ivDistance != null)
                    {
                        offerHolder.ivDistance.Visibility = ViewStates.Visible;
                    }

                    if (offerHolder.flDistance != null)
                    {
                        offerHolder.flDistance.Visibility = ViewStates.Visible;
                    }

                    // Convert.ToInt32 rounds, so a distance of 0.4 becomes 0 and reads "Less than
                    // a mile."
                    if (Convert.ToInt32(pItem.CouponLocations[0].Distance) == 0)
                    {
                        offerHolder.tvDistance.Text = string.Format("Less than a {0}.", (dType == DistanceType.Kilometers ? "km" : "mile"));
                    }
                    else if (pItem.CouponLocations[0].Distance < 100)
                    {
                        // Convert.ToInt16 rounds half to even, so 12.6 shows "About 13" and 12.5
                        // shows "About 12".
                        offerHolder.tvDistance.Text = string.Format("About {0} {1}.", Convert.ToInt16(pItem.CouponLocations[0].Distance), sRightUOM);
                    }
                    else if (pItem.CouponLocations[0].Distance < 150)
                    {
                        // Distances from 100 up to 150, and from 150 up to 200, get fixed phrases
                        // instead of a number.
                        offerHolder.tvDistance.Text = string.Format("More than 100 {0}.", sRightUOM);
                    }
                    else if (pItem.CouponLocations[0].Distance < 200)
                    {
                        offerHolder.tvDistance.Text = string.Format("More than 150 {0}.", sRightUOM);
                    }
                    else
                    {
                        // From 200 upward the figure is rounded to a multiple of 100; for example,
                        // 240 reads "More than 200 miles."
                        offerHolder.tvDistance.Text = string.Format("More than {0} {1}.", RoundValueToNearst100(pItem.CouponLocations[0].Distance), sRightUOM);
                    }

                }
                else
                {
                    if (offerHolder.tvDistance != null)
                    {
                        offerHolder.tvDistance.Visibility = ViewStates.Gone;
                    }

                    if (offerHolder.ivDistance != null)
                    {
                        offerHolder.ivDistance.Visibility = ViewStates.Gone;
                    }

                    if (offerHolder.flDistance != null)
                    {
                        offerHolder.flDistance.Visibility = ViewStates.Gone;
                    }
                }
            }

            return vRowView;
        }

        /// <summary>
        /// Divides by 100, rounds with Math.Round's default half-to-even rule, then multiplies
        /// back: 240 gives 200, 250 gives 2.5, then 2, then 200, and 350 gives 400. Any positive
        /// value below 50 rounds to 0 and is raised to 100.
        /// </summary>
        int RoundValueToNearst100(double dValue)
        {
            // Arrive at the nearest base number
            int iNumber = Convert.ToInt32(Math.Round((dValue) / 100));

            // Check for a zero wrap
            if ((dValue > 0) && (iNumber == 0)) { iNumber = 1; }

            return (iNumber * 100);
        }

        /// <summary>
        /// Positions double as ids, so an item's id changes whenever items before it are added or
        /// removed.
        /// </summary>
        public override long GetItemId(int iPosition)
        {
            return iPosition;
        }

        /// <summary>
        /// A null list counts as empty, so the list view draws no rows.
        /// </summary>
        public override int Count
        {
            get
            {
                if (_lList != null)
                {
                    return _lList.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns null for a null list; otherwise an out-of-range position throws from the List
        /// indexer.
        /// </summary>
        public override Renvedor.Mobile.Models.Coupon this[int iPosition]
        {
            get
            {
                if (_lList != null)
                {
                    return _lList[iPosition];
                }
                return null;
            }
        }

        /// <summary>
        /// Only swaps the reference; the caller must call NotifyDataSetChanged for the list view to
        /// redraw with the new items.
        /// </summary>
        public void UpdateItems(List<Renvedor.Mobile.Models.Coupon> lList)
        {
            _lList = lList;
        }

    }


}
