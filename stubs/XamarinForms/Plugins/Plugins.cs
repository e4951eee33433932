// Stand-in for the Forms plug-ins: FFImageLoading, SkiaSharp views, Sharpnado.Tabs, Stormlion.PhotoBrowser, HtmlLabel, Firebase push and Crashlytics, StoreReview, Geofence, Matcha.BackgroundService.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : Work.ITransformation
    {
        public double Radius { get; set; }
    }

    public class TintTransformation : Work.ITransformation
    {
        public string HexColor { get; set; }
        public bool EnableSolidColor { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    // An image that remembers its source and placeholders.
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public static readonly BindableProperty DownsampleHeightProperty = BindableProperty.Create(nameof(DownsampleHeight), typeof(double), typeof(CachedImage), 0d);
        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<Work.ITransformation>), typeof(CachedImage), null,
            defaultValueCreator: b => new List<Work.ITransformation>());
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
        public double DownsampleHeight { get => (double)GetValue(DownsampleHeightProperty); set => SetValue(DownsampleHeightProperty, value); }
        /// <summary>
        /// Transformations are only stored in this stub and never applied, unlike FFImageLoading,
        /// which applies them to each image it loads.
        /// </summary>
        public List<Work.ITransformation> Transformations { get => (List<Work.ITransformation>)GetValue(TransformationsProperty); set => SetValue(TransformationsProperty, value); }
        [TypeConverter(typeof(DaysConverter))]
        public TimeSpan? CacheDuration { get; set; }
        public int? LoadingDelay { get; set; }
        /// <summary>
        /// No image is downloaded in this stub, so RetryCount, RetryDelay, LoadingDelay and
        /// CacheDuration have no effect, unlike FFImageLoading, which uses them when it loads and
        /// caches images.
        /// </summary>
        public int RetryCount { get; set; } = 3;
        public int RetryDelay { get; set; } = 250;
    }

    public class DaysConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => TimeSpan.FromDays(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>
        /// Does nothing in this stub and ignores its argument, unlike FFImageLoading, which
        /// prepares its image renderer here.
        /// </summary>
        public static void Init(bool? enableFastRenderer) { }
    }
}

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs { }

    // Nothing is drawn on the text screen; the view is kept as a plain view.
    public class SKCanvasView : View
    {
        /// <summary>
        /// This event is never raised in this stub, unlike SkiaSharp, where it fires each time the
        /// canvas has to be painted.
        /// </summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
    }
}

namespace SkiaSharp.Extended.UI.Controls
{
    public enum SKLottieRepeatMode { Restart }

    [TypeConverter(typeof(Converters.SKLottieImageSourceConverter))]
    public abstract class SKLottieImageSource : Element { }

    public class SKFileLottieImageSource : SKLottieImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    // A Lottie animation view that remembers its animation file; it does not animate.
    public class SKLottieView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(SKLottieImageSource), typeof(SKLottieView));
        public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(SKLottieRepeatMode), typeof(SKLottieView), SKLottieRepeatMode.Restart);
        public SKLottieImageSource Source { get => (SKLottieImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }
        public SKLottieRepeatMode RepeatMode { get => (SKLottieRepeatMode)GetValue(RepeatModeProperty); set => SetValue(RepeatModeProperty, value); }
    }
}

namespace SkiaSharp.Extended.UI.Controls.Converters
{
    public class SKLottieImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => new SKFileLottieImageSource { File = value };
    }
}

namespace Sharpnado.Tabs
{
    public static class Initializer
    {
        /// <summary>
        /// Both flags are ignored and nothing happens in this stub, unlike Sharpnado.Tabs, which
        /// uses them to turn its logging on.
        /// </summary>
        public static void Initialize(bool loggerEnable, bool debugLogEnable) { }
    }

    public enum TabType { Fixed }
    public enum IconOptions { TopIcon, LeadingIcon }

    public class TabSelectionChangedEventArgs : EventArgs
    {
        public TabSelectionChangedEventArgs(int newPosition) { NewPosition = newPosition; }
        public int NewPosition { get; }
    }

    public abstract class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem), false);
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        internal abstract string Caption { get; }
    }

    public class MaterialUnderlinedTabItem : TabItem
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(MaterialUnderlinedTabItem));
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public ImageSource IconImageSource { get; set; }
        public IconOptions IconOptions { get; set; }
        public double IconSize { get; set; }
        public double LabelSize { get; set; }
        public Color SelectedTabColor { get; set; }
        public Color UnselectedLabelColor { get; set; }
        public bool UnderlineAllTab { get; set; }
        public double UnderlineHeight { get; set; }
        internal override string Caption => Label;
    }

    // A row of tabs; picking one sets SelectedIndex and raises SelectedTabIndexChanged.
    [ContentProperty(nameof(Tabs))]
    public class TabHostView : View
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabHostView)b).Selected((int)n));
        public TabHostView() { Tabs = new ElementList<TabItem>(t => { AddKid(t); if (SelectedIndex < 0) SelectedIndex = 0; else Selected(SelectedIndex); }, RemoveKid); }
        public ObservableCollection<TabItem> Tabs { get; }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public TabType TabType { get; set; }
        public event EventHandler<SelectedPositionChangedEventArgs> SelectedTabIndexChanged;
        void Selected(int index)
        {
            for (int i = 0; i < Tabs.Count; i++) Tabs[i].IsSelected = i == index;
            SelectedTabIndexChanged?.Invoke(this, new SelectedPositionChangedEventArgs(index));
        }
    }
}

