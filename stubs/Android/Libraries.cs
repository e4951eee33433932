// Stand-in for Google Play Services (Maps, Analytics, Common), Firebase (Iid, Messaging), UrlImageViewHelper, ModernHttpClient and the AuditApp review-prompt library.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.Gms.Common
{
	public static class ConnectionResult { public const int Success = 0; }

	// Play Services are always there, so there is no error to show or resolve.
	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
		public Dialog GetErrorDialog(Android.App.Activity activity, int errorCode, int requestCode) => null;
		public PendingIntent GetErrorResolutionPendingIntent(Context context, int errorCode, int requestCode) => null;
	}
}

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics : Java.Lang.Object
	{
		static readonly GoogleAnalytics _gaInstance = new GoogleAnalytics();
		public static GoogleAnalytics GetInstance(Context context) => _gaInstance;
		public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
	}

	// Hits go to the device, which stores them as a phone's hit store does (Device.AnalyticsHits, .device/analytics in its data folder).
	public class Tracker : Java.Lang.Object
	{
		readonly Dictionary<string, string> _dFields = new Dictionary<string, string>();
		internal Tracker(string trackingId) { _dFields["&tid"] = trackingId; }
		public void SetScreenName(string screenName) => _dFields["&cd"] = screenName;
		public void Send(IDictionary<string, string> parameters)
		{
			var hit = new Dictionary<string, string>(_dFields);
			foreach (var kv in parameters) hit[kv.Key] = kv.Value;
			Device.Current?.RecordHit(hit);
		}
	}

	public class HitBuilders : Java.Lang.Object
	{
		public class HitBuilder : Java.Lang.Object
		{
			protected readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
			public IDictionary<string, string> Build() => new Dictionary<string, string>(Fields);
		}
		public class EventBuilder : HitBuilder
		{
			public EventBuilder() { Fields["&t"] = "event"; }
			public EventBuilder SetCategory(string category) { Fields["&ec"] = category; return this; }
			public EventBuilder SetAction(string action) { Fields["&ea"] = action; return this; }
			public EventBuilder SetLabel(string label) { Fields["&el"] = label; return this; }
		}
		public class ScreenViewBuilder : HitBuilder { public ScreenViewBuilder() { Fields["&t"] = "screenview"; } }
	}
}

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback { void OnMapReady(GoogleMap googleMap); }
	public static class MapsInitializer { public static int Initialize(Context context) => 0; }

	public class CameraUpdate : Java.Lang.Object
	{
		internal LatLng Target; internal float Zoom;
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };
	}

	public class Projection : Java.Lang.Object
	{
		readonly GoogleMap _gmMap; internal Projection(GoogleMap map) { _gmMap = map; }
		// The area a 411x731 dp portrait map shows at the camera's zoom.
		public VisibleRegion VisibleRegion
		{
			get
			{
				var c = _gmMap.CameraPosition; double lon = 360 / Math.Pow(2, c.Zoom) * 411 / 256, lat = lon * 731 / 411 * Math.Cos(c.Target.Latitude * Math.PI / 180);
				var sw = new LatLng(Math.Max(-85, c.Target.Latitude - lat / 2), c.Target.Longitude - lon / 2); var ne = new LatLng(Math.Min(85, c.Target.Latitude + lat / 2), c.Target.Longitude + lon / 2);
				return new VisibleRegion(new LatLngBounds(sw, ne));
			}
		}
	}

	// The map keeps camera, markers and the info window shown; the device shows its markers and taps them.
	public class GoogleMap : Java.Lang.Object
	{
		internal readonly List<Marker> Markers = new List<Marker>(); internal Marker InfoMarker; IInfoWindowAdapter _iwaAdapter; bool _bMyLocation;
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
		public Projection Projection => new Projection(this);
		public bool MyLocationEnabled
		{
			get => _bMyLocation;
			set
			{
				if (_bMyLocation == value) return;
				_bMyLocation = value;
				if (value) { Device.Current.LocationChanged += OnDeviceLocation; if (Device.Current.Location != null) Device.Current.Post(() => OnDeviceLocation(Device.Current.Location)); }
				else Device.Current.LocationChanged -= OnDeviceLocation;
			}
		}
		void OnDeviceLocation(Location l) { if (_bMyLocation) MyLocationChange?.Invoke(this, new MyLocationChangeEventArgs(new Location(l))); }
		public Marker AddMarker(MarkerOptions options) { var m = new Marker(this, options); Markers.Add(m); return m; }
		public void Clear() { Markers.Clear(); InfoMarker = null; }
		public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => _iwaAdapter = adapter;
		public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback) { if (callback != null) Device.Current.Post(callback.OnMapLoaded); }
		public void MoveCamera(CameraUpdate update)
		{
			CameraPosition = new CameraPosition(update.Target, update.Zoom, 0, 0);
			Device.Current.Post(() => { CameraChange?.Invoke(this, new CameraChangeEventArgs()); CameraIdle?.Invoke(this, EventArgs.Empty); });
		}

		/// <summary>
		/// A tap never moves the camera; by default the Maps library also centers the map on a
		/// tapped marker.
		/// </summary>
		internal bool TapMarker(Marker m)
		{
			if (InfoMarker == m) { InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(m)); return true; }
			m.ShowInfoWindow();
			return true;
		}
		internal void CloseInfo(Marker m) { if (InfoMarker != m) return; InfoMarker = null; InfoWindowClose?.Invoke(this, new InfoWindowCloseEventArgs(m)); }
		internal View InfoView(Marker m) => _iwaAdapter == null ? null : _iwaAdapter.GetInfoWindow(m) ?? _iwaAdapter.GetInfoContents(m);

		public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
		public event EventHandler<InfoWindowCloseEventArgs> InfoWindowClose;
		public event EventHandler<CameraChangeEventArgs> CameraChange;
		public event EventHandler CameraIdle;
		public event EventHandler<MarkerDragStartEventArgs> MarkerDragStart;
		public event EventHandler<MarkerDragEndEventArgs> MarkerDragEnd;
		public event EventHandler<MyLocationChangeEventArgs> MyLocationChange;

		public interface IInfoWindowAdapter { View GetInfoContents(Marker marker); View GetInfoWindow(Marker marker); }
		public interface IOnMapLoadedCallback { void OnMapLoaded(); }
		public class InfoWindowClickEventArgs : EventArgs { public InfoWindowClickEventArgs(Marker marker) { Marker = marker; } public Marker Marker { get; } }
		public class InfoWindowCloseEventArgs : EventArgs { public InfoWindowCloseEventArgs(Marker marker) { Marker = marker; } public Marker Marker { get; } }
		public class CameraChangeEventArgs : EventArgs { }
		// Markers are not dragged on the text screen: the drag events are never raised.
		public class MarkerDragStartEventArgs : EventArgs { }
		public class MarkerDragEndEventArgs : EventArgs { }
		public class MyLocationChangeEventArgs : EventArgs { public MyLocationChangeEventArgs(Location location) { Location = location; } public Location Location { get; } }
	}

	public class MapView : FrameLayout
	{
		GoogleMap _gmMap;
		public MapView(Context context) : base(context) { }
		internal GoogleMap Map => _gmMap ??= new GoogleMap();
		public void GetMapAsync(IOnMapReadyCallback callback) => Device.Current.Post(() => callback.OnMapReady(Map));
		public void OnCreate(Bundle savedInstanceState) { }
		public void OnResume() { }
		public void OnPause() { }
		public void OnDestroy() { }
		public void OnLowMemory() { }
		internal override bool ShowsLine => true;
		internal override string ScreenText => _gmMap == null ? null : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.####},{1:0.####} zoom {2:0.#}", _gmMap.CameraPosition.Target.Latitude, _gmMap.CameraPosition.Target.Longitude, _gmMap.CameraPosition.Zoom);
		internal override IEnumerable<View> VisibleChildren => base.VisibleChildren.Concat(_gmMap == null ? Enumerable.Empty<View>() : _gmMap.Markers.Where(m => m.Visible).Select(m => m.View));
	}

}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		/// <summary>
		/// Latitude and longitude are stored as given; the Maps library's LatLng clamps latitude to
		/// -90..90 and wraps longitude into -180..180, so out-of-range values survive here.
		/// </summary>
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
		public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "lat/lng: ({0},{1})", Latitude, Longitude);
	}

	public class LatLngBounds : Java.Lang.Object
	{
		/// <summary>
		/// The corners are not checked here; the Maps library throws when the northeast latitude is
		/// below the southwest one, while this stub keeps such bounds.
		/// </summary>
		public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
		public LatLng Southwest { get; } public LatLng Northeast { get; }
		/// <summary>
		/// This is only a plain box test. Bounds whose southwest longitude lies east of the
		/// northeast one contain no point here, while the Maps library reads them as crossing the
		/// 180th meridian.
		/// </summary>
		public bool Contains(LatLng point) => point.Latitude >= Southwest.Latitude && point.Latitude <= Northeast.Latitude && point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude;
	}

	public class VisibleRegion : Java.Lang.Object
	{
		public VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }
		public LatLngBounds LatLngBounds { get; }
		public LatLng NearLeft => LatLngBounds.Southwest; public LatLng FarRight => LatLngBounds.Northeast;
	}

	public class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; Tilt = tilt; Bearing = bearing; }
		public LatLng Target { get; } public float Zoom { get; } public float Tilt { get; } public float Bearing { get; }
	}

	public class BitmapDescriptor : Java.Lang.Object { internal string Name; public override string ToString() => Name; }

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { Name = "@drawable/" + Device.Current.Table.NameOf(resourceId) };
		public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor { Name = image?.ToString() };
	}

	public class MarkerOptions : Java.Lang.Object
	{
		public LatLng Position { get; private set; }
		public string Title { get; private set; }
		public string Snippet { get; private set; }
		public BitmapDescriptor Icon { get; private set; }
		public bool IsVisible { get; private set; } = true;
		public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
		public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
		public MarkerOptions InvokeIcon(BitmapDescriptor icon) => SetIcon(icon);
		/// <summary>
		/// The anchor is dropped: the marker keeps no u, v pair, while the Maps library moves the
		/// icon's anchor point.
		/// </summary>
		public MarkerOptions Anchor(float u, float v) => this;
	}

	public class Marker : Java.Lang.Object
	{
		readonly GoogleMap _gmMap;
		internal Marker(GoogleMap map, MarkerOptions o) { _gmMap = map; Position = o.Position; Title = o.Title; Snippet = o.Snippet; Icon = o.Icon; Visible = o.IsVisible; View = new MarkerView(this); }
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool Visible { get; set; }
		internal BitmapDescriptor Icon;
		internal readonly View View;
		internal bool IsInfoWindowShown => _gmMap.InfoMarker == this;
		public void SetIcon(BitmapDescriptor icon) => Icon = icon;
		public void ShowInfoWindow() { if (_gmMap.InfoMarker != null && _gmMap.InfoMarker != this) _gmMap.CloseInfo(_gmMap.InfoMarker); _gmMap.InfoMarker = this; }
		public void HideInfoWindow() => _gmMap.CloseInfo(this);
		public void Remove() { _gmMap.CloseInfo(this); _gmMap.Markers.Remove(this); }

		// A marker as the device shows and taps it: a tap shows its info window, a tap on the shown info window clicks it.
		class MarkerView : View, ITappable
		{
			readonly Marker _mMarker;
			public MarkerView(Marker m) : base(Android.App.Application.Context) { _mMarker = m; }
			public bool Tap() => _mMarker._gmMap.TapMarker(_mMarker);
			internal override string ScreenType => "Marker";
			internal override string ScreenText => _mMarker.Title;
			internal override IEnumerable<string> ScreenFlags()
			{
				if (!string.IsNullOrEmpty(_mMarker.Snippet)) yield return "snippet: " + _mMarker.Snippet;
				if (_mMarker.IsInfoWindowShown) yield return "info";
			}
			internal override IEnumerable<View> VisibleChildren
			{
				get { if (!_mMarker.IsInfoWindowShown) yield break; var v = _mMarker._gmMap.InfoView(_mMarker); if (v != null && v.Visibility == ViewStates.Visible) yield return v; }
			}
		}
	}
}

