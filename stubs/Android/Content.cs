// Stand-in for Mono.Android's Android, Android.Content(.PM/.Res), Android.OS, Android.Net, Android.Locations, Android.Telephony, Android.Provider and Android.Util.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidHost;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}

	// Framework resources (android.R); the device builds their views itself.
	public partial class Resource
	{
		public static class Layout
		{
			public const int SimpleListItem1 = 0x01090003, SimpleSpinnerItem = 0x01090008, SimpleDropDownItem1Line = 0x0109000a, SimpleSpinnerDropDownItem = 0x01090009;
		}
		public static class Id
		{
			public const int Home = 0x0102002c, List = 0x0102000a, Empty = 0x01020004, Text1 = 0x01020014;
		}
		public static class Drawable
		{
			public const int IcDialogAlert = 0x01080027;
		}
		public static class Style { public const int Theme = 0x01030005; }
	}
}

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		NoHistory = 0x40000000, NewTask = 0x10000000, NoAnimation = 0x00010000, ClearTask = 0x00008000
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater", NotificationService = "notification", ConnectivityService = "connectivity",
			LocationService = "location", TelephonyService = "phone", InputMethodService = "input_method";

		public virtual Resources Resources => Device.Current.Resources;
		public virtual AssetManager Assets => Device.Current.Assets;
		public virtual Context ApplicationContext => Android.App.Application.Context;
		public virtual string PackageName => Device.Current.PackageName;
		public virtual PackageManager PackageManager => Device.Current.PackageManager;
		public virtual ContentResolver ContentResolver => ContentResolver.Instance;
		public virtual Java.Lang.Object GetSystemService(string name) => Device.Current.GetSystemService(name, this);
		public string GetString(int resId) => Resources.GetString(resId);
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
		public virtual void SetTheme(int resid) { }
		public virtual void StartActivity(Intent intent) => Device.Current.StartActivity(intent);
		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }
		/// <summary>
		/// Drops the base context in this stub, so a wrapper reads resources, services and the
		/// package name from Device.Current; Android's wrapper delegates each call to its base
		/// context.
		/// </summary>
		public ContextWrapper(Context baseContext) { }
	}

	public interface IServiceConnection
	{
		void OnServiceConnected(ComponentName name, IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public string PackageName { get; } public string ClassName { get; }
	}

	public class ContentResolver : Java.Lang.Object { internal static readonly ContentResolver Instance = new ContentResolver(); }

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND", ActionMain = "android.intent.action.MAIN",
			ActionChooser = "android.intent.action.CHOOSER", ExtraText = "android.intent.extra.TEXT", ExtraIntent = "android.intent.extra.INTENT";

		Bundle _bExtras;
		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(Intent o) { Action = o.Action; Data = o.Data; Component = o.Component; ClassName = o.ClassName; Flags = o.Flags; Type = o.Type; if (o._bExtras != null) _bExtras = new Bundle(o._bExtras); }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public System.Type Component { get; set; }
		public string ClassName { get; private set; }
		public ActivityFlags Flags { get; set; }
		public string Type { get; private set; }
		public Bundle Extras => _bExtras == null ? null : new Bundle(_bExtras);
		internal IDictionary<string, object> ExtraMap => (_bExtras ??= new Bundle()).Map;

		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		/// <summary>
		/// Ignores packageName in this stub and keeps only the class name; Android stores both as
		/// the intent's component.
		/// </summary>
		public Intent SetClassName(string packageName, string className) { ClassName = className; return this; }
		Intent Put(string name, object value) { ExtraMap[name] = value; return this; }
		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtras(Bundle extras) { foreach (var kv in extras.Map) ExtraMap[kv.Key] = kv.Value; return this; }
		public string GetStringExtra(string name) => _bExtras?.GetString(name);
		public static Intent CreateChooser(Intent target, string title) { var i = new Intent(ActionChooser); i.ExtraMap[ExtraIntent] = target; return i; }
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }
	[Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
	public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		internal string VersionName = "1.0"; internal int VersionCode = 1;
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			// Any name but the device's own package throws here, even one Android would find
			// installed; flags are ignored.
			if (packageName != Device.Current.PackageName) throw new NameNotFoundException(packageName);
			return new PackageInfo { VersionName = VersionName, VersionCode = VersionCode };
		}
		public class NameNotFoundException : Java.Lang.Exception { public NameNotFoundException(string name) : base(name) { } }
	}
}