namespace Xamarin.Forms
{
    public class SelectedPositionChangedEventArgs : EventArgs
    {
        public SelectedPositionChangedEventArgs(int selectedPosition) { SelectedPosition = selectedPosition; }
        public object SelectedPosition { get; }
    }
}

namespace Stormlion.PhotoBrowser
{
    public class Photo
    {
        public string URL { get; set; }
        public string Title { get; set; }
    }

    // The full-screen photo viewer: a popup over the pages; pick a photo, tap Share for the action button, back to close.
    public class PhotoBrowser
    {
        public List<Photo> Photos { get; set; } = new List<Photo>();
        public Action<int> ActionButtonPressed { get; set; }
        public int StartIndex { get; set; }

        public void Show()
        {
            var carousel = new CarouselView { StyleId = "photos", ItemsSource = Photos, ItemTemplate = new DataTemplate(() =>
            {
                var box = new StackLayout();
                var title = new Label();
                title.SetBinding(Label.TextProperty, nameof(Photo.Title));
                var image = new Image();
                image.SetBinding(Image.SourceProperty, nameof(Photo.URL));
                box.Children.Add(title);
                box.Children.Add(image);
                return box;
            }) };
            carousel.Position = StartIndex;
            var share = new Button { Text = "Share", StyleId = "share" };
            share.Clicked += (s, e) => ActionButtonPressed?.Invoke(carousel.Position);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Rg.Plugins.Popup.Pages.PopupPage { Title = "Photos", Content = new StackLayout { Children = { carousel, share } } });
        }
    }
}

namespace LabelHtml.Forms.Plugin.Abstractions
{
    // A label whose text is HTML; the screen shows it without tags.
    public class HtmlLabel : Label
    {
        public static readonly BindableProperty LinkColorProperty = BindableProperty.Create(nameof(LinkColor), typeof(Color), typeof(HtmlLabel), default(Color));
        public static readonly BindableProperty BrowserLaunchOptionsProperty = BindableProperty.Create(nameof(BrowserLaunchOptions), typeof(BrowserLaunchOptions), typeof(HtmlLabel));
        public HtmlLabel() { TextType = TextType.Html; }
        public Color LinkColor { get => (Color)GetValue(LinkColorProperty); set => SetValue(LinkColorProperty, value); }
        public BrowserLaunchOptions BrowserLaunchOptions { get => (BrowserLaunchOptions)GetValue(BrowserLaunchOptionsProperty); set => SetValue(BrowserLaunchOptionsProperty, value); }
    }
}

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs { }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string Token { get; }
        string[] SubscribedTopics { get; }
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        event FirebasePushNotificationResponseEventHandler OnNotificationAction;
        event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
        void RegisterForPushNotifications();
        void UnregisterForPushNotifications();
        void Subscribe(string topic);
        void Unsubscribe(string topic);
        void UnsubscribeAll();
    }

    // Registration makes a device token (kept in the preferences); the device's push command delivers data messages.
    public sealed class FirebasePushNotificationManager : IFirebasePushNotification
    {
        const string Shared = "Plugin.FirebasePushNotification";
        /// <summary>
        /// The token is a random GUID string in this stub, unlike the plugin, whose token is issued
        /// by Firebase Cloud Messaging on registration.
        /// </summary>
        internal static Func<string> NewToken = () => Guid.NewGuid().ToString("N");
        internal static Action<string, bool> TopicChanged = (topic, subscribed) => { };
        public string Token => Preferences.Get("Token", null, Shared);
        public string[] SubscribedTopics => Preferences.Get("Topics", "", Shared).Split('|').Where(t => t.Length > 0).ToArray();
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        /// <summary>
        /// OnNotificationOpened, OnNotificationAction and OnNotificationDeleted are never raised in
        /// this stub, unlike the plugin, which raises them when the user taps, acts on or dismisses
        /// a notification.
        /// </summary>
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened, OnNotificationAction;
        public event FirebasePushNotificationDataEventHandler OnNotificationDeleted;

        public void RegisterForPushNotifications()
        {
            if (Token != null) return;
            var token = NewToken();
            Preferences.Set("Token", token, Shared);
            UiThread.Post(() => OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token)));
        }

        public void UnregisterForPushNotifications() { UnsubscribeAll(); Preferences.Remove("Token", Shared); }
        public void Subscribe(string topic) => SetTopics(SubscribedTopics.Union(new[] { topic }).ToList());
        public void Unsubscribe(string topic) => SetTopics(SubscribedTopics.Except(new[] { topic }).ToList());
        public void UnsubscribeAll() => SetTopics(new List<string>());
        void SetTopics(List<string> topics)
        {
            foreach (var t in SubscribedTopics.Except(topics)) TopicChanged(t, false);
            foreach (var t in topics.Except(SubscribedTopics)) TopicChanged(t, true);
            Preferences.Set("Topics", string.Join("|", topics), Shared);
        }

        public void Receive(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }

    public static class CrossFirebasePushNotification
    {
        static readonly FirebasePushNotificationManager _current = new FirebasePushNotificationManager();
        public static IFirebasePushNotification Current => _current;
        internal static FirebasePushNotificationManager Manager => _current;
    }
}

