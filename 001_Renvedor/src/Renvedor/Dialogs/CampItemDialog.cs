/*
 * Dialog fragment that shows the detail of one CampItem: an optional photo, a title, an HTML
 * description with tappable links, up to three detail lines and a Reserve button. The item arrives
 * through the constructor and is serialized into the saved-state bundle. When the system recreates
 * the fragment through the parameterless constructor, OnCreate reads the item back before the view
 * is built. OnCreateView binds the item to the dialog_amenity layout and hides any view whose
 * field is empty. Pressing Reserve raises OnReserveButtonClicked with the item's ReserveUrl and
 * closes the dialog; the subscriber decides what to do with the URL.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.OS;

using Renvedor.Mobile.Models;
using Android.Graphics.Drawables;
using UrlImageViewHelper;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Helpers;
using Android.Content;
using Android.Net;
using Android.Graphics;
using Android.Text;
using Java.Net;

namespace Renvedor.Mobile.AL.Campground
{
    public class CampItemDialog : RenvedorDialog
    {
        protected CampItem _ciItem { get; set; }

        /// <summary>
        /// Subscribers receive the reservation URL, and the empty delegate lets the event be raised
        /// with no subscribers.
        /// </summary>
        public event EventHandler<ReserveButtonEventArgs> OnReserveButtonClicked = delegate { };

        /// <summary>
        /// Android recreates fragments through this constructor, which leaves the item null until
        /// OnCreate restores it from the bundle.
        /// </summary>
        public CampItemDialog() {
		}

        public CampItemDialog(CampItem ciItem) {
            _ciItem = ciItem;
		}

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // The item is stored as a string under the "CampItem" key, the same key OnCreate reads
            // back.
            String sData = SerializationHelper.SerializeObject(_ciItem);
            bOutState.PutString("CampItem", sData);

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            // The bundle is consulted only when no item was passed in, so an item given to the
            // constructor is never overwritten.
            if (bSavedInstanceState != null && _ciItem == null)
            {
                String sData = bSavedInstanceState.GetString("CampItem");
                // A missing or empty entry leaves the item null, and OnCreateView then returns the
                // layout unfilled.
                if (!String.IsNullOrEmpty(sData))
                {
                    _ciItem = SerializationHelper.DeserializeObject<CampItem>(sData);
                }
            }

            base.OnCreate(bSavedInstanceState);
        }

        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState) {

            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            var vwCell = iInflater.Inflate(Resource.Layout.dialog_amenity, vgContainer, true);

            if (_ciItem != null)
            {
                // Image
                ImageView ivImage = (ImageView)vwCell.FindViewById(Resource.Id.ivImage);
                // The analytics name takes the form "Type: CampgroundAlias: Title".
                AnalyticsScreenName = _ciItem.Type + ": " + _ciItem.CampgroundAlias + ": " + _ciItem.Title;
                if (ivImage != null)
                {
                    if (!String.IsNullOrEmpty(_ciItem.PhotoUrl))
                    {
                        if (ivImage != null)
                        {
                            // Determine device size
                            DeviceProfileFactory df = new DeviceProfileFactory();
                            DeviceProfile dProfile = df.Construct();
                            // The requested width is the larger screen dimension: a 1080 by 1920
                            // screen asks for width 1920 in either orientation.
                            int iImageWidth = (dProfile.ScreenWidth < dProfile.ScreenHeight ? dProfile.ScreenHeight : dProfile.ScreenWidth);

                            // FitCenter scales the whole image to fit the view without cropping,
                            // unlike the cropped list thumbnails.
                            ivImage.SetScaleType(ImageView.ScaleType.FitCenter);

                            String sImageUrl = "https://campground.example/" + _ciItem.PhotoUrl + "?width=" + iImageWidth + "&quality=60";
                            Bitmap bImage = ivImage.SetUrlDrawable(sImageUrl, Resource.Drawable.icon_placeholder, 86400000L);
                        }
                    }
                    else
                    {
                        // Without a photo, the image view is removed from the layout instead of
                        // showing a placeholder.
                        ivImage.Visibility = ViewStates.Gone;
                    }
                }

                // Title
                TextView tvTitle = (TextView)vwCell.FindViewById(Resource.Id.tvTitle);
                if (tvTitle != null)
                {
                    tvTitle.Text = _ciItem.Title;
                }

                // Description
                TextView tvDescription = (TextView)vwCell.FindViewById(Resource.Id.tvDescription);
                if (tvDescription != null && !String.IsNullOrEmpty(_ciItem.Description))
                {
                    try
                    {
                        var desc = _ciItem.Description;
                        // The pattern captures href values made of letters, digits, slashes, dots
                        // and underscores. A capture stops at the first other character, such as a
                        // colon or question mark.
                        var pattern = @"href=\""([a-zA-Z0-9/\._]+)";
                        var matches = System.Text.RegularExpressions.Regex.Matches(desc, pattern);
                        foreach (var match in matches)
                        {
                            var url = ((System.Text.RegularExpressions.Match)match).Groups[1].Value;
                            if (!url.StartsWith("http"))
                            {
                                desc = desc.Replace(url, "http://www.campground.example" + url);
                            }
                        }

                        tvDescription.TextFormatted = Html.FromHtml(desc);
                        tvDescription.Clickable = true;
                        // LinkMovementMethod, together with Clickable, makes the anchors in the
                        // parsed HTML respond to taps.
                        tvDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    }
                    catch (Exception)
                    {
                        // If the link rewrite or the HTML parsing throws, the raw description is
                        // shown as plain text instead.
                        tvDescription.Text = _ciItem.Description;
                    }
                }

                // Detail 1
                TextView tvDetail1 = (TextView)vwCell.FindViewById(Resource.Id.tvDetail1);
                if (tvDetail1 != null)
                {
                    // Each detail line is hidden when its field is empty, so the dialog shrinks to
                    // the details the item actually has.
                    if (String.IsNullOrEmpty(_ciItem.Detail1))
                    {
                        tvDetail1.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        tvDetail1.Text = _ciItem.Detail1;
                    }
                }

                // Detail 2
                TextView tvDetail2 = (TextView)vwCell.FindViewById(Resource.Id.tvDetail2);
                if (tvDetail2 != null)
                {
                    if (String.IsNullOrEmpty(_ciItem.Detail2))
                    {
                        tvDetail2.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        tvDetail2.Text = _ciItem.Detail2;
                    }
                }

                // Detail 3
                TextView tvDetail3 = (TextView)vwCell.FindViewById(Resource.Id.tvDetail3);
                if (tvDetail2 != null)
                {
                    if (String.IsNullOrEmpty(_ciItem.Detail3))
                    {
                        tvDetail3.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        tvDetail3.Text = _ciItem.Detail3;
                    }
                }

                // Reserve Button
                Button btnReserveButton = (Button)vwCell.FindViewById(Resource.Id.btnReserve);
                if (btnReserveButton != null)
                {
                    // The button is hidden unless the item has a reservation URL; the other branch
                    // sets Visible explicitly.
                    if (String.IsNullOrEmpty(_ciItem.ReserveUrl))
                    {
                        btnReserveButton.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnReserveButton.Visibility = ViewStates.Visible;
                        btnReserveButton.Click += (a, c) =>
                        {
                            // The URL is read from the item when the button is clicked, then the
                            // dialog closes.
                            this.OnReserveButtonClicked(this, new ReserveButtonEventArgs() { ReserveUrl = _ciItem.ReserveUrl});
                            Dialog.Dismiss();
                        };
                    }
                }
            }
            return vwCell;
        }

        public override void OnResume() {
            // The window wraps its content in both directions each time the dialog resumes.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            base.OnResume();
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Carries the reservation URL of the item whose Reserve button was pressed.
    /// </summary>
    public class ReserveButtonEventArgs: EventArgs 
    {
        public String ReserveUrl;
    }

}
