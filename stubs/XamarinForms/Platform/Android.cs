// Stand-in for Xamarin.Forms.Platform.Android (activity, renderers), Xamarin.Essentials' and the plug-ins' Android parts: all point at the text device.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using FormsApp = Xamarin.Forms.Application;
using Location = Xamarin.Essentials.Location;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Forms.Init does nothing in this stub, whereas the Xamarin.Forms method sets up the
        /// platform services for the activity before an application is loaded.
        /// </summary>
        public static void Init(Context activity, Bundle bundle) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }

    // Points Forms, Essentials and the plug-ins at the device: its UI thread, URIs, permissions, location, assets and push messages.
    static class DeviceHooks
    {
        static bool _done;
        public static void Attach()
        {
            var d = AndroidHost.Device.Current;
            if (d == null) return;
            if (d.OnUiThread) UiThread.Attach(SynchronizationContext.Current, Thread.CurrentThread.ManagedThreadId);
            if (_done) return;
            _done = true;
            UiThread.Delayed = (a, ms) => new Handler().PostDelayed(a, ms);
            DeviceHost.Open = uri => d.OpenUri(uri);
            DeviceHost.IsGranted = d.IsGranted;
            DeviceHost.Request = permissions =>
            {
                var tcs = new TaskCompletionSource<bool>();
                d.RequestPermissions(permissions, (p, granted) => tcs.TrySetResult(granted.All(g => g)));
                return tcs.Task;
            };
            DeviceHost.Location = () => d.Location == null ? null : new Location(d.Location.Latitude, d.Location.Longitude);
            var embedded = DeviceHost.Asset;
            DeviceHost.Asset = path => { try { return global::Android.App.Application.Context.Assets.Open(path); } catch (Exception) { return embedded(path); } };
            var ctx = global::Android.App.Application.Context;
            if (ctx != null)
            {
                var info = ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0);
                DeviceHost.Version = info.VersionName;
                DeviceHost.Build = info.VersionCode.ToString();
            }
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.NewToken = () => AndroidHost.Device.FirebaseToken;
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.TopicChanged = (topic, on) => { lock (d.Topics) { if (on) d.Topics.Add(topic); else d.Topics.Remove(topic); } };
            AndroidHost.Device.DataMessage += data => Plugin.FirebasePushNotification.CrossFirebasePushNotification.Manager.Receive(data.ToDictionary(kv => kv.Key, kv => (object)kv.Value));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        FormsApp _app;
        bool _started, _stopped;
        protected FormsAppCompatActivity() { }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            DeviceHooks.Attach();
        }

        protected void LoadApplication(FormsApp application)
        {
            _app = application ?? throw new ArgumentNullException(nameof(application));
            FormsApp.Current = application;
            ScreenContent = new FormsScreen(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_app != null && !_started) { _started = true; _app.SendStart(); }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_app != null && _stopped) { _stopped = false; _app.SendResume(); }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (_app != null) { _stopped = true; _app.SendSleep(); }
        }

        // Back: the top modal page, else the main page (flyout, navigation stack); when nothing is left the activity ends.
        public override void OnBackPressed()
        {
            if (Rg.Plugins.Popup.Popup.SendBackPressed()) return;
            var modal = _app?._modals.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) _app.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (_app?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
        AView View { get; }
    }

    // The renderer through which a native view shows a page (the pages the apps hand over here).
    public static class Platform
    {
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            // Every element gets a PageRenderer here, whatever its type, whereas Xamarin.Forms
            // looks up the renderer registered for the element's type.
            var renderer = new PageRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }
    }

    // A page shown in a native view (a dialog's content) draws there as the screen draws pages.
    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }
        internal override void Render(AndroidHost.ScreenWriter w, int depth) => new FormsScreen(FormsApp.Current).Draw(w, Element, depth);
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }
        public TElement Element { get; private set; }
        public AView View => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            var e = new ElementChangedEventArgs<TElement>(old, Element);
            OnElementChanged(e);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        public TNativeView Control { get; private set; }
        protected virtual TNativeView CreateNativeControl() => default;
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null) Control = CreateNativeControl();
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : AView
    {
        protected EntryRendererBase(Context context) : base(context) { }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    // A web view's source loads once the view shows (and again when the source changes): the client hears the page start,
    // the page is fetched, and the client hears it finish (also when it could not be had, as Android does).
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();
        FormsWebViewClient _client;
        public WebViewRenderer(Context context) : base(context) { }
        protected override global::Android.Webkit.WebView CreateNativeControl() => new global::Android.Webkit.WebView(Context);
        protected virtual FormsWebViewClient GetWebViewClient() => new FormsWebViewClient(this);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            Control.SetWebViewClient(_client = GetWebViewClient());
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
        }

        void Load()
        {
            if (!(Element.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url)) return;
            string url = source.Url;
            // This renderer calls the client's OnPageStarted and OnPageFinished itself, around a
            // separate HTTP request made with the shared HttpClient. On Android the WebView raises
            // these callbacks from its own loading.
            Control.Post(async () =>
            {
                Control.LoadUrl(url);
                _client.OnPageStarted(Control, url, null);
                try { (await Http.GetAsync(url)).Dispose(); }
                catch (Exception) { }
                _client.OnPageFinished(Control, url);
            });
        }
    }

    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        /// <summary>
        /// The renderer argument is ignored in this stub, whereas the Xamarin.Forms client keeps it
        /// so that it can raise the WebView's navigation events.
        /// </summary>
        public FormsWebViewClient(WebViewRenderer renderer) { }
    }

    // Renderers the app exports ([assembly: ExportRenderer]) are made for their elements when these first show on the screen.
    static class Renderers
    {
        static Dictionary<Type, Type> _map;
        static readonly ConditionalWeakTable<Element, object> _made = new ConditionalWeakTable<Element, object>();

        public static void Attach(Element e)
        {
            if (!(e is VisualElement ve) || _made.TryGetValue(e, out _)) return;
            if (_map == null)
            {
                _map = new Dictionary<Type, Type>();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic))
                    foreach (var r in a.GetCustomAttributes<ExportRendererAttribute>()) _map[r.Handler] = r.Target;
            }
            Type renderer = null;
            for (var t = e.GetType(); t != null && renderer == null; t = t.BaseType) _map.TryGetValue(t, out renderer);
            if (renderer == null) { _made.Add(e, null); return; }
            var r2 = (IVisualElementRenderer)Activator.CreateInstance(renderer, (Context)global::Android.App.Application.Context);
            _made.Add(e, r2);
            r2.SetElement(ve);
        }
    }
}