namespace Plugin.FirebaseCrashlytics
{
    public interface IFirebaseCrashlytics
    {
        void RecordException(Exception exception);
        void Log(string message);
    }

    // Reports go to the standard error stream of the device.
    public static class CrossFirebaseCrashlytics
    {
        sealed class Reporter : IFirebaseCrashlytics
        {
            public void RecordException(Exception exception) => Console.Error.WriteLine("crashlytics: " + exception);
            public void Log(string message) => Console.Error.WriteLine("crashlytics log: " + message);
        }
        public static IFirebaseCrashlytics Current { get; } = new Reporter();
    }
}

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);
    }

    // Opens the store's page for the app on the device.
    public static class CrossStoreReview
    {
        sealed class Store : IStoreReview
        {
            public void OpenStoreReviewPage(string appId) => DeviceHost.Open("market://details?id=" + appId);
        }
        public static IStoreReview Current { get; } = new Store();
    }
}

namespace Plugin.Geofence
{
    public enum GeofenceTransition { Entered, Exited, Stayed, Unknown }

    public class GeofenceCircularRegion
    {
        /// <summary>
        /// Every argument is dropped in this stub and the region keeps nothing, unlike
        /// Plugin.Geofence, whose region holds its id, center, radius and notification settings as
        /// properties.
        /// </summary>
        public GeofenceCircularRegion(string id, double centerLatitude, double centerLongitude, double radius, bool notifyOnEntry = true, bool notifyOnExit = true,
            bool notifyOnStay = false, bool showNotification = true, bool persistent = true, bool showEntryNotification = true, bool showExitNotification = false, bool showStayNotification = true) { }
    }

    public class GeofenceResult
    {
        public string RegionId { get; set; }
        public GeofenceTransition Transition { get; set; }
    }

    public class GeofenceLocation { }

    public interface IGeofenceListener
    {
        void OnMonitoringStarted(string identifier);
        void OnMonitoringStopped();
        void OnMonitoringStopped(string identifier);
        void OnError(string error);
        void OnAppStarted();
        void OnRegionStateChanged(GeofenceResult result);
        void OnLocationChanged(GeofenceLocation location);
    }

    public interface IGeofence
    {
        void StartMonitoring(IList<GeofenceCircularRegion> regions);
    }

    // The head registers its listener (Initialize), which hears that the app started. Nothing starts monitoring in the apps
    // (GeoFenceUpdateService is never scheduled), so no transition is ever reported: regions are taken and kept by no one.
    public static class CrossGeofence
    {
        public static IGeofence Current { get; } = new Monitor();
        static IGeofenceListener _listener;

        public static void Initialize<T>() where T : IGeofenceListener, new()
        {
            _listener = new T();
            _listener.OnAppStarted();
        }

        sealed class Monitor : IGeofence
        {
            public void StartMonitoring(IList<GeofenceCircularRegion> regions) { }
        }
    }
}

namespace Matcha.BackgroundService
{
    public interface IPeriodicTask
    {
        TimeSpan Interval { get; set; }
        Task<bool> StartJob();
    }

    // Runs each task every Interval while the app runs, until its job returns false.
    public static class BackgroundAggregatorService
    {
        static readonly List<Func<IPeriodicTask>> _tasks = new List<Func<IPeriodicTask>>();
        static readonly List<Timer> _timers = new List<Timer>();
        public static void Add<T>(Func<T> schedule) where T : IPeriodicTask => _tasks.Add(() => schedule());

        public static void StartBackgroundService()
        {
            foreach (var t in _timers) t.Dispose();
            _timers.Clear();
            foreach (var make in _tasks)
            {
                var task = make();
                Timer t = null;
                t = new Timer(async _ =>
                {
                    bool again;
                    try { again = await task.StartJob(); } catch (Exception) { again = true; }
                    if (again) t.Change(task.Interval, Timeout.InfiniteTimeSpan); else t.Dispose();
                }, null, task.Interval, Timeout.InfiniteTimeSpan);
                _timers.Add(t);
            }
        }
    }
}
