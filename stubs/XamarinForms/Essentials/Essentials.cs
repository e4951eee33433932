// Stand-in for Xamarin.Essentials: the device's UI thread, opened URIs, permissions, location, preferences and files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
        public static string Version = "3.0", Build = "1";
    }

    public static class MainThread
    {
        public static bool IsMainThread => UiThread.IsMain;
        public static void BeginInvokeOnMainThread(Action action) { if (IsMainThread) action(); else UiThread.Post(action); }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }
    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);
        public static Task OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(new Uri(uri), options);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });
        /// <summary>
        /// Always returns true and ignores the launch mode, unlike Xamarin.Essentials, which
        /// returns whether a browser opened and uses the mode to choose an in-app or external
        /// browser.
        /// </summary>
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { DeviceHost.Open(uri.AbsoluteUri); return Task.FromResult(true); }
    }

    public static class Launcher
    {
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
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var q = new List<string>();
            if (!string.IsNullOrEmpty(message.Subject)) q.Add("subject=" + Uri.EscapeDataString(message.Subject));
            if (!string.IsNullOrEmpty(message.Body)) q.Add("body=" + Uri.EscapeDataString(message.Body));
            DeviceHost.Open("mailto:" + string.Join(",", message.To ?? new List<string>()) + (q.Count > 0 ? "?" + string.Join("&", q) : ""));
            return Task.CompletedTask;
        }
    }

    public enum NavigationMode { None, Driving }
    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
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
        public ShareFile File { get; set; }
    }

    // Sharing opens the system share sheet; the device shows what was shared.
    public static class Share
    {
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

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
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
    }

    public enum NetworkAccess { Unknown, None, Local, Internet }
    public enum ConnectionProfile { Unknown, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles) { NetworkAccess = access; ConnectionProfiles = connectionProfiles; }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    // The device is on Wi-Fi with internet.
    public static class Connectivity
    {
        /// <summary>
        /// Network access and profiles are fixed values here, while Xamarin.Essentials reads the
        /// device's current network state.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
        /// <summary>
        /// Handlers added here are thrown away, so this event never fires in this stub, unlike
        /// Xamarin.Essentials, which raises it when connectivity changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;
        DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform d && Equals(d);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? "";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Platform, manufacturer, model and version are constants in this stub, whereas
        /// Xamarin.Essentials reads them from the device.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string Manufacturer => "Renvedor";
        public static string Model => "Text Device";
        public static string VersionString => "10";
    }

    public enum DisplayOrientation { Unknown, Portrait }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        { Width = width; Height = height; Density = density; Orientation = orientation; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) { DisplayInfo = displayInfo; }
        public DisplayInfo DisplayInfo { get; }
    }

    // A 1080x1920 portrait phone screen at density 3.
    public static class DeviceDisplay
    {
        /// <summary>
        /// The display size, density and orientation are constants here, while Xamarin.Essentials
        /// reports the real screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3, DisplayOrientation.Portrait);
        /// <summary>
        /// Handlers are dropped, so this event never fires here, unlike Xamarin.Essentials, which
        /// raises it on rotation or display changes.
        /// </summary>
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    public static class AppInfo
    {
        /// <summary>
        /// Version and build come from settable DeviceHost fields, not from the installed app
        /// package as in Xamarin.Essentials.
        /// </summary>
        public static string VersionString => DeviceHost.Version;
        public static string BuildString => DeviceHost.Build;
    }

    // Tracking records the versions and builds that ran in the preferences.
    public static class VersionTracking
    {
        /// <summary>
        /// Only appends the current version and build to the stored lists, while Xamarin.Essentials
        /// also tracks first-launch and previous-version state.
        /// </summary>
        public static void Track()
        {
            Record("VersionTracking.Versions", AppInfo.VersionString);
            Record("VersionTracking.Builds", AppInfo.BuildString);
        }

        static void Record(string key, string value)
        {
            var seen = Preferences.Get(key, "", "xamarin.essentials.versiontracking").Split('|').Where(s => s.Length > 0).ToList();
            if (!seen.Contains(value)) seen.Add(value);
            Preferences.Set(key, string.Join("|", seen), "xamarin.essentials.versiontracking");
        }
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

        public static void Set(string key, string value, string sharedName = null)
        {
            lock (typeof(Preferences))
            {
                if (value == null) Values.Remove(Key(key, sharedName)); else Values[Key(key, sharedName)] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            }
        }

        public static void Remove(string key, string sharedName = null) => Set(key, null, sharedName);
        public static string Get(string key, string defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
        public static bool Get(string key, bool defaultValue, string sharedName = null) => GetCore(key, defaultValue, sharedName);
    }

    public static class FileSystem
    {
        // The app's files folder: the home folder the device gives the app.
        public static string AppDataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static Task<Stream> OpenAppPackageFileAsync(string filename)
            => Task.FromResult(DeviceHost.Asset(filename) ?? throw new FileNotFoundException("No asset " + filename, filename));
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }

    // The device's location, as the user set it; reading it needs the location permission.
    public static class Geolocation
    {
        /// <summary>
        /// Takes a fresh reading, the same as GetLocationAsync, instead of returning a cached fix
        /// as Xamarin.Essentials does.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync();
        public static Task<Location> GetLocationAsync()
        {
            if (Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().Result != PermissionStatus.Granted)
                throw new PermissionException("Permission LocationWhenInUse was not granted: Denied");
            return Task.FromResult(DeviceHost.Location());
        }
    }
}