namespace Xamarin.Forms.Material.Android
{
    public class MaterialFormsTextInputLayout : global::Android.Widget.LinearLayout
    {
        public MaterialFormsTextInputLayout(Context context) : base(context) { }
        public int BoxStrokeWidth { get; set; } = 1;
        public int BoxStrokeWidthFocused { get; set; } = 2;
    }

    public class MaterialEntryRenderer : EntryRendererBase<MaterialFormsTextInputLayout>
    {
        public MaterialEntryRenderer(Context context) : base(context) { }
        protected override MaterialFormsTextInputLayout CreateNativeControl() => new MaterialFormsTextInputLayout(Context);
    }
}

namespace Xamarin.Forms.GoogleMaps.Android
{
    // Keeps a native map in step with the Forms map: pins become markers, camera moves go to the native map and come back as it moves
    // (the visible region follows every camera change, as the library's renderer does).
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        readonly Dictionary<Pin, Marker> _markers = new Dictionary<Pin, Marker>();
        Marker _shown;
        public MapRenderer(Context context) : base(context) { }
        protected GoogleMap NativeMap { get; private set; }
        protected Map Map => Element;
        protected override MapView CreateNativeControl() => new MapView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.Pins.CollectionChanged -= OnPins;
                e.OldElement.MoveRequested -= OnMove;
                e.OldElement.SelectedPinChanged -= OnSelected;
            }
            if (e.NewElement != null) Control.GetMapAsync(this);
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap) => OnMapReady(googleMap, Element);

        protected virtual void OnMapReady(GoogleMap nativeMap, Map map)
        {
            NativeMap = nativeMap;
            nativeMap.CameraChange += (s, e) =>
            {
                var c = nativeMap.CameraPosition;
                map.SetCamera(new GoogleMaps.CameraPosition(new Position(c.Target.Latitude, c.Target.Longitude), c.Zoom));
            };
            nativeMap.MyLocationEnabled = map.MyLocationEnabled;
            map.Pins.CollectionChanged += OnPins;
            map.MoveRequested += OnMove;
            map.SelectedPinChanged += OnSelected;
            foreach (var p in map.Pins.ToList()) AddMarker(p);
            OnMove(map.InitialCameraUpdate ?? GoogleMaps.CameraUpdateFactory.NewCameraPosition(map.CameraPosition));
        }

        void OnMove(GoogleMaps.CameraUpdate u)
            => NativeMap?.MoveCamera(global::Android.Gms.Maps.CameraUpdateFactory.NewLatLngZoom(new LatLng(u.Target.Latitude, u.Target.Longitude), (float)(u.Zoom ?? NativeMap.CameraPosition.Zoom)));

        void OnPins(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (var p in _markers.Keys.Except(Map.Pins).ToList()) RemoveMarker(p);
            foreach (Pin p in e.OldItems ?? new Pin[0]) RemoveMarker(p);
            foreach (Pin p in e.NewItems ?? new Pin[0]) AddMarker(p);
        }

        void AddMarker(Pin pin)
        {
            if (NativeMap == null || _markers.ContainsKey(pin)) return;
            var options = new MarkerOptions().SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label).SetSnippet(pin.Address);
            OnMarkerCreating(pin, options);
            var marker = NativeMap.AddMarker(options);
            _markers[pin] = marker;
            OnMarkerCreated(pin, marker);
        }

        void RemoveMarker(Pin pin)
        {
            if (!_markers.TryGetValue(pin, out var marker)) return;
            _markers.Remove(pin);
            if (_shown == marker) _shown = null;
            marker.Remove();
            OnMarkerDeleted(pin, marker);
        }

        // A selected pin shows its marker's info window (through the map's info window adapter, as Android does).
        void OnSelected(object sender, SelectedPinChangedEventArgs e)
        {
            var m = e.SelectedPin != null && _markers.TryGetValue(e.SelectedPin, out var x) ? x : null;
            if (_shown != null && _shown != m) _shown.HideInfoWindow();
            _shown = m;
            if (m == null) return;
            m.ShowInfoWindow();
            if (this is GoogleMap.IInfoWindowAdapter adapter) { var v = adapter.GetInfoWindow(m) ?? adapter.GetInfoContents(m); }
        }

        protected virtual void OnMarkerCreating(Pin outerItem, MarkerOptions innerItem) { }
        protected virtual void OnMarkerCreated(Pin outerItem, Marker innerItem) { }
        protected virtual void OnMarkerDeleted(Pin outerItem, Marker innerItem) { }
    }
}

namespace Xamarin
{
    public static class FormsGoogleMaps
    {
        /// <summary>
        /// FormsGoogleMaps.Init does nothing in this stub, whereas Xamarin.Forms.GoogleMaps
        /// initializes the Google Maps services for the activity here.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }
    }
}

namespace Xamarin.Essentials
{
    // The renderer through which a native view shows a page (the pages the apps hand over here).
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }
        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;
        // Permission answers come straight from the device's permission flow (DeviceHost.Request).
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context) { }
        // Back closes the top popup unless the popup handles it itself.
        public static bool SendBackPressed()
        {
            var top = global::Xamarin.Forms.Application.Current?._popups.LastOrDefault() as Pages.PopupPage;
            if (top == null) return false;
            if (!top.SendBackButtonPressed()) Services.PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}
