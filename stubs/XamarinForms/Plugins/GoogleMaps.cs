// Stand-in for Xamarin.Forms.GoogleMaps: a map that keeps its camera, visible region and pins.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude) { Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0); Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position p && Equals(p);
        public override int GetHashCode() => (Latitude, Longitude).GetHashCode();
        public static bool operator ==(Position left, Position right) => left.Equals(right);
        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance
    {
        public Distance(double meters) { Meters = meters; }
        public double Meters { get; }
    }

    public sealed class MapSpan
    {
        const double MetersPerDegree = 111319.9;
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        { Center = center; LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.993216059187306E-06), 90.0); LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.993216059187306E-06), 180.0); }
        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => new Distance(Math.Min(LatitudeDegrees, LongitudeDegrees * Math.Cos(Center.Latitude * Math.PI / 180)) / 2 * MetersPerDegree);
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
            => new MapSpan(center, 2 * radius.Meters / MetersPerDegree, 2 * radius.Meters / (MetersPerDegree * Math.Max(0.01, Math.Cos(center.Latitude * Math.PI / 180))));
        internal MapRegion Region => new MapRegion(new Position(Center.Latitude - LatitudeDegrees / 2, Center.Longitude - LongitudeDegrees / 2), new Position(Center.Latitude + LatitudeDegrees / 2, Center.Longitude + LongitudeDegrees / 2));

        // The span a 411x731 dp portrait map shows at a Google zoom level, and back.
        internal static MapSpan FromZoom(Position center, double zoom)
        {
            double lon = 360 / Math.Pow(2, zoom) * 411 / 256;
            return new MapSpan(center, lon * 731 / 411 * Math.Cos(center.Latitude * Math.PI / 180), lon);
        }
        internal double Zoom => Math.Max(2, Math.Min(21, Math.Log(360 * 411 / 256.0 / LongitudeDegrees, 2)));
    }

    public sealed class MapRegion
    {
        public MapRegion(Position nearLeft, Position farRight) { NearLeft = nearLeft; FarRight = farRight; }
        public Position NearLeft { get; }
        public Position FarRight { get; }
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom) { Target = target; Zoom = zoom; }
        public Position Target { get; }
        public double Zoom { get; }
    }

    public sealed class CameraUpdate
    {
        internal CameraUpdate(Position target, double? zoom, MapSpan span = null) { Target = target; Zoom = zoom; Span = span; }
        internal Position Target { get; }
        internal double? Zoom { get; }
        internal MapSpan Span { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewPositionZoom(Position position, double zoomLv) => new CameraUpdate(position, zoomLv);
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(cameraPosition.Target, cameraPosition.Zoom);
        public static CameraUpdate NewMapSpan(MapSpan mapSpan) => new CameraUpdate(mapSpan.Center, mapSpan.Zoom, mapSpan);
    }

    public enum MapType { Street, Satellite, Hybrid, Terrain }

    public class Pin : BindableObject
    {
        public static readonly BindableProperty LabelProperty = BP<string>(nameof(Label));
        public static readonly BindableProperty AddressProperty = BP<string>(nameof(Address));
        public static readonly BindableProperty PositionProperty = BP<Position>(nameof(Position));
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object Tag { get; set; }
    }

    public sealed class SelectedPinChangedEventArgs : EventArgs
    {
        internal SelectedPinChangedEventArgs(Pin selectedPin) { SelectedPin = selectedPin; }
        public Pin SelectedPin { get; }
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
        internal CameraIdledEventArgs(CameraPosition position) { Position = position; }
        public CameraPosition Position { get; }
    }

    // The camera is kept here; a renderer, when there is one, moves its native map and reports where it came to rest.
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BP<MapType>(nameof(MapType));
        public static readonly BindableProperty MyLocationEnabledProperty = BP<bool>(nameof(MyLocationEnabled));
        public static readonly BindableProperty SelectedPinProperty = BP<Pin>(nameof(SelectedPin), null, BindingMode.TwoWay,
            (b, o, n) => ((Map)b).SelectedPinChanged?.Invoke(b, new SelectedPinChangedEventArgs((Pin)n)));
        public static readonly BindableProperty VisibleRegionProperty = BP<MapSpan>(nameof(VisibleRegion));
        public static readonly BindableProperty RegionProperty = BP<MapRegion>(nameof(Region));
        public static readonly BindableProperty CameraPositionProperty = BP<CameraPosition>(nameof(CameraPosition), new CameraPosition(new Position(0, 0), 2));
        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool MyLocationEnabled { get => (bool)GetValue(MyLocationEnabledProperty); set => SetValue(MyLocationEnabledProperty, value); }
        public Pin SelectedPin { get => (Pin)GetValue(SelectedPinProperty); set => SetValue(SelectedPinProperty, value); }
        public MapSpan VisibleRegion => (MapSpan)GetValue(VisibleRegionProperty);
        public MapRegion Region => (MapRegion)GetValue(RegionProperty);
        public CameraPosition CameraPosition => (CameraPosition)GetValue(CameraPositionProperty);
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public bool IsShowingUser { get => MyLocationEnabled; set => MyLocationEnabled = value; }
        CameraUpdate _initial;
        public CameraUpdate InitialCameraUpdate { get => _initial; set { _initial = value; if (MoveRequested == null && value != null) Moved(value); } }

        public event EventHandler<SelectedPinChangedEventArgs> SelectedPinChanged;
        public event EventHandler<CameraIdledEventArgs> CameraIdled;
        internal event Action<CameraUpdate> MoveRequested;

        /// <summary>
        /// The animate argument is ignored in this stub, so every move lands at once, unlike
        /// Xamarin.Forms.GoogleMaps, where it chooses between an animated and an instant camera
        /// move.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true) => MoveCamera(CameraUpdateFactory.NewMapSpan(mapSpan));
        public void MoveCamera(CameraUpdate cameraUpdate)
        {
            if (MoveRequested != null) MoveRequested(cameraUpdate); else Moved(cameraUpdate);
        }

        void Moved(CameraUpdate u) => SetCamera(new CameraPosition(u.Target, u.Zoom ?? CameraPosition.Zoom), u.Span);

        // Where the camera came to rest: visible region, region and the CameraIdled event.
        internal void SetCamera(CameraPosition camera, MapSpan span = null)
        {
            span = span ?? MapSpan.FromZoom(camera.Target, camera.Zoom);
            SetCore(CameraPositionProperty, camera, false);
            SetCore(VisibleRegionProperty, span, false);
            SetCore(RegionProperty, span.Region, false);
            UiThread.Post(() => CameraIdled?.Invoke(this, new CameraIdledEventArgs(camera)));
        }
    }
}