namespace Firebase.Iid
{
	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
		public string Token => Device.FirebaseToken;
	}

	public class FirebaseInstanceIdService : Android.App.Service
	{
		public virtual void OnTokenRefresh() { }
	}
}

namespace Firebase.Messaging
{
	// Topic subscriptions are recorded on the device (Device.Topics).
	public class FirebaseMessaging : Java.Lang.Object
	{
		public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
		public void SubscribeToTopic(string topic) => Device.Current?.Topic(topic, true);
		public void UnsubscribeFromTopic(string topic) => Device.Current?.Topic(topic, false);
	}

	public class FirebaseMessagingService : Android.App.Service
	{
		public virtual void OnMessageReceived(RemoteMessage message) { }
		public virtual void OnDeletedMessages() { }
		public virtual void OnNewToken(string token) { }
	}

	// The device sends data messages only: they carry no notification part.
	public class RemoteMessage : Java.Lang.Object
	{
		public RemoteMessage(IDictionary<string, string> data) { Data = data; }
		public IDictionary<string, string> Data { get; }
		public Notification GetNotification() => null;
		public class Notification : Java.Lang.Object { public string Title { get; } public string Body { get; } }
	}
}

namespace UrlImageViewHelper
{
	public interface IUrlImageViewCallback { void OnLoaded(ImageView imageView, Bitmap loadedBitmap, string url, bool loadedFromCache); }