namespace Android.Content.Res
{
	public enum Access { Streaming = 2 }
	public enum Orientation { Portrait = 1, Landscape = 2 }

	public class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; } = Orientation.Portrait;
	}

	// Reads res/values and res/drawable of the app through the device's resource table.
	public class Resources : Java.Lang.Object
	{
		public class NotFoundException : Java.Lang.Exception { public NotFoundException(string message) : base(message) { } }

		public virtual Configuration Configuration { get; } = new Configuration();
		public virtual Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
		static ResourceTable T => Device.Current.Table;

		public string GetString(int id) => T.GetString(id) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
		public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormat(GetString(id), formatArgs.Select(Java.Lang.Object.Unwrap).ToArray());
		public string[] GetStringArray(int id) => T.GetArray(id) ?? throw new NotFoundException("Array resource ID #0x" + id.ToString("x"));
		public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Android.Graphics.Drawables.Drawable.FromResource(id);

		// Java's String.format for the %s/%d/%1$s forms used in string resources.
		internal static string JavaFormat(string format, object[] args)
		{
			int next = 0;
			// Width, flags and precision are matched but ignored, so "%.2f" of 3.14159 gives
			// "3.14159". An index past the arguments leaves the specifier as written, whereas
			// Java's String.format throws.
			return System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfxXcb%n])", m =>
			{
				var c = m.Groups[2].Value;
				if (c == "%") return "%"; if (c == "n") return "\n";
				int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				return i < args.Length ? Convert.ToString(args[i], System.Globalization.CultureInfo.InvariantCulture) : m.Value;
			});
		}
	}

	public class AssetManager : Java.Lang.Object
	{
		public Stream Open(string fileName) => Open(fileName, Access.Streaming);
		public Stream Open(string fileName, Access accessMode) => Device.Current.Table.OpenAsset(fileName) ?? throw new Java.IO.FileNotFoundException(fileName);
		public string[] List(string path) => Device.Current.Table.ListAssets(path);
	}
}

namespace Java.IO
{
	public class FileNotFoundException : Java.Lang.Exception { public FileNotFoundException(string message) : base(message) { } }
}

namespace Android.OS
{
	public enum BuildVersionCodes { Honeycomb = 11, O = 26, Tiramisu = 33 }

	public static class Build
	{
		/// <summary>
		/// Fixed values in this stub; on a device Build reports the real manufacturer, model and
		/// SDK level.
		/// </summary>
		public static string Manufacturer => "Google";
		public static string Model => "Pixel 4";
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
			public static string Sdk => ((int)SdkInt).ToString();
		}
	}

	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Map;
		public Bundle() { Map = new Dictionary<string, object>(); }
		public Bundle(Bundle b) { Map = new Dictionary<string, object>(b.Map); }
		T Get<T>(string key, T def) => Map.TryGetValue(key, out var v) && v is T t ? t : def;
		public ICollection<string> KeySet() => Map.Keys.ToList();
		public bool IsEmpty => Map.Count == 0;
		public void PutString(string key, string value) => Map[key] = value;
		public void PutInt(string key, int value) => Map[key] = value;
		public void PutBoolean(string key, bool value) => Map[key] = value;
		public void PutDouble(string key, double value) => Map[key] = value;
		public void PutFloat(string key, float value) => Map[key] = value;
		/// <summary>
		/// Returns ToString of whatever is stored, so a value put with PutInt(5) reads as "5";
		/// Android's getString returns null for a value that is not a string.
		/// </summary>
		public string GetString(string key) => Map.TryGetValue(key, out var v) ? v?.ToString() : null;
		public int GetInt(string key) => Get(key, 0);
		public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public bool GetBoolean(string key) => Get(key, false);
		public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
		public double GetDouble(string key) => Get(key, 0d);
		public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
		public float GetFloat(string key) => Get(key, 0f);
		public float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
	}

	public interface IBinder { }
	public class Binder : Java.Lang.Object, IBinder { }

	public class Message : Java.Lang.Object
	{
	}

	public class Looper : Java.Lang.Object
	{
		public static void Prepare() { }
	}

	// Posts to the device's UI thread (the only looper that runs).
	public class Handler : Java.Lang.Object
	{
		/// <summary>
		/// Every handler posts to the device's UI thread, whatever thread created it, and always
		/// reports success; an Android handler posts to its own looper.
		/// </summary>
		public bool PostDelayed(Action action, long delayMillis) { Device.Current.PostDelayed(action, delayMillis); return true; }
		public void RemoveCallbacks(Action action) => Device.Current.RemoveDelayed(action);
	}

	public static class Process
	{
		public static int MyPid() => System.Environment.ProcessId;
		public static void KillProcess(int pid) { if (pid == MyPid()) Device.Current?.Exit(); }
	}
}

