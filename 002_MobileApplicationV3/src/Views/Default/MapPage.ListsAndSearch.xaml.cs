/*
 * Keeps the page's campground list, search suggestions and horizontal nearby-campgrounds overlay
 * in step with the map's campground data and its selected pin. The code first recomputes each
 * campground's distance from a reference point: the user's map centre for the list, or a chosen
 * campground for the overlay. It writes the result back to map.Campgrounds, then reconciles it
 * into the observable view-model collections _sharedCampgrounds and _overlayCampgrounds, posting
 * collection changes to the main thread. Tapping a search suggestion or scrolling the overlay
 * resolves a campground ID, finds or creates the pin labelled with that ID, and passes it to
 * map.OnCardClicked while keeping the previous pin in SelectedPinLast. The overlay rebuild
 * detaches the scroll handler so its own ScrollTo cannot change the selection, and reattaches it
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Essentials;
using Map = Xamarin.Forms.GoogleMaps.Map;
using Renvedor.MobileApplicationV3.Models;
using Newtonsoft.Json;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Models.Factories;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Extended.UI.Controls;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    using Campground = Renvedor.MobileApplicationV3.Models.Campground;

    public partial class MapPage : ContentPage
    {
        /// <summary>
        /// Rebuilds the list cards from map.Campgrounds ranked around the current map centre,
        /// reusing existing cards where the alias matches so the list moves items instead of
        /// recreating them.
        /// </summary>
        private void PopulateList()
        {
            var campgrounds = map.Campgrounds;
            try
            {
                Helpers.Position centerCoordinates = new Helpers.Position(map.CurrentUserMapCenterPosition.Latitude, map.CurrentUserMapCenterPosition.Longitude, 0); 
                // Distances are recomputed against the map centre with height 0. The ref argument
                // lets the call replace the list, so the result is written back to
                // map.Campgrounds.
                _campgroundsBLL.PopulateNearbyReferenceStatus(ref campgrounds, centerCoordinates, _distanceType, true);
                map.Campgrounds = campgrounds;

                // Take runs before the sort, so only the first _maxList entries in their existing
                // order are ranked: filter matches first, then nearest. Example with _maxList 3, A
                // (match, 5 km), B (no match, 1 km), C (match, 2 km): the order becomes C, A, B.
                var calCampgrounds = campgrounds
                    .Take(_maxList)
                    .OrderByDescending(lc => lc.IsFilterMatch.HasValue && lc.IsFilterMatch.Value)
                    .ThenBy(lc => lc.DistanceFromReferenceLocation)
                    .ToList();

                // Caps the loop below at the real list size, e.g. _maxList 20 with 7 campgrounds
                // gives 7, so calCampgrounds[i] stays in range.
                int itemMax = _maxList > calCampgrounds.Count ? calCampgrounds.Count : _maxList;
                var TrimmedCalCampgrounds = calCampgrounds.Take(itemMax);

                // Iterates a snapshot. The removals are posted to the main thread and would
                // otherwise change the collection being enumerated.
                foreach (var campgroundItem in _sharedCampgrounds.ToList())
                {
                    if (!TrimmedCalCampgrounds.Any(x => x.Alias == campgroundItem.CampgroundAlias))
                    {
                        MainThread.BeginInvokeOnMainThread(() => { _sharedCampgrounds.Remove(campgroundItem); });
                    }
                }

                for (int i = 0; i < itemMax; i++)
                {
                    var nearbyCard = _sharedCampgrounds.FirstOrDefault(x => x.CampgroundAlias == calCampgrounds[i].Alias);
                    if (nearbyCard == null)
                    {
                        // The for-loop variable is shared by every closure, and the posted insert
                        // runs later. Copying it keeps each card at its own index instead of the
                        // final value of i.
                        int index = i;
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            _sharedCampgrounds.Insert(index, CampgroundListItemViewModelFactory.Construct(calCampgrounds[index], PhotoHelper.GetPhotoRequestMaxWidth(_deviceProfile), _distanceType, true, DistanceFromLocationType.Current));
                        });
                    }
                    else
                    {
                        int currentIndex = _sharedCampgrounds.IndexOf(nearbyCard);
                        if (currentIndex >= 0)
                        {   // change positon if not the same
                            // An existing card keeps its view model but takes the new filter-match
                            // flag, then moves to the ranked position if it differs.
                            _sharedCampgrounds[currentIndex].IsFilterMatch = calCampgrounds[i].IsFilterMatch;
                            if (currentIndex != i)
                            {
                                _sharedCampgrounds.Move(currentIndex, i);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { }
            // Runs after success and after any swallowed exception alike, so the loading indicator
            // is hidden on both paths.
            MainThread.BeginInvokeOnMainThread(() => { LoadingIndicator.IsVisible = false; });
        }



        /// <summary>
        /// The sender is the card's view model. Its favourite flag is flipped both in the map data
        /// and in the matching overlay card so the two stay consistent. A null sender or ID 0 does
        /// nothing.
        /// </summary>
        private void CampgroundCard_FavoriteClicked(object sender, EventArgs e)
        {
            CampgroundListItemViewModel campgroundItem = (CampgroundListItemViewModel)sender;

            if (campgroundItem != null && campgroundItem.CampgroundID != 0)
            {
                var campgroundId = campgroundItem.CampgroundID;

                var index = map.Campgrounds.FindIndex(x => x.CampgroundID == campgroundId);
                if (index >= 0)
                {
                    // Each copy is toggled on its own, not assigned from the other, so a copy that
                    // is already out of step stays inverted relative to the other.
                    map.Campgrounds[index].IsFavorite = !map.Campgrounds[index].IsFavorite;
                }

                var tmpItem = _overlayCampgrounds.FirstOrDefault(x => x.CampgroundID == campgroundId);
                if (tmpItem != null)
                {
                    tmpItem.IsFavorite = !tmpItem.IsFavorite;
                }
            }
        }


        /// <summary>
        /// The sender is the boxed campground ID. When the map is already showing, the handler
        /// leaves at once. Otherwise it switches the bottom bar and content to the map view and
        /// then focuses the campground there.
        /// </summary>
        private void CampgroundCard_NavigateClicked(object sender, EventArgs e)
        {
            var campgroundId = (int)sender;

            if (campgroundId != 0)
            {
                if (cvMap.IsVisible) return;

                NavigationHelper.MakeBottomButtonActive(lMap, MapHighlightBar);
                NavigationHelper.MakeBottomButtonInactive(lPhoto, PhotoHighlightBar);
                NavigationHelper.MakeBottomButtonInactive(lList, ListHighlightBar);

                // update UI
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // hide unneccessary content
                    cvCampgroundsList.IsVisible = false; cvCampgroundsPhoto.IsVisible = false;
                    cvMap.IsVisible = true;
                    cvSearchBar.IsVisible = true;
                    cvMapTypesButton.IsVisible = true;

                    LoadingIndicator.IsVisible = false;
                });

                var campground = map.Campgrounds.FirstOrDefault(x => x.CampgroundID == campgroundId);
                // FirstOrDefault can pass null when no campground has this ID.
                map.OnCampgroundClicked(campground);
                LoadingIndicator.IsVisible = false;
                // Opens the nearby overlay after the map has reacted to the campground selection.
                EnableNearbyCampgroundsOverlayVisibility(true);
            }
        }

        /// <summary>
        /// Hands the campground's coordinates to the platform map-navigation service as a driving
        /// route. An unknown ID or ID 0 does nothing, and the returned task is not awaited.
        /// </summary>
        private void CampgroundListing_NavigateClicked(object sender, EventArgs e)
        {
            var campgroundId = (int)sender;

            if (campgroundId != 0)
            {
                var campground = map.Campgrounds.FirstOrDefault(x => x.CampgroundID == campgroundId);
                if (campground != null)
                {
                    Location location_c4p = new Location(Convert.ToDouble(campground.Latitude), Convert.ToDouble(campground.Longitude));
                    var options = new MapLaunchOptions
                    {
                        Name = campground.Name,
                        NavigationMode = NavigationMode.Driving
                    };
                    // On Map Action
                    DependencyService.Get<IMapNavigation>().OpenAsync(location_c4p, options);
                }
            }
        }

        /// <summary>
        /// Suggestions appear only for text of two or more non-blank characters. The visibility
        /// work is posted to the main thread, while the matching below still runs for shorter text.
        /// </summary>
        private void CampgroundSearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ResultsLabel.IsVisible = false;

                if (string.IsNullOrWhiteSpace(e.NewTextValue) || e.NewTextValue.Length < 2)
                {
                    autoSuggestListView.IsVisible = false;
                    return;
                }

                autoSuggestListView.IsVisible = true;
            });

            try
            {
                // Case-insensitive substring match on the page's Campgrounds, e.g. "pi" matches
                // both "Pine Lake" and "Spirit Camp". The query is lazy: Count() evaluates it, and
                // the bound list view enumerates it again.
                var matchingCampgrounds = Campgrounds?.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()));
                if ((matchingCampgrounds == null || matchingCampgrounds.Count() == 0))
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        autoSuggestListView.IsVisible = false;
                    });
                }
                else
                {

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        autoSuggestListView.ItemsSource = matchingCampgrounds;
                    });
                }
            }
            catch (Exception ex)
            {
                // A null new text, or a campground without a name, makes ToLower throw during
                // Count(). That lands here and hides the suggestions.
                MainThread.BeginInvokeOnMainThread(() => { autoSuggestListView.IsVisible = false; });
            }
        }

        /// <summary>
        /// The tap parameter carries the suggested name. The first campground whose name matches it
        /// ignoring case is selected, so among duplicate names the first one wins.
        /// </summary>
        private void SearchBarAutoResults_ListView_OnItemTapped(object sender, EventArgs e)
        {
            TappedEventArgs tappedEvent = (TappedEventArgs)e;
            var selectedItem = map.Campgrounds?.FirstOrDefault(x => x.Name.Equals(Convert.ToString(tappedEvent.Parameter), StringComparison.OrdinalIgnoreCase));
            if (selectedItem != null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CampgroundSearchBar.Text = Convert.ToString(tappedEvent.Parameter);
                    CampgroundSearchBar.Unfocus();
                    autoSuggestListView.IsVisible = false;

                    var campgroundId = selectedItem.CampgroundID;
                    if (campgroundId != 0)
                    {
                        // Pins are identified by their Label holding the campground ID as text. A
                        // missing pin is created and added before it is selected.
                        var currentPin = map.Pins?.FirstOrDefault(x => x.Label == campgroundId.ToString());
                        if (currentPin == null)
                        {
                            currentPin = CreatePin(campgroundId);
                            if (currentPin != null)
                            {
                                map.Pins.Add(currentPin);
                            }
                        }

                        if (currentPin != null && currentPin != map.SelectedPin)
                        {
                            map.SelectedPinLast = map.SelectedPin;
                            map.SelectedPin = currentPin;
                            // Resets the overlay centre index because the selection now comes from
                            // search rather than scrolling.
                            _currentCenterItemIndex = 0;
                            map.OnCardClicked(currentPin);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Builds name-sorted search items from the map campgrounds after the current app filter is
        /// applied. A null source gives an empty list.
        /// </summary>
        private List<FindARenvedorResultItem> GetCampgroundSearchItemsAsync()
        {
            var autocompleteItems = new List<FindARenvedorResultItem>();

            var campgrounds = map.Campgrounds;

            if (campgrounds == null)
            {
                return autocompleteItems;
            }

            try
            {
                //Apply Filter
                if (RenvedorApp.Current.CampgroundFilter != null)
                {
                    // FilterCampgrounds takes the list by ref and may replace the local reference.
                    // map.Campgrounds itself is not reassigned here.
                    _campgroundFilterBLL.FilterCampgrounds(ref campgrounds, RenvedorApp.Current.CampgroundFilter);
                }
                else
                {
                    _campgroundFilterBLL.FilterCampgrounds(ref campgrounds, null);
                }

                if (campgrounds?.Count > 0)
                {
                    // The ordinal ignore-case sort keeps "alpine" and "Alpine" together regardless
                    // of case. Null entries are skipped, and a null IsFilterMatch becomes false.
                    foreach (Campground campground in campgrounds.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase))
                    {
                        if (campground != null)
                        {
                            autocompleteItems.Add(new FindARenvedorResultItem()
                            {
                                CampgroundID = campground.CampgroundID,
                                Name = campground.Name,
                                IsFilterMatch = campground.IsFilterMatch.GetValueOrDefault()
                            });
                        }
                    }
                }
            }
            catch
            {
                // Any failure discards the partly built items and returns an empty list instead.
                return new List<FindARenvedorResultItem>();
            }
            return autocompleteItems;
        }

        /// <summary>
        /// Shows the ten campgrounds nearest the given one in the overlay and scrolls that
        /// campground to the centre. The scroll handler is detached for the duration so the
        /// programmatic scroll cannot reselect a pin.
        /// </summary>
        public void PopulateCampgroundsOverlayList(int campgroundId)
        {
            NearbyCampgroundsOverlay.Scrolled -= OnNearbyCampgroundsOverlayScrolled;

            var campgrounds = map.Campgrounds;
            var campground = campgrounds.FirstOrDefault(x => x.CampgroundID == campgroundId);
            // Distances are now measured from the chosen campground rather than the user, and
            // written back to map.Campgrounds before sorting by distance.
            _campgroundsBLL.PopulateNearbyReferenceStatus(ref campgrounds, new Helpers.Position(Convert.ToDouble(campground.Latitude), Convert.ToDouble(campground.Longitude), 0), _distanceType, true);

            map.Campgrounds = campgrounds;
            List<Campground> lCampgrounds = map.Campgrounds?.OrderBy(x => x.DistanceFromReferenceLocation).ToList();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                bool addtofront = false;

                // When the chosen campground is not already in the overlay, the old set is
                // discarded and rebuilt. Otherwise the current cards are kept and only updated.
                if (!_overlayCampgrounds.Any(X => X.CampgroundID == campgroundId))
                {
                    addtofront = true;

                    //Remove all - overlay is gone
                    _overlayCampgrounds.Clear();
                }

                //Add
                foreach (var lcampground in lCampgrounds.Take(10))
                {
                    CampgroundListItemViewModel itemViewModel = _overlayCampgrounds.FirstOrDefault(x => x.CampgroundID == lcampground.CampgroundID);
                    // A fresh view model is built for every nearby campground. It is used only
                    // when the card is missing or its filter flag changed.
                    CampgroundListItemViewModel potentialNewViewModel = CampgroundListItemViewModelFactory.Construct(lcampground, PhotoHelper.GetPhotoRequestMaxWidth(_deviceProfile), _distanceType, true, DistanceFromLocationType.Current);

                    if (itemViewModel == null)
                    {
                        // While addtofront is set and the list is non-empty, new cards go just
                        // before the last card. Add appends and clears the flag. After a Clear the
                        // count is 0, so the first card is appended and later ones follow in
                        // distance order.
                        if (addtofront && _overlayCampgrounds.Count > 0)
                        {
                            _overlayCampgrounds.Insert(_overlayCampgrounds.Count - 1, potentialNewViewModel);
                        }
                        else
                        {
                            _overlayCampgrounds.Add(potentialNewViewModel);
                            addtofront = false;
                        }
                    }
                    else
                    {
                        int oldItemIndex = _overlayCampgrounds.IndexOf(itemViewModel);
                        if (oldItemIndex >= 0)
                        {   // change positon if not the same
                            // Replacing the item at the same index, instead of editing it, makes
                            // the bound view redraw the card with the new filter state.
                            if (_overlayCampgrounds[oldItemIndex].IsFilterMatch != lcampground.IsFilterMatch)
                            {
                                _overlayCampgrounds.RemoveAt(oldItemIndex);
                                _overlayCampgrounds.Insert(oldItemIndex, potentialNewViewModel);
                            }
                        }
                    }
                }

                //Trim
                if (addtofront)
                {
                    // Caps the overlay at ten cards by dropping the eleventh when the flag is
                    // still set.
                    if (_overlayCampgrounds?.Count == 11)
                    {
                        _overlayCampgrounds?.RemoveAt(10);
                        addtofront = false;
                    }
                }
            });

            //Update Scroll Position
            var cvm = _overlayCampgrounds.FirstOrDefault(x => x.CampgroundID == campgroundId);
            // Records the target index and start time for the scroll started below, then centres
            // the card without animation.
            if (cvm != null)
            {
                _awaitScroll = true;
                _scrollIndex = _overlayCampgrounds.IndexOf(cvm);
                _scrollStartTime = DateTime.Now;

                NearbyCampgroundsOverlay.ScrollTo(cvm, position: ScrollToPosition.Center, animate: false);
            }
            // Reattaching last means only user scrolling from here on drives pin selection.
            NearbyCampgroundsOverlay.Scrolled += OnNearbyCampgroundsOverlayScrolled;
        }

        /// <summary>
        /// Works out which overlay card is centred and selects its pin on the map. Android derives
        /// the centre from the first and last visible indexes, and other platforms use
        /// CenterItemIndex directly.
        /// </summary>
        void OnNearbyCampgroundsOverlayScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            //update
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                // Example: first 2, last 4 gives 6, which is even, so the centre is 3. First 2,
                // last 5 gives 7, which is odd and needs the scroll direction to choose 3 or 4.
                var count = e.FirstVisibleItemIndex + e.LastVisibleItemIndex;

                if (count % 2 == 0)
                {
                    _currentCenterItemIndex = count / 2;
                }
                else
                {
                    // Scrolling forward rounds up only when the last card is visible, otherwise
                    // down. Scrolling back rounds up unless the first card is visible. With a zero
                    // delta the previous index is kept.
                    if (e.HorizontalDelta > 0)
                    {
                        if (e.LastVisibleItemIndex == _overlayCampgrounds.Count() - 1)
                        {
                            _currentCenterItemIndex = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(count) / 2));
                        }
                        else
                        {
                            _currentCenterItemIndex = Convert.ToInt32(Math.Floor(Convert.ToDouble(count) / 2));
                        }
                    }
                    else if (e.HorizontalDelta < 0)
                    {
                        if (e.FirstVisibleItemIndex != 0)
                        {
                            _currentCenterItemIndex = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(count) / 2));
                        }
                        else
                        {
                            _currentCenterItemIndex = Convert.ToInt32(Math.Floor(Convert.ToDouble(count) / 2));

                        }
                    }
                }
            }
            else
            {
                _currentCenterItemIndex = e.CenterItemIndex;
            }

            //update pin
            if (_currentCenterItemIndex < 0)
            {
                return;
            }

            // Indexes outside the current overlay, e.g. from a scroll event arriving after the
            // list shrank, are ignored.
            if (_overlayCampgrounds.Count <= _currentCenterItemIndex)
            {
                return;
            }

            CampgroundListItemViewModel campgroundListItemModel = _overlayCampgrounds?[_currentCenterItemIndex];
            if (campgroundListItemModel != null)
            {
                //Find or create the pin
                var pinSelected = map.Pins.FirstOrDefault(x => x.Label == campgroundListItemModel.CampgroundID.ToString());
                // The pin is matched by its Label holding the campground ID. A missing pin is
                // created and added.
                if (pinSelected == null)
                {
                    pinSelected = CreatePin(campgroundListItemModel.CampgroundID);
                    map.Pins?.Add(pinSelected);
                }

                //update selected pin
                if (pinSelected != map.SelectedPin)
                {
                    // The previous pin is kept in SelectedPinLast before switching, and the map is
                    // notified only when the selection actually changes.
                    map.SelectedPinLast = map.SelectedPin;
                    map.SelectedPin = pinSelected;

                    map.OnCardClicked(pinSelected);
                }
            }
        }

        /// <summary>
        /// The search key runs DoSearch with no argument.
        /// </summary>
        private async void CampgroundSearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            await DoSearch(null);
        }
    }
}