	// Images are not fetched: the view remembers the URL, and a callback gets a blank bitmap standing for it.
	public static class UrlImageViewHelper
	{
		public const long CACHE_DURATION_TWO_DAYS = 2 * 86400000L;
		public static Bitmap SetUrlDrawable(this ImageView imageView, string url) => SetUrlDrawable(imageView, url, 0, 0, null);
		public static Bitmap SetUrlDrawable(this ImageView imageView, string url, int defaultResource, long cacheDurationMs) => SetUrlDrawable(imageView, url, defaultResource, cacheDurationMs, null);
		/// <summary>
		/// The default resource and cache duration are ignored, so no placeholder is set while the
		/// image is pending, whereas the library shows the default resource until the image loads.
		/// </summary>
		public static Bitmap SetUrlDrawable(this ImageView imageView, string url, int defaultResource, long cacheDurationMs, IUrlImageViewCallback callback)
		{
			imageView.ImageUrl = url;
			if (callback != null && !string.IsNullOrEmpty(url))
				Device.Current.Post(() => { if (imageView.ImageUrl == url) callback.OnLoaded(imageView, new Bitmap(100, 100, url), url, false); });
			return null;
		}
		public static void LoadUrlDrawable(Context context, string url, long cacheDurationMs) { }
	}
}