namespace Android.Net
{
	public enum ConnectivityType { Mobile = 0, Wifi = 1 }

	public class Uri : Java.Lang.Object
	{
		readonly string _sUri;
		Uri(string s) { _sUri = s; }
		public static Uri Parse(string uriString) => new Uri(uriString);
		public override string ToString() => _sUri;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(ConnectivityType type, bool connected) { Type = type; IsConnected = connected; }
		public ConnectivityType Type { get; }
		public bool IsConnected { get; }
		public bool IsRoaming => false;
	}

	// Connected through Wi-Fi.
	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo => new NetworkInfo(ConnectivityType.Wifi, true);
		public NetworkInfo GetNetworkInfo(ConnectivityType type) => new NetworkInfo(type, type == ConnectivityType.Wifi);
	}
}

namespace Android.Locations
{
	public enum Availability { }

	public class Location : Java.Lang.Object
	{
		public Location(string provider) { Provider = provider; }
		public Location(Location l) { Provider = l.Provider; Latitude = l.Latitude; Longitude = l.Longitude; }
		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	// Gives the device's location, set with the `gps` command (none until set); `gps off` turns the providers off.
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps", NetworkProvider = "network", PassiveProvider = "passive";
		public IList<string> AllProviders => new List<string> { GpsProvider, NetworkProvider, PassiveProvider };
		/// <summary>
		/// Answers for every provider from one device flag, ignoring the name; Android reports each
		/// provider separately.
		/// </summary>
		public bool IsProviderEnabled(string provider) => Device.Current.LocationEnabled;
		public Location GetLastKnownLocation(string provider) { var l = Device.Current.Location; return l == null ? null : new Location(l) { Provider = provider }; }
		/// <summary>
		/// Passes the listener to the device whatever the provider, time and distance limits;
		/// Android applies them per provider.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) => Device.Current.AddLocationListener(listener);
	}
}

namespace Android.Telephony
{
	// A phone with a line of its own.
	public class TelephonyManager : Java.Lang.Object
	{
		public string DeviceId => "358240051111110";
		public string Line1Number => "+15555550100";
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
		public static class Secure
		{
			public const string LocationProvidersAllowed = "location_providers_allowed";
			public static string GetString(Android.Content.ContentResolver resolver, string name) => name == LocationProvidersAllowed ? (Device.Current.LocationEnabled ? "gps,network" : "") : null;
		}
	}
}

namespace Android.Util
{
	public enum DisplayMetricsDensity { Default = 160 }

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
		public float Density { get; set; } = 2.625f;
		public float Xdpi { get; set; } = 420;
	}


	public static class Log
	{
		/// <summary>
		/// Writes "D/tag: message" to System.Diagnostics.Trace and returns 0; Android's Log writes
		/// to logcat and returns the number of bytes written.
		/// </summary>
		static int Write(string level, string tag, string msg) { System.Diagnostics.Trace.WriteLine(level + "/" + tag + ": " + msg); return 0; }
		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
	}

	public static class Patterns
	{
		public static readonly Java.Util.Regex.Pattern EmailAddress = Java.Util.Regex.Pattern.Compile(@"[a-zA-Z0-9\+\._\%\-\+]{1,256}\@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
	}
}
