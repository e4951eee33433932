// Stand-in for Xamarin.Essentials: the device's UI thread, opened URIs, permissions, location, preferences and files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    // What the device offers; the platform part points these at the device when the activity starts.
    static class DeviceHost
    {
        public static Action<string> Open = uri => { };
        public static Func<string, bool> IsGranted = permission => true;
        public static Func<string[], Task<bool>> Request = permissions => Task.FromResult(true);
        public static Func<Location> Location = () => null;
        public static Func<string, Stream> Asset = path => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
            .Select(a => a.GetManifestResourceStream("assets/" + path.Replace('\\', '/'))).FirstOrDefault(s => s != null);
        public static string Version = "3.0", Build = "1", PackageName = "com.renvedor.mobileapplicationv3";
    }

    public static class MainThread
    {
        public static bool IsMainThread => UiThread.IsMain;
        public static void BeginInvokeOnMainThread(Action action) { if (IsMainThread) action(); else UiThread.Post(action); }
        public static Task InvokeOnMainThreadAsync(Action action) => Device.InvokeOnMainThreadAsync(action);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Device.InvokeOnMainThreadAsync(func);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => Device.InvokeOnMainThreadAsync(funcTask).Unwrap();
    }

    public enum BrowserLaunchMode { SystemPreferred, External }
    public enum BrowserTitleMode { Default, Show, Hide }
    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color? PreferredToolbarColor { get; set; }
        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);
        public static Task OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(new Uri(uri), options);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { DeviceHost.Open(uri.AbsoluteUri); return Task.FromResult(true); }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));
        public static Task OpenAsync(Uri uri) { DeviceHost.Open(uri.ToString()); return Task.CompletedTask; }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            DeviceHost.Open("tel:" + number);
        }
    }

    public class EmailMessage
    {
        public EmailMessage() { }
        public EmailMessage(string subject, string body, params string[] to) { Subject = subject; Body = body; To = to?.ToList() ?? new List<string>(); }
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync() => ComposeAsync(new EmailMessage());
        public static Task ComposeAsync(string subject, string body, params string[] to) => ComposeAsync(new EmailMessage(subject, body, to));
        public static Task ComposeAsync(EmailMessage message)
        {
            var q = new List<string>();
            if (!string.IsNullOrEmpty(message.Subject)) q.Add("subject=" + Uri.EscapeDataString(message.Subject));
            if (!string.IsNullOrEmpty(message.Body)) q.Add("body=" + Uri.EscapeDataString(message.Body));
            DeviceHost.Open("mailto:" + string.Join(",", message.To ?? new List<string>()) + (q.Count > 0 ? "?" + string.Join("&", q) : ""));
            return Task.CompletedTask;
        }
    }

    public enum NavigationMode { None, Default, Bicycling, Driving, Transit, Walking }
    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location) => OpenAsync(location, new MapLaunchOptions());
        public static Task OpenAsync(double latitude, double longitude) => OpenAsync(new Location(latitude, longitude));
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) => OpenAsync(new Location(latitude, longitude), options);
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            var ll = location.Latitude.ToString(CultureInfo.InvariantCulture) + "," + location.Longitude.ToString(CultureInfo.InvariantCulture);
            DeviceHost.Open(options?.NavigationMode > NavigationMode.None ? "google.navigation:q=" + ll : "geo:" + ll + "?q=" + ll + (options?.Name != null ? "(" + Uri.EscapeDataString(options.Name) + ")" : ""));
            return Task.CompletedTask;
        }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public ShareTextRequest() { }
        public ShareTextRequest(string text) { Text = text; }
        public ShareTextRequest(string text, string title) { Text = text; Title = title; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFileRequest() { }
        public ShareFileRequest(string title, ShareFile file) { Title = title; File = file; }
        public ShareFile File { get; set; }
    }

    // Sharing opens the system share sheet; the device shows what was shared.
    public static class Share
    {
        public static Task RequestAsync(string text) => RequestAsync(new ShareTextRequest(text));
        public static Task RequestAsync(string text, string title) => RequestAsync(new ShareTextRequest(text, title));
        public static Task RequestAsync(ShareTextRequest request)
        {
            DeviceHost.Open("share:" + string.Join(" ", new[] { request.Text, request.Uri }.Where(s => !string.IsNullOrEmpty(s))));
            return Task.CompletedTask;
        }
        public static Task RequestAsync(ShareFileRequest request)
        {
            DeviceHost.Open("share:file://" + request.File?.FullPath);
            return Task.CompletedTask;
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public class PermissionException : UnauthorizedAccessException { public PermissionException(string message) : base(message) { } }
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }
    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() => new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
            public abstract void EnsureDeclared();
            public abstract bool ShouldShowRationale();
        }

        // Runtime permissions go through the device's permission flow; the others are always granted.
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => new (string, bool)[0];
            string[] Runtime => RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission).ToArray();
            public override Task<PermissionStatus> CheckStatusAsync()
                => Task.FromResult(Runtime.All(DeviceHost.IsGranted) ? PermissionStatus.Granted : PermissionStatus.Denied);
            public override async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync() == PermissionStatus.Granted) return PermissionStatus.Granted;
                return await DeviceHost.Request(Runtime) ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
            public override void EnsureDeclared() { }
            public override bool ShouldShowRationale() => false;
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { ("android.permission.ACCESS_COARSE_LOCATION", true), ("android.permission.ACCESS_FINE_LOCATION", true) };
        }

        public class LocationAlways : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { ("android.permission.ACCESS_COARSE_LOCATION", true), ("android.permission.ACCESS_FINE_LOCATION", true), ("android.permission.ACCESS_BACKGROUND_LOCATION", true) };
        }

        public class Maps : BasePlatformPermission { }
        public class Camera : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.CAMERA", true) };
        }
        public class StorageRead : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.READ_EXTERNAL_STORAGE", true) };
        }
        public class StorageWrite : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.WRITE_EXTERNAL_STORAGE", true) };
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }
    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles) { NetworkAccess = access; ConnectionProfiles = connectionProfiles; }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    // The device is on Wi-Fi with internet.
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;
        DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");
        public static DevicePlatform Create(string devicePlatform) => new DevicePlatform(devicePlatform);
        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform d && Equals(d);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? "";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string Manufacturer => "Renvedor";
        public static string Model => "Text Device";
        public static string Name => "device";
        public static string VersionString => "10";
        public static Version Version => new Version(10, 0);
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }
    public enum DisplayRotation { Unknown, Rotation0, Rotation90, Rotation180, Rotation270 }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        { Width = width; Height = height; Density = density; Orientation = orientation; Rotation = rotation; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
        public DisplayRotation Rotation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) { DisplayInfo = displayInfo; }
        public DisplayInfo DisplayInfo { get; }
    }

    // A 1080x1920 portrait phone screen at density 3.
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    public static class AppInfo
    {
        public static string PackageName => DeviceHost.PackageName;
        public static string Name => "Renvedor";
        public static string VersionString => DeviceHost.Version;
        public static Version Version => Version.TryParse(DeviceHost.Version, out var v) ? v : new Version(3, 0);
        public static string BuildString => DeviceHost.Build;
    }

    public static class VersionTracking
    {
        const string Versions = "VersionTracking.Versions", Builds = "VersionTracking.Builds";
        static List<string> _versions, _builds;
        public static void Track()
        {
            if (_versions != null) return;
            _versions = Preferences.Get(Versions, "", "xamarin.essentials.versiontracking").Split('|').Where(s => s.Length > 0).ToList();
            _builds = Preferences.Get(Builds, "", "xamarin.essentials.versiontracking").Split('|').Where(s => s.Length > 0).ToList();
            IsFirstLaunchEver = _versions.Count == 0;
            IsFirstLaunchForCurrentVersion = !_versions.Contains(CurrentVersion);
            IsFirstLaunchForCurrentBuild = !_builds.Contains(CurrentBuild);
            if (IsFirstLaunchForCurrentVersion) _versions.Add(CurrentVersion);
            if (IsFirstLaunchForCurrentBuild) _builds.Add(CurrentBuild);
            Preferences.Set(Versions, string.Join("|", _versions), "xamarin.essentials.versiontracking");
            Preferences.Set(Builds, string.Join("|", _builds), "xamarin.essentials.versiontracking");
        }
        public static bool IsFirstLaunchEver { get; private set; }
        public static bool IsFirstLaunchForCurrentVersion { get; private set; }
        public static bool IsFirstLaunchForCurrentBuild { get; private set; }
        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;
        public static string PreviousVersion => _versions != null && _versions.Count > 1 ? _versions[_versions.Count - 2] : null;
        public static string FirstInstalledVersion => _versions?.FirstOrDefault();
        public static IEnumerable<string> VersionHistory => _versions ?? new List<string>();
    }

    // Kept in a file in the app's data folder, as Android keeps shared preferences.
    public static class Preferences
    {
        static Dictionary<string, string> _values;
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "xamarin.essentials.preferences.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return _values;
            }
        }

        static string Key(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

        static T GetCore<T>(string key, T defaultValue, string sharedName)
        {
            lock (typeof(Preferences))
                return Values.TryGetValue(Key(key, sharedName), out var s) && s != null ? (T)System.Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
        }

        static void SetCore(string key, object value, string sharedName)
        {
            lock (typeof(Preferences))
            {
                if (value == null) Values.Remove(Key(key, sharedName));
                else Values[Key(key, sharedName)] = System.Convert.ToString(value is DateTime d ? (object)d.ToBinary() : value, CultureInfo.InvariantCulture);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            }
        }

        public static bool ContainsKey(string key, string sharedName = null) { lock (typeof(Preferences)) return Values.ContainsKey(Key(key, sharedName)); }
        public static void Remove(string key, string sharedName = null) => SetCore(key, null, sharedName);
        public static void Clear(string sharedName = null)
        {
            lock (typeof(Preferences))
                foreach (var k in Values.Keys.Where(k => string.IsNullOrEmpty(sharedName) ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList()) SetCore(k, null, null);
        }

        public static string Get(string key, string defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
        public static bool Get(string key, bool defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
        public static int Get(string key, int defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
        public static long Get(string key, long defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
        public static double Get(string key, double defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
        public static float Get(string key, float defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
        public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => DateTime.FromBinary(GetCore(key, defaultValue.ToBinary(), sharedName));
        public static void Set(string key, string value, string sharedName = null) => SetCore(key, value, sharedName);
        public static void Set(string key, bool value, string sharedName = null) => SetCore(key, value, sharedName);
        public static void Set(string key, int value, string sharedName = null) => SetCore(key, value, sharedName);
        public static void Set(string key, long value, string sharedName = null) => SetCore(key, value, sharedName);
        public static void Set(string key, double value, string sharedName = null) => SetCore(key, value, sharedName);
        public static void Set(string key, float value, string sharedName = null) => SetCore(key, value, sharedName);
        public static void Set(string key, DateTime value, string sharedName = null) => SetCore(key, value, sharedName);
    }

    public static class FileSystem
    {
        // The app's files folder: the home folder the device gives the app.
        public static string AppDataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static string CacheDirectory => Path.Combine(AppDataDirectory, ".cache");
        public static Task<Stream> OpenAppPackageFileAsync(string filename)
            => Task.FromResult(DeviceHost.Asset(filename) ?? throw new FileNotFoundException("No asset " + filename, filename));
    }

    public enum DistanceUnits { Kilometers, Miles }
    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.UtcNow; }
        public Location(double latitude, double longitude, double altitude) : this(latitude, longitude) { Altitude = altitude; }
        public Location(Location point) : this(point.Latitude, point.Longitude) { }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
        public double? Speed { get; set; }
        public double? Course { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public bool IsFromMockProvider { get; set; }

        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double R(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(R(latitudeEnd - latitudeStart) / 2), 2) + Math.Cos(R(latitudeStart)) * Math.Cos(R(latitudeEnd)) * Math.Pow(Math.Sin(R(longitudeEnd - longitudeStart) / 2), 2);
            var km = 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km * 0.621371 : km;
        }
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
            => CalculateDistance(locationStart.Latitude, locationStart.Longitude, locationEnd.Latitude, locationEnd.Longitude, units);
        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }

    public static class LocationExtensions
    {
        public static double CalculateDistance(this Location locationStart, Location locationEnd, DistanceUnits units) => Location.CalculateDistance(locationStart, locationEnd, units);
    }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }
        public GeolocationRequest(GeolocationAccuracy accuracy) { DesiredAccuracy = accuracy; }
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    // The device's location, as the user set it; reading it needs the location permission.
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync();
        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest());
        public static Task<Location> GetLocationAsync(GeolocationRequest request, System.Threading.CancellationToken cancelToken = default)
        {
            if (!new Permissions.LocationWhenInUse().RequiredPermissions.All(p => DeviceHost.IsGranted(p.androidPermission)))
                throw new PermissionException("Permission LocationWhenInUse was not granted: Denied");
            return Task.FromResult(DeviceHost.Location());
        }
    }
}