namespace ModernHttpClient
{
	/// <summary>
	/// This adds nothing to HttpClientHandler, so requests go through the managed handler rather
	/// than the native network stack the library's handler uses.
	/// </summary>
	public class NativeMessageHandler : System.Net.Http.HttpClientHandler
	{
	}
}

namespace AuditApp.Common
{
	public interface IPositiveResponseInterceptCallback { bool OnPositiveUserResponse(); }
	public class UserRespondedEventArgs : EventArgs
	{
		public UserRespondedEventArgs(string userId, string userResponse) { UserId = userId; UserResponse = userResponse; }
		public string UserId { get; } public string UserResponse { get; }
	}
}

namespace AuditApp.Android
{
	using AuditApp.Common;

	// Counts the uses of the app (kept in the app's storage); once both the uses and the time since the first use are reached it asks for a review once.
	public class AndroidPlaystoreAudit
	{
		public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();
		public int UsesUntilPrompt { get; set; } = 5;
		public TimeSpan TimeUntilPrompt { get; set; } = TimeSpan.FromDays(3);
		public void Run(global::Android.App.Activity activity)
		{
			var d = Device.Current;
			if (d.GetPreference("audit.done") == "1") return;
			int uses = int.TryParse(d.GetPreference("audit.uses"), out var u) ? u + 1 : 1;
			d.SetPreference("audit.uses", uses.ToString());
			if (!long.TryParse(d.GetPreference("audit.first"), out var first)) d.SetPreference("audit.first", (first = DateTime.UtcNow.Ticks).ToString());
			if (uses < UsesUntilPrompt || DateTime.UtcNow - new DateTime(first, DateTimeKind.Utc) < TimeUntilPrompt) return;
			d.SetPreference("audit.done", "1");
			((AndroidInterceptAudit)AndroidInterceptAudit.Instance).Prompt(activity);
		}
	}

	// The prompt: a positive answer goes to the callback (or the store), a negative one asks what to improve and reports it.
	public class AndroidInterceptAudit
	{
		static AndroidInterceptAudit _iaInstance; static Device _dOwner;
		public static object Instance { get { if (_dOwner != Device.Current) { _dOwner = Device.Current; _iaInstance = new AndroidInterceptAudit(); } return _iaInstance; } }
		public string PromptTitle { get; set; } = "Enjoying the app?";
		public string PositiveButtonText { get; set; } = "Yes";
		public string NegativeButtonText { get; set; } = "No";
		// Shown unless the app turns it off: the app sends what a guest types there as name and e-mail.
		public bool ShowUserIdentifierTextfield { get; set; } = true;
		public IPositiveResponseInterceptCallback OnPositiveResponseCallback { get; set; }
		public event EventHandler<UserRespondedEventArgs> UserResponded;
		internal void Prompt(global::Android.App.Activity activity) => activity.RunOnUiThread(() =>
			new global::Android.App.AlertDialog.Builder(activity).SetTitle(PromptTitle).SetCancelable(false)
				.SetPositiveButton(PositiveButtonText, (s, e) => { if (OnPositiveResponseCallback == null || OnPositiveResponseCallback.OnPositiveUserResponse()) AndroidAuditUtils.OpenAppStore(activity); })
				.SetNegativeButton(NegativeButtonText, (s, e) => AskFeedback(activity)).Show());
		void AskFeedback(global::Android.App.Activity activity)
		{
			var layout = new LinearLayout(activity);
			var etUser = new EditText(activity) { Hint = "E-mail" };
			var etResponse = new EditText(activity) { Hint = "How can we improve?" };
			if (ShowUserIdentifierTextfield) layout.AddView(etUser);
			layout.AddView(etResponse);
			new global::Android.App.AlertDialog.Builder(activity).SetTitle(PromptTitle).SetView(layout)
				.SetPositiveButton("Send", (s, e) => UserResponded?.Invoke(this, new UserRespondedEventArgs(etUser.Text, etResponse.Text)))
				.SetNegativeButton("Cancel", (s, e) => { }).Show();
		}
	}

	public static class AndroidAuditUtils
	{
		public static void OpenAppStore(Context context) => context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + context.PackageName)));
	}
}
