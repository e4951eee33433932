/*
 * Shows campgrounds as Google Maps markers on Android by extending the Xamarin.Forms.GoogleMaps
 * renderer for the shared CustomMap element. It keeps the element's Pins in step with the
 * campgrounds inside the current viewport. Once the element is attached, the renderer listens to
 * the element's card, filter, campground and location events, and it hooks native camera-idle and
 * info-window events after the first VisibleRegion change. Each camera idle or filter change runs
 * UpdateCampgroundMarkers, which adds or removes pins. The base renderer then calls the marker
 * creating, created and deleted overrides, which keep _dVisibleMarkers keyed by campground ID.
 * Marker icons are chosen from drawables by segmentation, filter match and whether the info window
 * is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Android;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Maps;
using CustomMap = Renvedor.MobileApplicationV3.Models.Objects.Maps.CustomMap;
using Xamarin.Forms.Platform.Android;
using Android.Content.Res;

#nullable enable

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomMap), typeof(Renvedor.MobileApplicationV3.Droid.Models.Objects.Maps.MapRendererAndroid))]
namespace Renvedor.MobileApplicationV3.Droid.Models.Objects.Maps
{
    /// <summary>
    /// The renderer is also the native info-window adapter and map-loaded callback, so Google Maps
    /// calls GetInfoWindow, GetInfoContents and OnMapLoaded on this same instance.
    /// </summary>
    public class MapRendererAndroid : MapRenderer, GoogleMap.IInfoWindowAdapter, GoogleMap.IOnMapLoadedCallback
    {
        #region MapRendererAndroid Fields + Constructors
        /// <summary>
        /// The element being rendered, assigned in OnElementChanged; nearly every handler below
        /// dereferences it and assumes it has been set.
        /// </summary>
        private CustomMap? _renvedorMap;
        private static readonly Position pDefault = new Position(39.833333, -98.583333);
        /// <summary>
        /// Maps campground ID to the native marker now on the map. OnMarkerCreated adds entries and
        /// OnMarkerDeleted removes them. UpdateCampgroundMarkers reads it to avoid adding a second
        /// pin for a shown campground and to remove only pins that are actually displayed.
        /// </summary>
        private Dictionary<int, Marker> _dVisibleMarkers = new Dictionary<int, Marker>();

        public MapRendererAndroid(Android.Content.Context context) : base(context) {}
        #endregion

        #region Base Renderer Overrides
        /// <summary>
        /// Runs once the native GoogleMap exists, so NativeMap can be given this instance as
        /// adapter and loaded callback.
        /// </summary>
        protected override void OnMapReady(GoogleMap nativeMap, Map map)
        {
            base.OnMapReady(nativeMap, map);
            NativeMap.SetInfoWindowAdapter(this);
            NativeMap.SetOnMapLoadedCallback(this);
        }

        public void OnMapLoaded()
        {
            // Forwards the native "map finished loading" signal to the shared element so common
            // code can react to it.
            _renvedorMap.OnMapLoaded();
        }

        /// <summary>
        /// Moves subscriptions from an old element to a new one when the renderer is reused or
        /// detached.
        /// </summary>
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);

            // Native handlers are removed and the flag is reset, so the next VisibleRegion change
            // attaches them again exactly once.
            if (e.OldElement != null)
            {
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
                NativeMap.InfoWindowClose -= OnInfoWindowClose;
                NativeMap.CameraIdle -= OnCameraMoved;
                bBindinded = false;
            }

            if (e.NewElement != null)
            {
                // The direct cast relies on ExportRenderer registering this renderer only for
                // CustomMap.
                _renvedorMap = (CustomMap)e.NewElement;
                _renvedorMap.OnCardClicked += OnCardClicked;
                _renvedorMap.OnFilterChanged += OnFilterChanged;
                _renvedorMap.OnCampgroundClicked += OnCampgroundClicked;
                _renvedorMap.OnLocationChanged += OnLocationChanged;
            }
        }

        /// <summary>
        /// Zoom threshold: when the camera zoom is below this value, UpdateCampgroundMarkers clears
        /// all pins instead of evaluating campgrounds.
        /// </summary>
        private double dZoomShowLevel;
        /// <summary>
        /// True while the native handlers are attached; it guards against subscribing twice, which
        /// would run UpdateCampgroundMarkers twice on every camera idle.
        /// </summary>
        private bool bBindinded = false;
        /// <summary>
        /// Corners of the area last read by UpdateCampgroundMarkers, taken either from the
        /// element's Region or from the native projection.
        /// </summary>
        private Position farRight;
        private Position nearLeft;

        protected override void OnElementPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Native events are hooked on the first VisibleRegion change after attach rather than
            // in OnElementChanged. Later VisibleRegion changes are skipped because of the flag.
            if(e.PropertyName.Equals("VisibleRegion") && !bBindinded)
            {
                NativeMap.InfoWindowClick += OnInfoWindowClick;
                NativeMap.InfoWindowClose += OnInfoWindowClose;
                NativeMap.CameraIdle += OnCameraMoved;
                // Reapplies the callback and adapter also set in OnMapReady, so they remain in
                // place for the current NativeMap.
                NativeMap.SetOnMapLoadedCallback(this);
                NativeMap.SetInfoWindowAdapter(this);
                
                bBindinded = true;
            }
        }
        #endregion

        #region Events
        #region Filter Events
        private void OnFilterChanged()
        {
            // Clearing Pins first drops every marker. The update below therefore adds a pin for
            // each in-view campground again and gives it an icon that reflects the new filter
            // result, instead of skipping campgrounds it considers already shown.
            _renvedorMap.Pins.Clear();
            UpdateCampgroundMarkers();
        }

        private void OnCameraMoved(object? sender, EventArgs e)
        {
            // CameraIdle fires after panning or zooming stops, so pins are recomputed once per
            // gesture; the zoom is saved afterwards so the element can restore it.
            UpdateCampgroundMarkers();
            _renvedorMap.SavedZoom = _renvedorMap.CameraPosition.Zoom;
        }

        private void UpdateCampgroundMarkers()
        {
            // When the element has no Region yet, the corners come from the native projection's
            // visible region; otherwise the element's Region is used.
            if(_renvedorMap.Region == null)
            {
                farRight = new Position(NativeMap.Projection.VisibleRegion.FarRight.Latitude, NativeMap.Projection.VisibleRegion.FarRight.Longitude);
                nearLeft = new Position(NativeMap.Projection.VisibleRegion.NearLeft.Latitude, NativeMap.Projection.VisibleRegion.NearLeft.Longitude);

            }
            else
            {
                farRight = _renvedorMap.Region.FarRight;
                nearLeft = _renvedorMap.Region.NearLeft;
            }
            // Both lists are rebuilt from scratch on each run, so they describe only the current
            // viewport; they stay empty when the early return below is taken.
            _renvedorMap.VisibleCampgrounds = new List<Campground>();
            _renvedorMap.InvisibleCampgrounds = new List<Campground>();

            // Zoomed out past the threshold: all pins are removed, and the method returns with
            // both lists empty.
            if(_renvedorMap.CameraPosition.Zoom < dZoomShowLevel)
            {
                _renvedorMap.Pins.Clear();
                return;
            }
            try
            {
                Position p;
                // FilterCampgrounds takes the list by ref. Whatever list it leaves in the variable
                // is stored back into Campgrounds, so the next run starts from this filtered
                // output.
                List<Campground> distinctCampgrounds = _renvedorMap.Campgrounds;
                CampgroundFilterBLL filterBLL = new CampgroundFilterBLL();
                filterBLL.FilterCampgrounds(ref distinctCampgrounds ,RenvedorApp.Current.CampgroundFilter);
                _renvedorMap.Campgrounds = distinctCampgrounds;

                // With a null Campgrounds, `i < null` is false, so the loop body never runs.
                for (var i = 0; i < _renvedorMap.Campgrounds?.Count; i++)
                {
                    var campground = _renvedorMap.Campgrounds[i];
                    // Coordinates and ID go through Convert. A value that cannot be converted
                    // throws into the catch below, which stops the loop partway and leaves earlier
                    // pin changes in place.
                    p = new Position(Convert.ToDouble(campground.Latitude), Convert.ToDouble(campground.Longitude));
                    var campgroundID = Convert.ToInt32(campground.CampgroundID);
                    //check if already visible, check if in bounds
                    if (MarkerVisible(p)) // if marker is visible
                    {
                        _renvedorMap.VisibleCampgrounds.Add(campground);
                        // The check uses the marker dictionary, so a campground whose native
                        // marker already exists is not given a duplicate pin.
                        if (!_dVisibleMarkers.ContainsKey(campgroundID)) //If not already in there -> add it
                        {
                            _renvedorMap.Pins.Add(CreatePin(campground));
                        }
                    }
                    else // if pin is not visible
                    {
                        _renvedorMap.InvisibleCampgrounds.Add(campground);
                        if (_dVisibleMarkers.ContainsKey(campgroundID)) // if it is currently a marker that is on the map
                        {
                            // The pin is found by exact coordinates. Removing it makes the base
                            // renderer delete the marker and call OnMarkerDeleted, which drops the
                            // ID from the dictionary.
                            _renvedorMap.Pins.Remove(GetPin(campground));
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Failures are sent as a tracking event with the stack trace and are not rethrown
                // into the map's camera callback.
                EventTrackerDroid eventTrackerDroid = new EventTrackerDroid();
                eventTrackerDroid.SendEvent("Map Crash Event", "Stack Trace", e.StackTrace);
            }
            

        }
        #endregion

        #region Marker Events
        private void OnInfoWindowClose(object? sender, GoogleMap.InfoWindowCloseEventArgs e)
        {
            // Marker titles hold the campground ID text (Label from CreatePin, copied to the title
            // in OnMarkerCreating), so this records which campground's window closed before the
            // icon returns to its small form.
            _renvedorMap.WindowClosedName = e.Marker.Title;
            SetMarkerIcon(e.Marker);
            _renvedorMap.OnInfoClosed();
        }
        private void OnInfoWindowClick(object? sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var campground = GetPin(e.Marker)?.Tag as Campground;
            if (campground == null)
                return;
        }

        /// <summary>
        /// Selects a campground chosen outside the map. If no pin sits at its coordinates, one is
        /// created and the campground is added to VisibleCampgrounds. If its pin is already
        /// selected, nothing happens; otherwise the camera recenters and the pin is selected.
        /// </summary>
        private void OnCampgroundClicked(Campground campground)
        {
            if (campground == null)
                return;

            var pin = GetPin(campground);

            if(pin == null)
            {
                _renvedorMap.VisibleCampgrounds.Add(campground);
                pin = CreatePin(campground);
                _renvedorMap.Pins.Add(pin);
            }
            else if (_renvedorMap.SelectedPin == pin)
                return;
            
            // Recentering with the current visible radius keeps the zoom level unchanged while
            // moving to the pin.
            _renvedorMap.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, _renvedorMap.VisibleRegion.Radius), true);
            _renvedorMap.SelectedPin = pin;
        }
        #endregion

        #region Renvedor Map Events
        private void OnLocationChanged(Position position)
        {
            _renvedorMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, _renvedorMap.VisibleRegion.Radius), true);
            // Selection is cleared so no pin stays highlighted after jumping to an arbitrary
            // location.
            _renvedorMap.SelectedPin = null;
        }

        private void OnCardClicked(Pin pin)
        {
            // Only recenters on the card's pin; the selection is left as it is.
            _renvedorMap.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, _renvedorMap.VisibleRegion.Radius), true);
        }
        #endregion






        #region Pin Events
        /// <summary>
        /// Builds the native marker options for a new pin: position copied exactly from the pin,
        /// title and snippet both set to the label (the campground ID text), and the small icon.
        /// </summary>
        protected override void OnMarkerCreating(Pin outerItem, MarkerOptions innerItem)
        {
            base.OnMarkerCreating(outerItem, innerItem);
            innerItem.SetPosition(new LatLng(outerItem.Position.Latitude, outerItem.Position.Longitude));
            innerItem.SetTitle(outerItem.Label);
            innerItem.SetSnippet(outerItem.Label);

            SetMarkerIcon(innerItem, outerItem);
        }

        /// <summary>
        /// Records the new native marker under its campground ID. If it matches
        /// InitialCampgroundID, the pin is selected once and the ID is reset to 0, so markers
        /// created later do not reselect it.
        /// </summary>
        protected override void OnMarkerCreated(Pin outerItem, Marker innerItem)
        {
            base.OnMarkerCreated(outerItem, innerItem);

            var campground = outerItem.Tag as Campground;
            if (campground == null)
                return;

            if (!_dVisibleMarkers.ContainsKey(campground.CampgroundID))
            {
                _dVisibleMarkers.Add(campground.CampgroundID, innerItem);
            }
            if (campground.CampgroundID == _renvedorMap.InitialCampgroundID)
            {
                _renvedorMap.SelectedPin = outerItem;
                _renvedorMap.InitialCampgroundID = 0;
            }
        }
        /// <summary>
        /// Drops the deleted marker's ID so a later update can add it again. When nothing is
        /// selected, the element is also told the info window closed.
        /// </summary>
        protected override void OnMarkerDeleted(Pin outerItem, Marker innerItem)
        {
            base.OnMarkerDeleted(outerItem, innerItem);
            var campground = outerItem.Tag as Campground;
            if (campground == null)
                return;

            _dVisibleMarkers.Remove(campground.CampgroundID);
            if(_renvedorMap.SelectedPin == null)
            {
                _renvedorMap.OnInfoClosed();
            }
        }

        /// <summary>
        /// Android's Google Maps asks GetInfoWindow first and uses this method only if that one
        /// returns null. Both switch the marker to its large icon and inflate the same popup
        /// layout. They throw when no pin matches the marker position and return null when the
        /// inflater or the Campground tag is missing.
        /// </summary>
        public Android.Views.View? GetInfoContents(Marker marker)
        {
            SetMarkerIcon(marker, null, true);

            var inflater = Android.App.Application.Context.GetSystemService("layout_inflater") as Android.Views.LayoutInflater;
            if (inflater == null)
                return null;

            var pin = GetPin(marker);
            if (pin == null)
                throw new Exception("Pin not found");

            var campground = pin.Tag as Campground;
            if (campground == null)
                return null;

            Android.Views.View view;


            // The layout is inflated with no parent and returned without campground data bound
            // into it; the element is notified through OnPinClicked.
            view = inflater.Inflate(Resource.Layout.popop_map_layout, null);
            _renvedorMap.OnPinClicked();
            return view;
        }
        /// <summary>
        /// Supplies the whole info-window frame; a null result here makes the map fall back to
        /// GetInfoContents.
        /// </summary>
        public Android.Views.View? GetInfoWindow(Marker marker)
        {
            SetMarkerIcon(marker, null, true);

            var inflater = Android.App.Application.Context.GetSystemService("layout_inflater") as Android.Views.LayoutInflater;
            if (inflater == null)
                return null;

            var pin = GetPin(marker);
            if (pin == null)
                throw new Exception("Pin not found");

            var campground = pin.Tag as Campground;
            if (campground == null)
                return null;

            Android.Views.View view;

            view = inflater.Inflate(Resource.Layout.popop_map_layout, null);
            _renvedorMap.OnPinClicked();
            return view;
        }
        #endregion
        #endregion
        #region Helper Standard
        /// <summary>
        /// Finds the pin by exact equality with the marker's coordinates. This works because
        /// OnMarkerCreating copies the pin position into the marker unchanged. When several pins
        /// share coordinates, the first one is returned.
        /// </summary>
        Pin? GetPin(Marker annotation)
        {
            var position = new Position(annotation.Position.Latitude, annotation.Position.Longitude);
            var pin = _renvedorMap.Pins.FirstOrDefault(x => x.Position == position);
            return pin;
        }

        /// <summary>
        /// Returns null while no element is attached; otherwise the first pin at the campground's
        /// converted coordinates.
        /// </summary>
        Pin? GetPin(Campground campground)
        {
            if (_renvedorMap == null)
                return null;
            var position = new Position(Convert.ToDouble(campground.Latitude), Convert.ToDouble(campground.Longitude));
            var pin = _renvedorMap.Pins.FirstOrDefault(x => x.Position == position);
            return pin;
        }

        /// <summary>
        /// The Label is the campground ID as text, which later becomes the marker title and
        /// snippet. The Tag carries the Campground that icon selection and info windows read back.
        /// </summary>
        Pin CreatePin(Campground campground)
        {
            var position = new Position(Convert.ToDouble(campground.Latitude), Convert.ToDouble(campground.Longitude));

            var pin = new Pin
            {
                Position = position,
                Label = Convert.ToString(campground.CampgroundID),
                Address = campground.Address,
                Tag = campground
            };

            return pin;
        }
        /// <summary>
        /// Builds a box of center ± half the visible spans with strict bounds, so a pin exactly on
        /// an edge counts as not visible. For example, a center longitude of 175 with a 20° span
        /// gives 165..185. That falls into the second branch, which tests 165..180 and then
        /// -180..-175.
        /// </summary>
        public bool MarkerVisible(Position pinPosition)
        {
            var visibleRegion = _renvedorMap.VisibleRegion;
            Position center = visibleRegion.Center;
            var latitudeSpan = visibleRegion.LatitudeDegrees / 2;
            var longitudeSpan = visibleRegion.LongitudeDegrees / 2;
            var minimumLongitude = center.Longitude - longitudeSpan;
            var maximumLongitude = center.Longitude + longitudeSpan;
            var maximumLatitude = center.Latitude + latitudeSpan;
            var minimumLatitude = center.Latitude - latitudeSpan;

            var visible = false;

            // fix for viewports crossing the international date line
            if (minimumLongitude < -180)
            {
                if (pinPosition.Latitude < maximumLatitude && pinPosition.Latitude > minimumLatitude && pinPosition.Longitude > -180 && pinPosition.Longitude < maximumLongitude)
                {
                    visible = true;
                }

                // Wraps an edge below -180 to the east side: -185 becomes 180 + (180 - 185) = 175,
                // so the second check covers 175..180.
                minimumLongitude = 180 + (180 + minimumLongitude);
                if (pinPosition.Latitude < maximumLatitude && pinPosition.Latitude > minimumLatitude && pinPosition.Longitude > minimumLongitude && pinPosition.Longitude < 180)
                {
                    visible = true;
                }
            }
            else if (maximumLongitude > 180)
            {
                if (pinPosition.Latitude < maximumLatitude && pinPosition.Latitude > minimumLatitude && pinPosition.Longitude > minimumLongitude && pinPosition.Longitude < 180)
                {
                    visible = true;
                }

                // Wraps an edge above 180 to the west side: 185 becomes 185 - 360 = -175, so the
                // second check covers -180..-175.
                maximumLongitude = maximumLongitude - 180 - 180;
                if (pinPosition.Latitude < maximumLatitude && pinPosition.Latitude > minimumLatitude && pinPosition.Longitude > -180 && pinPosition.Longitude < maximumLongitude)
                {
                    visible = true;
                }
            }
            else if (pinPosition.Latitude < maximumLatitude && pinPosition.Latitude > minimumLatitude && pinPosition.Longitude > minimumLongitude && pinPosition.Longitude < maximumLongitude)
            {
                visible = true;
            }

            return visible;
        }
        /// <summary>
        /// Chooses the marker icon from four drawable families (Journey, Holiday, Resort, or the
        /// other_lightblue set for any other segmentation). IsLarge selects the _72/_24 outline
        /// pair over the _60/_20 pair, and the filter match picks the first of each pair. When no
        /// pin is passed, it is looked up by marker position, and the method silently returns if
        /// none is found.
        /// </summary>
        private void SetMarkerIcon(Marker marker, Pin? pin = null, bool IsLarge = false)
        {
            if (pin == null)
            {
                pin = GetPin(marker);
                if (pin == null)
                    return;
            }
            var campground = pin.Tag as Campground;
            if (campground == null)
                return;
            // The ToString text is compared case-sensitively with the three literals; any other
            // text falls through to the last branch.
            var segmentation = campground.Segmentation.ToString();
            Android.Graphics.Bitmap? resizedImageBitmap = null;


            if (IsLarge)
            {
                if (segmentation == "Journey")
                {
                    // A null IsFilterMatch is treated like a match, so unfiltered campgrounds get
                    // the full-size drawable; only an explicit false picks the smaller one.
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_jcorange_outline_72_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_jcorange_outline_24_2x);
                        resizedImageBitmap = myBitmap;
                    }

                }
                else if (segmentation == "Holiday")
                {
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_hkgreen_outline_72_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_hkgreen_outline_24_2x);
                        resizedImageBitmap = myBitmap;
                    }
                }
                else if (segmentation == "Resort")
                {
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_rvpurple_outline_72_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_rvpurple_outline_24_2x);
                        resizedImageBitmap = myBitmap;
                    }
                }
                else
                {
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.other_lightblue_outline_72_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.other_lightblue_outline_24_2x);
                        resizedImageBitmap = myBitmap;
                    }
                }
            }
            else
            {
                if (segmentation == "Journey")
                {
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_jcorange_60_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_jcorange_20_2x);
                        resizedImageBitmap = myBitmap;
                    }

                }
                else if (segmentation == "Holiday")
                {
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_hkgreen_60_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_hkgreen_20_2x);
                        resizedImageBitmap = myBitmap;
                    }

                }
                else if (segmentation == "Resort")
                {
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_rvpurple_60_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_rvpurple_20_2x);
                        resizedImageBitmap = myBitmap;
                    }

                }
                else
                {
                    if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.other_lightblue_60_2x);
                        resizedImageBitmap = myBitmap;
                    }
                    else if (!campground.IsFilterMatch.Value)
                    {
                        Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.other_lightblue_20_2x);
                        resizedImageBitmap = myBitmap;
                    }

                }
                
            }

           

            // Each call decodes the drawable again from resources and wraps it as a descriptor for
            // the existing marker.
            marker.SetIcon(BitmapDescriptorFactory.FromBitmap(resizedImageBitmap));
        }
        /// <summary>
        /// The MarkerOptions overload runs before the native marker exists, so it cannot look up a
        /// pin by marker position. It returns without setting an icon when no pin is given and
        /// always uses the small set.
        /// </summary>
        private void SetMarkerIcon(MarkerOptions marker, Pin? pin)
        {
            if (pin == null)
            {
                return;
            }
            var campground = pin.Tag as Campground;
            if (campground == null)
                return;
            var segmentation = campground.Segmentation.ToString();
            Android.Graphics.Bitmap? resizedImageBitmap = null;

            if (segmentation == "Journey")
            {
                if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_jcorange_60_2x);
                    resizedImageBitmap = myBitmap;
                }
                else if (!campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_jcorange_20_2x);
                    resizedImageBitmap = myBitmap;
                }

            }
            else if (segmentation == "Holiday")
            {
                if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_hkgreen_60_2x);
                    resizedImageBitmap = myBitmap;
                }
                else if (!campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_hkgreen_20_2x);
                    resizedImageBitmap = myBitmap;
                }
            }
            else if (segmentation == "Resort")
            {
                if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_rvpurple_60_2x);
                    resizedImageBitmap = myBitmap;
                }
                else if (!campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.new_rvpurple_20_2x);
                    resizedImageBitmap = myBitmap;
                }
            }
            else
            {
                if (!campground.IsFilterMatch.HasValue || campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.other_lightblue_60_2x);
                    resizedImageBitmap = myBitmap;
                }
                else if (!campground.IsFilterMatch.Value)
                {
                    Android.Graphics.Bitmap myBitmap = Android.Graphics.BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.other_lightblue_20_2x);
                    resizedImageBitmap = myBitmap;
                }
            }




            // Setting the icon on the options makes the marker appear with it as soon as the base
            // renderer builds it.
            marker.SetIcon(BitmapDescriptorFactory.FromBitmap(resizedImageBitmap));
        }
        #endregion
    }
}
