/*
 * Binds a list of locations to list-view rows. Each row shows the location's numbered city,
 * address lines, phone, a city/state/zip line, a static map image and a rounded distance text, and
 * alternate rows are tinted. GetView inflates a row only when no recycled view is given, then
 * stores a holder of the row's child views as a tag on the row, so later calls for recycled rows
 * reuse the holder instead of searching the layout again. The navigate button gets its click
 * handler once, when the row is inflated, and is re-tagged with the current position on every
 * bind; the handler reads that tag to pick which location to navigate to. Count and the indexer
 * read the same list, which UpdateItems replaces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Android.OS;

using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;
using UrlImageViewHelper;
using Uri = Android.Net.Uri;

namespace Renvedor.Mobile.AL.Offers
{
    /// <summary>
    /// Adapter over a List&lt;Location&gt; held by reference; the list is not copied, so changes to
    /// it show only after the list view is told to refresh.
    /// </summary>
    public class OfferCouponLocationListAdapter : BaseAdapter<Location>
    {
        private Context _cContext;
        private LayoutInflater _liInflater;
        private DistanceType _dtDistanceType;

        /// <summary>
        /// Set by the constructor and by UpdateItems; it can become null if a caller passes null,
        /// which Count and the indexer handle.
        /// </summary>
        private List<Location> _lList = new List<Location>();

        public OfferCouponLocationListAdapter(OfferDetailsFragment odfFragment,Context cContext, List<Location> lLocations, DistanceType dtDistanceType)
        {
            _cContext = cContext;
            _lList = lLocations;
            // The inflater is fetched once from the given context and reused for every row that
            // needs inflating.
            _liInflater = (LayoutInflater)cContext.GetSystemService(Android.Content.Context.LayoutInflaterService);
            _dtDistanceType = dtDistanceType;
        }
        /// <summary>
        /// Called by the list view for each visible position; vConvertView is a previously returned
        /// row being recycled, or null when a new one must be built. When the location at iPosition
        /// is null, vConvertView is returned unchanged.
        /// </summary>
        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {
            View vRow = vConvertView;
            OfferCouponLocationViewHolder vhViewHolder = null;
            vhViewHolder = new OfferCouponLocationViewHolder();
            var deviceProfile = new DeviceProfileFactory().Construct();
            var dt = DistanceType.Miles;

            // No null check on _lList here: when it is null Count is 0, so the list view asks for
            // no rows.
            var oOffer = _lList[iPosition];
            if (oOffer != null)
            {
                // Only a fresh row is wired up: finding child views, storing the holder and
                // attaching the click handler happen once per inflated row, not once per bind.
                if (vRow == null)
                {
                    vRow = this._liInflater.Inflate(Resource.Layout.CampgroundListItemLayout, vgParent, false);

                    vhViewHolder = new OfferCouponLocationViewHolder();
                    vhViewHolder.llOfferLocationLayout = (LinearLayout)vRow.FindViewById(Resource.Id.llOfferLocationLayout);
                    vhViewHolder.tvLocationCity = (TextView)vRow.FindViewById(Resource.Id.tvLocationCity);
                    vhViewHolder.tvLocationAddress1 = (TextView)vRow.FindViewById(Resource.Id.tvLocationAddress1);
                    vhViewHolder.tvLocationAddress2 = (TextView)vRow.FindViewById(Resource.Id.tvLocationAddress2);
                    vhViewHolder.tvLocationCityStateZip = (TextView)vRow.FindViewById(Resource.Id.tvLocationCityStateZip);
                    vhViewHolder.tvLocationPhone = (TextView)vRow.FindViewById(Resource.Id.tvLocationPhone);
                    vhViewHolder.tvLocationDistance = (TextView)vRow.FindViewById(Resource.Id.tvLocationDistance);

                    vhViewHolder.btnNavigatge = (Button)vRow.FindViewById(Resource.Id.btnNavigatge);
                    vhViewHolder.LocationID = Convert.ToInt32(oOffer.LocationID);

                    vhViewHolder.ivNavigationMap = (ImageView) vRow.FindViewById(Resource.Id.ivNavigationMap);


                    // The holder derives from Java.Lang.Object because View.SetTag stores Java
                    // objects; the layout id is the tag key, and the recycled-row branch below
                    // reads it back with the same key.
                    vRow.SetTag(Resource.Layout.CampgroundListItemLayout, vhViewHolder);

                    var bShowGps = true;

                    string sLat = string.Empty;
                    string sLong = string.Empty;

                    // Show Directions if we have GPS
                    if (App.Current.LocationService.Location == null || !deviceProfile.HasGps)
                    {
                        bShowGps = false;
                    }
                    else
                    {
                        // The device's coordinates are formatted with the invariant culture so the
                        // decimal separator is always a dot, e.g. 45.5 and not 45,5, whatever the
                        // phone's locale.
                        sLat = App.Current.LocationService.Location.Latitude.ToString(CultureInfo.InvariantCulture);
                        sLong = App.Current.LocationService.Location.Longitude.ToString(CultureInfo.InvariantCulture);
                    }
                    if (vhViewHolder.btnNavigatge != null)
                    {
                        if (bShowGps)
                        {
                            // The lambda captures sLat and sLong as they were when this row was
                            // inflated, so a recycled row starts navigation from that earlier
                            // device position, not the current one.
                            vhViewHolder.btnNavigatge.Click += (sender, e) =>
                            {
                                var b = sender as Button;
                                if (b != null)
                                {
                                    // Reading the position from the tag instead of capturing
                                    // iPosition makes the handler follow whichever location the
                                    // recycled row currently shows; the tag is refreshed on each
                                    // bind below.
                                    var oLocationID = (OfferLocationListPostion)b.GetTag(Resource.Id.btnNavigatge);
                                    if (oLocationID != null)
                                    {
                                        var oCoupon = _lList[oLocationID.Position];
                                        // Builds a Google Maps directions query with the device as
                                        // the start address and the tapped location as the
                                        // destination.
                                        string url = ("http://maps.google.com/maps?saddr=" + sLat + "," + sLong + "&daddr=" + oCoupon.Latitude.ToString(CultureInfo.InvariantCulture) + "," + oCoupon.Longitude.ToString(CultureInfo.InvariantCulture));
                                        Intent iLaunchNav = new Intent(Intent.ActionView, Uri.Parse(url));
                                        // Setting the class name sends the intent straight to the
                                        // Google Maps activity instead of letting Android choose
                                        // among apps that handle the link.
                                        iLaunchNav.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");
                                        _cContext.StartActivity(iLaunchNav);
                                    }
                                }
                            };
                        }
                        else
                        {
                            vhViewHolder.btnNavigatge.Visibility = ViewStates.Gone;
                        }
                    }
                }
                else
                {
                    // Recycled row: the holder saved at inflation is read back under the same key,
                    // so this branch relies on every row having been created by this adapter.
                    vhViewHolder = (OfferCouponLocationViewHolder)vRow.GetTag(Resource.Layout.CampgroundListItemLayout);
                }

                if (vhViewHolder.btnNavigatge != null)
                {
                    // Re-tagged on every bind because the same button is reused for different
                    // positions as the user scrolls.
                    vhViewHolder.btnNavigatge.SetTag(Resource.Id.btnNavigatge, new OfferLocationListPostion() { Position = iPosition });
                }

                // Set the right color for a list item, alternate between white and green
                if (iPosition % 2 == 1)
                {
                    // Odd positions get the green tint: position 0 is white, 1 green, 2 white.
                    // Both branches set a color so a recycled row never keeps the previous row's
                    // tint.
                    vRow.SetBackgroundColor(new Color(223, 238, 217));
                }
                else
                {
                    vRow.SetBackgroundColor(Color.White);
                }


                if (vhViewHolder.tvLocationCity != null)
                {
                    if (!string.IsNullOrEmpty(oOffer.City))
                    {
                        // Numbered from 1, so position 0 with city A reads "1. A".
                        vhViewHolder.tvLocationCity.Text = (iPosition + 1) + ". " + oOffer.City;
                        vhViewHolder.tvLocationCity.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        // Each optional field is both cleared and hidden when empty, so a recycled
                        // row does not keep the previous location's text.
                        vhViewHolder.tvLocationCity.Text = "";
                        vhViewHolder.tvLocationCity.Visibility = ViewStates.Gone;
                    }
                }

                if (vhViewHolder.tvLocationAddress1 != null)
                {
                    if (!string.IsNullOrEmpty(oOffer.AddressPrefix))
                    {
                        vhViewHolder.tvLocationAddress1.Text = (oOffer.AddressPrefix);
                        vhViewHolder.tvLocationAddress1.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        vhViewHolder.tvLocationAddress1.Text = "";
                        vhViewHolder.tvLocationAddress1.Visibility = ViewStates.Gone;
                    }
                }

                if (vhViewHolder.tvLocationAddress2 != null)
                {
                    if (!string.IsNullOrEmpty(oOffer.Address))
                    {
                        vhViewHolder.tvLocationAddress2.Text = (oOffer.Address);
                        vhViewHolder.tvLocationAddress2.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        vhViewHolder.tvLocationAddress2.Text = "";
                        vhViewHolder.tvLocationAddress2.Visibility = ViewStates.Gone;
                    }
                }

                if (vhViewHolder.tvLocationPhone != null)
                {
                    if (!string.IsNullOrEmpty(oOffer.Telephone))
                    {
                        vhViewHolder.tvLocationPhone.Text = (oOffer.Telephone);
                        vhViewHolder.tvLocationPhone.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        vhViewHolder.tvLocationPhone.Text = "";
                        vhViewHolder.tvLocationPhone.Visibility = ViewStates.Gone;
                    }
                }

                if (vhViewHolder.tvLocationCityStateZip != null)
                {
                    // Joins the parts with a comma after the city and a space after the state:
                    // City A, State B and PostalCode C give "A, B C"; with no city the result is
                    // "B C".
                    var sCityStateZip = string.Empty;

                    if (!string.IsNullOrEmpty(oOffer.City))
                    {
                        sCityStateZip = oOffer.City + ", ";
                    }

                    if (!string.IsNullOrEmpty(oOffer.State))
                    {
                        sCityStateZip = sCityStateZip + oOffer.State + " ";
                    }

                    if (!string.IsNullOrEmpty(oOffer.PostalCode))
                    {
                        sCityStateZip = sCityStateZip + oOffer.PostalCode;
                    }

                    if (!string.IsNullOrEmpty(sCityStateZip))
                    {
                        vhViewHolder.tvLocationCityStateZip.Text = sCityStateZip;
                    }
                    else
                    {
                        vhViewHolder.tvLocationCityStateZip.Text = "";
                        vhViewHolder.tvLocationCityStateZip.Visibility = ViewStates.Gone;
                    }
                    
                }

                if (vhViewHolder.ivNavigationMap != null)
                {
                    // The static map is centered on the location at zoom 14 and size 300x300; the
                    // coordinates use the invariant culture for the same reason as the device
                    // position above.
                    vhViewHolder.ivNavigationMap.SetUrlDrawable("https://maps.googleapis.com/maps/api/staticmap?center=" + oOffer.Latitude.ToString(CultureInfo.InvariantCulture) + "," + oOffer.Longitude.ToString(CultureInfo.InvariantCulture) + "&zoom=14&size=300x300");
                }


                // The unit text comes from the local dt, which is set to Miles at the top of this
                // method.
                string sDistanceUnits = dt == DistanceType.Kilometers ? "kms" : "miles";
                sDistanceUnits = sDistanceUnits + " away";
                // A distance of zero or less hides the text; otherwise the range picks the
                // wording: 0.4 gives "Less than a mile away.", 42.6 gives "About 43 miles away.",
                // 120 gives "More than 100 miles away.", 175 gives "More than 150 miles away.",
                // and 260 goes through RoundValueToNearst100 and gives "More than 300 miles away."
                if (vhViewHolder.tvLocationDistance != null && oOffer.Distance > 0)
                {
                    vhViewHolder.tvLocationDistance.Visibility = ViewStates.Visible;
                    // Convert.ToInt32 rounds to the nearest whole number, with halves going to
                    // even, so values up to 0.5 land here; 0.6 goes to the "About" branch and
                    // reads "About 1 miles away."
                    if (Convert.ToInt32(oOffer.Distance) == 0)
                    {
                        vhViewHolder.tvLocationDistance.Text = string.Format("Less than a {0} away.", dt == DistanceType.Kilometers ? "km" : "mile");
                    }
                    else
                    {
                        if (oOffer.Distance < 100)
                        {
                            vhViewHolder.tvLocationDistance.Text = string.Format("About {0} {1}.", Convert.ToInt16(oOffer.Distance), sDistanceUnits);
                        }
                        else
                        {
                            if (oOffer.Distance < 150)
                            {
                                vhViewHolder.tvLocationDistance.Text = string.Format("More than 100 {0}.", sDistanceUnits);
                            }
                            else
                            {
                                if (oOffer.Distance < 200)
                                {
                                    vhViewHolder.tvLocationDistance.Text = string.Format("More than 150 {0}.", sDistanceUnits);
                                }
                                else
                                {
                                    vhViewHolder.tvLocationDistance.Text = string.Format("More than {0} {1}.", RoundValueToNearst100(oOffer.Distance), sDistanceUnits);
                                }
                            }
                        }
                    }
                }
                else
                {
                    vhViewHolder.tvLocationDistance.Text = "";
                    vhViewHolder.tvLocationDistance.Visibility = ViewStates.Gone;
                }
            }
            return vRow;
        }
        /// <summary>
        /// Divides by 100, rounds with Math.Round's default round-half-to-even rule, then
        /// multiplies back: 260 gives 300, 250 gives 200 (2.5 rounds to 2), 340 gives 300. A
        /// positive value below 50 would round to 0, so it is lifted to 100.
        /// </summary>
        private int RoundValueToNearst100(double dValue)
        {
            int rounded = (int)Math.Round(dValue / 100) ;
            if (dValue > 0 && rounded == 0)
            {
                rounded = 1;
            }
            return rounded*100;
        }
        /// <summary>
        /// The id is just the position, so ids do not stay stable across UpdateItems calls.
        /// </summary>
        public override long GetItemId(int iPosition)
        {
            return iPosition;
        }
        public override int Count
        {
            get
            {
                // Make sure to check if the location list is null or not, and if so return 0.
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
        /// Returns null rather than throwing when no list is set; an out-of-range position still
        /// throws from List&lt;T&gt;.
        /// </summary>
        public override Location this[int iPosition]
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
        /// Only swaps the reference; nothing here calls NotifyDataSetChanged, so the caller has to
        /// call it for the list view to redraw.
        /// </summary>
        public void UpdateItems(List<Location> lList)
        {
            _lList = lList;
        }


        /// <summary>
        /// Caches a row's child views so recycled rows skip FindViewById. A property is null if the
        /// layout lacks that id, which is why GetView checks most of them before use.
        /// </summary>
        public class OfferCouponLocationViewHolder : Java.Lang.Object
        {
            public LinearLayout llOfferLocationLayout { get; set; }
            public TextView tvLocationCity { get; set; }
            public TextView tvLocationAddress1 { get; set; }
            public TextView tvLocationAddress2 { get; set; }
            public TextView tvLocationCityStateZip { get; set; }
            public TextView tvLocationPhone { get; set; }
            public TextView tvLocationDistance { get; set; }

            public Button btnNavigatge { get; set; }

            public ImageView ivNavigationMap { get; set; }
            public int LocationID { get; set; }
        }

        /// <summary>
        /// Wraps a row position so it can be stored as a view tag, which must be a
        /// Java.Lang.Object.
        /// </summary>
        public class OfferLocationListPostion : Java.Lang.Object
        {
            public int Position { get; set; }
        }


    }
}
