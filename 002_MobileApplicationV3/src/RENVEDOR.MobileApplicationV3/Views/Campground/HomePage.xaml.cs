/*
 * Fills the sections of a campground home page (reviews, hot deals, brand segment, description,
 * recreation, amenities, address, season dates, alerts, rating, header, menu and accent photo)
 * from the shared `_campground`, `_campgroundId` and `_deviceProfile` fields. Each Bind method
 * gathers its data off the UI thread, by awaiting a service call or by wrapping the work in
 * `Task.Run`. It then posts every control change through `MainThread.BeginInvokeOnMainThread`, so
 * the UI is only touched on the main thread. A section with no data is hidden rather than left
 * empty. `_campground` is read without a null check, so it must be loaded before any of these
 * methods run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Helpers;
using static Renvedor.MobileApplicationV3.Models.PushNotificationsBLL;
using static Renvedor.MobileApplicationV3.Models.Objects.Campgrounds.AccentPhoto;
using System.ComponentModel;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Models.Factories;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    public partial class HomePage : ContentPage
    {

        #region Reviews
        /// <summary>
        /// Fetches the first page of reviews and shows up to 10 reviews that have a comment and a
        /// rating of at least 4; otherwise it shows only the header and a horizontal see-more link,
        /// or hides the whole reviews block.
        /// </summary>
        private async Task BindCampgroundReviewsAsync()
        {
            // When `RatingsCount` is zero the fetch is skipped entirely, and the final else hides
            // the section.
            if (_campground.RatingsCount != 0)
            {
                _reviews = await new ReviewsBLL().GetPagedReviewsAsync(_deviceProfile, _campgroundId, "", 1);

                if (_reviews?.Count > 0)
                {
                    List<Models.Review> reviewsNoComments = _reviews.Take(50).ToList();
                    // `RemoveAll` mutates only the copy made by `ToList`, so `_reviews` keeps
                    // every fetched review.
                    reviewsNoComments.RemoveAll((Review r) => { return r.ReviewComment.Length == 0 || r.Rating < Convert.ToDecimal(4.0); });

                    if (reviewsNoComments.Count > 0)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            FetchingReviewsIndicator.IsVisible = false;
                            txtReviewsHeader.IsVisible = true;
                            collectionReview.ItemsSource = reviewsNoComments.Take(10);
                            collectionReview.IsVisible = true;
                            SeeMoreReviewLabels.IsVisible = true;
                        });
                    }
                    else if (_reviews.Count > 0)
                    {
                        // Reviews exist but none passed the filter: the header stays visible with
                        // a horizontal see-more link, and the list and vertical link are hidden.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            FetchingReviewsIndicator.IsVisible = false;
                            txtReviewsHeader.IsVisible = true;
                            collectionReview.IsVisible = false;
                            SeeMoreReviewLabels.IsVisible = false;
                            SeeMoreReviewLabelsHorizontal.IsVisible = true;
                        });
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            txtReviewsHeader.IsVisible = false;
                            collectionReview.IsVisible = false;
                            slReviews.IsVisible = false;
                            FetchingReviewsIndicator.IsVisible = false;
                        });
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        txtReviewsHeader.IsVisible = false;
                        collectionReview.IsVisible = false;
                        slReviews.IsVisible = false;
                        FetchingReviewsIndicator.IsVisible = false;
                    });
                }
            }
            else
            {
                // Unlike the other empty branches, this one does not touch
                // `FetchingReviewsIndicator`.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    txtReviewsHeader.IsVisible = false;
                    collectionReview.IsVisible = false;
                    slReviews.IsVisible = false;
                });
            }
        }

        /// <summary>
        /// Chooses the reviews header font size. Only accessible font sizes on a small-width device
        /// get a smaller size: Medium on Android and Body elsewhere. Every other case uses Large.
        /// </summary>
        private void SetReviewsHeaderFontSize()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (AccessibilityHelper.HasAccessibleFontSizes)
                {
                    if (AccessibilityHelper.IsSmallDeviceWidth)
                    {
                        txtReviewsHeader.FontSize = DeviceInfo.Platform == DevicePlatform.Android ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Body, typeof(Label));
                    }
                    else
                    {
                        txtReviewsHeader.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                    }
                }
                else
                {
                    txtReviewsHeader.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                }
            });
        }
        #endregion

        #region Campground actions
        /// <summary>
        /// Loads the campground's hot deals and keeps those `DisplayHotDeal` accepts from their
        /// public flag and date window. It builds view models on a worker thread and then swaps
        /// them into the bound `_hotDealViewModels` on the main thread.
        /// </summary>
        private async Task BindCampgroundHotDealsAsync()
        {
            await Task.Run(() =>
            {
                List<HotDeal> hotDeal = CampgroundsBLL.GetCampgroundHotDeals(_campgroundId);
                hotDeal = hotDeal.FindAll(f => HotDealsBLL.DisplayHotDeal(f.Public, f.DisplayStartDate, f.DisplayEndDate, f.ValidEndDate));

                if (hotDeal.Count > 0)
                {
                    // View models are built on the worker thread so the main-thread callback only
                    // copies finished items.
                    List<HotDealViewModel> hotDealsList = new List<HotDealViewModel>();
                    foreach (HotDeal item in hotDeal)
                        hotDealsList.Add(HotDealViewModelFactory.Construct(item, _campground, _deviceProfile));

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Clearing first means a repeated call replaces the deals instead of
                        // appending duplicates.
                        _hotDealViewModels.Clear();
                        foreach (HotDealViewModel item in hotDealsList)
                            _hotDealViewModels.Add(item);

                        if (AccessibilityHelper.HasAccessibleFontSizes)
                        {
                            // Accessible font sizes make each deal card taller, so the carousel
                            // gets a 280 height request with a 220 minimum.
                            collectionDeals.HeightRequest = 280;
                            collectionDeals.MinimumHeightRequest = 220;
                        }

                        collectionDeals.IsVisible = true;
                        txtHotDealsHeader.IsVisible = true;
                    });
                }
                else
                {
                    // With no displayable deal, the list, its header and the whole deals block are
                    // hidden.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        collectionDeals.IsVisible = false;
                        txtHotDealsHeader.IsVisible = false;
                        slDeals.IsVisible = false;
                    });
                }
            });
        }

        /// <summary>
        /// Maps the campground's segmentation to the brand panel. Journey, Holiday and Resort each
        /// show their own logo image and localized description. Standard and any other value hide
        /// the panel.
        /// </summary>
        private async Task BindCampgroundSegmentationAsync()
        {
            await Task.Run(() =>
            {
                switch (_campground.Segmentation)
                {
                    case Models.Campground.SegmentationTypes.Standard:
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            slCampgroundType.IsVisible = false;
                        });
                        break;
                    case Models.Campground.SegmentationTypes.Journey:
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            slCampgroundType.IsVisible = true;
                            imgSegmentDescription.Source = ImageSource.FromFile("renvedor_logo_tagline_journey");
                            txtSegmentDescription.Text = AppResources.Campground_Journey_Description;
                        });
                        break;
                    case Models.Campground.SegmentationTypes.Holiday:
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            slCampgroundType.IsVisible = true;
                            imgSegmentDescription.Source = ImageSource.FromFile("renvedor_logo_tagline_holiday");
                            txtSegmentDescription.Text = AppResources.Campground_Holiday_Description;
                        });
                        break;
                    case Models.Campground.SegmentationTypes.Resort:
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            slCampgroundType.IsVisible = true;
                            imgSegmentDescription.Source = ImageSource.FromFile("renvedor_logo_tagline_resort");
                            txtSegmentDescription.Text = AppResources.Campground_Resort_Description;
                        });
                        break;
                    default:
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            slCampgroundType.IsVisible = false;
                        });
                        break;
                }
            });
        }

        /// <summary>
        /// Wraps the description message in a paragraph tag before binding it to the HTML-capable
        /// label. Links in it open with the system-preferred browser mode.
        /// </summary>
        private async Task BindCampgroundDescriptionAsync()
        {
            await Task.Run(() =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    txtCampgroundDescription.Text = "<p>" + _campground.DescriptionMessage + "</p>";
                    txtCampgroundDescription.BrowserLaunchOptions = new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred
                    };
                });
            });
        }

        /// <summary>
        /// Binds up to 6 of the campground's activities to the recreation view. When any exist, the
        /// first activity's photo becomes the section background; otherwise the recreation grid is
        /// hidden.
        /// </summary>
        private async Task BindCampgroundRecreationAsync()
        {
            await Task.Run(() =>
            {
                List<Models.Activity> Activities = CampgroundsBLL.GetCampgroundActivities(_campgroundId);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The items source is set before the count check, so an empty list is still
                    // bound before the grid is hidden.
                    BindableLayout.SetItemsSource(CampgroundRecreationView.RecreationCollection, Activities.Take(6));

                    if (Activities.Count > 0)
                    {
                        // `Activities[0].Photo` is appended to a fixed host, so it is expected to
                        // be a path that begins with a slash.
                        imgRecreationBackground.Source = ImageSource.FromUri(new Uri("https://www.campsites.example" + Activities[0].Photo));
                        // The background is sized to the grid's width at the time this runs.
                        imgRecreationBackground.WidthRequest = gRecreation.Width;

                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // On iOS the grid uses fixed 60 and 40 rows around a star row, and the
                            // header truncates at the tail so a long title cannot push the layout.
                            gRecreation.RowDefinitions = new RowDefinitionCollection {
                                new RowDefinition { Height = new GridLength (60) },
                                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                                new RowDefinition { Height = new GridLength (40) }
                            };
                            RecreationHeaderLabel.LineBreakMode = LineBreakMode.TailTruncation;
                        }
                    }
                    else
                        gRecreation.IsVisible = false;
                });
            });
        }

        /// <summary>
        /// Shows up to 10 common amenities, split into two columns when there are at least 6 and
        /// accessible font sizes are off. Otherwise they appear in one column. The block is hidden
        /// when common and campground-specific amenities together number zero.
        /// </summary>
        private async Task BindCampgroundAmenitiesAsync()
        {
            await Task.Run(() =>
             {
                 List<AmenityViewModel> commonAmenities = GetCommonAmenities().Take(10).ToList();

                 // The section is kept when either list has items, so a campground with only its
                 // own amenities still shows the block even if `commonAmenities` is empty.
                 if (commonAmenities != null && _campground.CampgroundAmenities != null && _campground.CampgroundAmenities.Items != null && (commonAmenities.Count + _campground.CampgroundAmenities.Items.Count) > 0)
                 {
                     MainThread.BeginInvokeOnMainThread(() =>
                     {
                         if (commonAmenities.Count >= 6 && AccessibilityHelper.HasAccessibleFontSizes == false)
                         {
                             // `remaining` rounds the first column up for odd counts. With 7
                             // amenities, column 1 takes 7/2+1 = 4 and column 2 skips 4 and gets
                             // the last 3. With 10 amenities, each column gets 5.
                             int remaining = 0;
                             if ((commonAmenities.Count % 2) != 0)
                                 remaining = 1;

                             // Column 1
                             CampgroundAmenitiesView.AmenitiesColumn1 = new ObservableCollection<AmenityViewModel>(commonAmenities.Take((commonAmenities.Count / 2) + remaining));
                             // Column 2
                             CampgroundAmenitiesView.AmenitiesColumn2 = new ObservableCollection<AmenityViewModel>(commonAmenities.Skip((commonAmenities.Count / 2) + remaining).Take((commonAmenities.Count / 2) + remaining));
                         }
                         else
                         {
                             // Single column with all amenities available
                             CampgroundAmenitiesView.AmenitiesColumn1 = new ObservableCollection<AmenityViewModel>(commonAmenities);
                         }
                         // The column collections are replaced rather than edited in place, so the
                         // view is told to refresh its bindings afterwards.
                         CampgroundAmenitiesView.UpdateBindings();
                     });
                 }
                 else
                 {
                     MainThread.BeginInvokeOnMainThread(() =>
                     {
                         slAmenities.IsVisible = false;
                     });
                 }
             });
        }

        /// <summary>
        /// Shows the address on up to three lines. The second line is hidden when `Address2` is
        /// null or empty, and the third is formatted as "City, StateCode PostalCode".
        /// </summary>
        private async Task BindCampgroundAddressAsync()
        {
            await Task.Run(() =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    txtCamprgroundAddress1.Text = _campground.Address;
                    if (!string.IsNullOrEmpty(_campground.Address2))
                        txtCampgroundAddress2.Text = _campground.Address2;
                    else
                        txtCampgroundAddress2.IsVisible = false;
                    txtCampgroundAddress3.Text = _campground.City + ", " + _campground.StateProvinceCode + " " + _campground.PostalCode;
                });
            });
        }

        /// <summary>
        /// Shows the season description unless it is blank or equals "Open January 1 - January 1"
        /// in any letter case, in which case the open-dates label is hidden.
        /// </summary>
        private async Task BindCampgroundDatesAsync()
        {
            await Task.Run(() =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!string.IsNullOrWhiteSpace(_campground.Season.SeasonDescription) && !_campground.Season.SeasonDescription.Equals("Open January 1 - January 1", StringComparison.OrdinalIgnoreCase))
                    {
                        txtCampgroundOpenDates.Text = _campground.Season.SeasonDescription;
                        txtCampgroundOpenDates.IsVisible = true;
                    }
                    else
                    {
                        txtCampgroundOpenDates.IsVisible = false;
                    }
                });
            });
        }

        /// <summary>
        /// The alert button is visible only when the campground has a non-blank alert text.
        /// </summary>
        private async Task BindCampgroundAlertAsync()
        {
            await Task.Run(() =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    buttonAlert.IsVisible = !string.IsNullOrWhiteSpace(_campground.Alert);
                });
            });
        }

        /// <summary>
        /// The label reads the special condition's category, or the default name when the category
        /// or the whole condition is missing, followed by the upper-cased update text. The button
        /// appears only when the condition has a non-empty ID.
        /// </summary>
        private async Task BindSpecialConditionAlertAsync()
        {
            await Task.Run(() =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SpecialConditionLabel.Text = $"{(string.IsNullOrEmpty(_campground.SpecialCondition?.Category) ? AppResources.SpecialCondition_DefaultName : _campground.SpecialCondition.Category)} {AppResources.SpecialCondition_Update.ToUpperInvariant()}";
                    SpecialConditionButton.IsVisible = !string.IsNullOrEmpty(_campground.SpecialCondition?.SpecialConditionID);
                });
            });
        }

        /// <summary>
        /// Hides the star rating when there are no ratings and returns early. Otherwise it shows
        /// `RatingsAverage` as the fill value.
        /// </summary>
        private async Task BindCampgroundRatingAsync()
        {
            await Task.Run(() =>
            {
                if (_campground.RatingsCount == 0)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        campgroundRating.IsVisible = false;
                    });
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    decimal fillValue = _campground.RatingsAverage;
                    campgroundRating.Rating = fillValue;
                    campgroundRating.IsVisible = true;
                });
            });
        }

        /// <summary>
        /// Loads the user's notification preference, then sets the title, name, favorite and
        /// subscribe icons, header image and map snapshot.
        /// </summary>
        private async Task BindCampgroundGeneralInformation()
        {
            // Grab user preference
            PushNotificationsBLL pnBLL = new PushNotificationsBLL(_deviceProfile, _contentProfile);
            // `ConfigureAwait(false)` lets the rest of the method run on a worker thread, which is
            // why the UI work below is posted to the main thread.
            var preference = await pnBLL.GetNotificationPreferenceAsync(_campgroundId).ConfigureAwait(false);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                txtTitle.Text = _campground.Name;
                txtCampgroundName.Text = _campground.Name;

                // The favorite icon is only switched on here; it is never switched off.
                if (_campground.IsFavorite)
                {
                    ChangeIconFamily(FrameFavorite, true);
                }

                // A preference counts as a subscription only if it belongs to this campground and
                // its type is not None.
                if (preference != null && preference.CampgroundID == _campgroundId && preference.SubscriptionType != SubscriptionType.None)
                {
                    ChangeIconFamily(FrameSubscribe, true);
                }

                // Pixel width divided by density gives device-independent width. For example, 2560
                // px at density 2 is 1280, above 1200, so the `hero-xl` preset is used. 1080 px at
                // density 2.625 is about 411, so `hero-lg` is used. `DefaultImage` takes priority
                // over `CampgroundImage` when set.
                double width = DeviceDisplay.MainDisplayInfo.Width;
                double density = DeviceDisplay.MainDisplayInfo.Density;
                if (string.IsNullOrEmpty(_campground.DefaultImage))
                    headerImage.Source = width / density > 1200 ? AppSettings.BaseImageUrl + _campground.CampgroundImage + "?preset=hero-xl" : AppSettings.BaseImageUrl + _campground.CampgroundImage + "?preset=hero-lg";
                else
                    headerImage.Source = width / density > 1200 ? AppSettings.BaseImageUrl + _campground.DefaultImage + "?preset=hero-xl" : AppSettings.BaseImageUrl + _campground.DefaultImage + "?preset=hero-lg";
                iMapSnapshot.Source = GetStaticMapImage(_campground.Latitude, _campground.Longitude);
            });
        }

        /// <summary>
        /// Builds the menu entries on a worker thread and binds the finished list on the main
        /// thread. It also keeps the list in `_menuItems`.
        /// </summary>
        private async Task BindMenuItems()
        {
            await Task.Run(async () =>
            {
                _menuItems = await GetCampgroundMenuItemsAsync();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    MenuCollectionView.ItemsSource = _menuItems;
                });
            });
        }

        /// <summary>
        /// Returns menu entries in a fixed order: deals, map, amenities, recreation, events,
        /// photos, food, local events, general info, groups, blog, extended stays. Amenities is
        /// always added; every other entry depends on its data being present.
        /// </summary>
        private async Task<List<CampgroundMenuItem>> GetCampgroundMenuItemsAsync()
        {
            List<CampgroundMenuItem> menuItems = new List<CampgroundMenuItem>();
            await Task.Run(() =>
            {
                // Hot deals are fetched again and filtered with the same `DisplayHotDeal` rule as
                // `BindCampgroundHotDealsAsync`, so the Deals entry appears exactly when that
                // section has deals.
                if (CampgroundsBLL.GetCampgroundHotDeals(_campgroundId).FindAll(f => HotDealsBLL.DisplayHotDeal(f.Public, f.DisplayStartDate, f.DisplayEndDate, f.ValidEndDate)).Count > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Deals, "deals"));

                // maps
                if (!string.IsNullOrWhiteSpace(_campground.SiteMapImage))
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Map, "map"));

                // amenities
                menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Amenities, "amenities"));

                // recreation
                if (_campground.ActivityCount > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Recreation, "recreation"));

                // events
                if (CampgroundsBLL.GetCampgroundEvents(_campgroundId).Count > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Events, "events"));

                // photos
                if (_campground.PhotoCount > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Photos, "photos"));

                // food and services
                if (_campground.FoodServices.Count > 0)
                    menuItems.Add(new CampgroundMenuItem("Food", "food_services"));

                // local events
                if (_campground.EventLocalCount > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Local_Events, "local_events"));

                // Each entry's second argument is a key string such as "general_info", while the
                // first is its display text.
                if (_campground.GeneralInfoCount > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_General_Info, "general_info"));

                // groups
                if (_campground.HasGroups)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Groups, "groups"));

                // Blog
                if (_campground.BlogPosts.Count > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Blog, "blog"));

                // Extended Stays
                if (_campground.ExtendedStays.Count > 0)
                    menuItems.Add(new CampgroundMenuItem(AppResources.Campground_Menu_Extended_Stays, "extended_stays"));
            });

            return menuItems;
        }

        /// <summary>
        /// Opens the brand segment information page when the segment panel is tapped. The push runs
        /// on the main thread.
        /// </summary>
        private void OnBrandSegmentClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new Views.Default.BrandSegmentInfoPage());
                return;
            });
        }

        /// <summary>
        /// Uses the first accent photo tagged with the Amenities section as the amenities image.
        /// Hyphens in its name are replaced with underscores before it is assigned as the image
        /// source.
        /// </summary>
        private async Task BindAccentImages()
        {
            string img = string.Empty;

            await Task.Run(() =>
            {
                // The null-conditional count makes a missing photo list behave like an empty one.
                if (_campground.AccentPhotos?.Count > 0)
                {
                    // show amenities photo
                    if (_campground.AccentPhotos.Any(x => x.Section == ContentCategory.Amenities))
                    {
                        var e = _campground.AccentPhotos.FirstOrDefault(x => x.Section== ContentCategory.Amenities);
                        if (!string.IsNullOrEmpty(e?.Photo))
                        {
                            img = e.Photo.Replace("-", "_");
                        }
                    }
                    
                }
            });

            // The image is assigned only when a usable name was found; otherwise the existing
            // source stays in place.
            if (!string.IsNullOrEmpty(img))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AmenitiesPhoto.Source = img;
                });
            }
        }

        /// <summary>
        /// Records the campground as recently viewed, but only when the content profile reports
        /// preferences as available.
        /// </summary>
        private async Task AddCampgroundToRecent(ContentProfile contentProfile, int CampgroundId)
        {
            if (contentProfile.IsPreferencesAvailable)
            {
                // The profile is stored before adding the recent entry, so that entry is written
                // against the current profile.
                RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);
                await RenvedorApp.Current.Preferences.AddRecentCampground(CampgroundId).ConfigureAwait(false);
            }
        }

        #endregion
    }
}
