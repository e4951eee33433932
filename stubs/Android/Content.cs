// Stand-in for Mono.Android's Android, Android.Content(.PM/.Res), Android.OS, Android.Net, Android.Locations, Android.Telephony, Android.Provider and Android.Util.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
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
		NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000, MultipleTask = 0x08000000, ClearTop = 0x04000000,
		ForwardResult = 0x02000000, PreviousIsTop = 0x01000000, ExcludeFromRecents = 0x00800000, BroughtToFront = 0x00400000,
		ResetTaskIfNeeded = 0x00200000, NoAnimation = 0x00010000, ClearTask = 0x00008000, TaskOnHome = 0x00004000, ReorderToFront = 0x00020000,
		GrantReadUriPermission = 0x00000001
	}


	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater", NotificationService = "notification", ConnectivityService = "connectivity",
			LocationService = "location", TelephonyService = "phone", InputMethodService = "input_method";

		protected Context() { }
		protected Context(IntPtr handle, JniHandleOwnership transfer) { }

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
		public virtual void StartActivity(Intent intent) => Device.Current.StartActivity(this, intent);
		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }
		public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
		public ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
		public Context BaseContext { get; protected set; }
	}

	public interface IServiceConnection
	{
		void OnServiceConnected(ComponentName name, IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}

	public interface IDialogInterface { void Dismiss(); void Cancel(); }

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public string PackageName { get; } public string ClassName { get; }
		public override string ToString() => PackageName + "/" + ClassName;
	}

	public class ContentResolver : Java.Lang.Object { internal static readonly ContentResolver Instance = new ContentResolver(); }

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND", ActionCall = "android.intent.action.CALL",
			ActionDial = "android.intent.action.DIAL", ActionMain = "android.intent.action.MAIN", ActionChooser = "android.intent.action.CHOOSER",
			ExtraText = "android.intent.extra.TEXT", ExtraSubject = "android.intent.extra.SUBJECT", ExtraIntent = "android.intent.extra.INTENT";

		Bundle _bExtras;
		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(Context packageContext, Java.Lang.Class cls) { Component = cls.Type; }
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
		public Intent SetClassName(string packageName, string className) { ClassName = className; return this; }
		Intent Put(string name, object value) { ExtraMap[name] = value; return this; }
		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, int value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtras(Bundle extras) { foreach (var kv in extras.Map) ExtraMap[kv.Key] = kv.Value; return this; }
		public string GetStringExtra(string name) => _bExtras?.GetString(name);
		public static Intent CreateChooser(Intent target, string title) { var i = new Intent(ActionChooser); i.ExtraMap[ExtraIntent] = target; return i; }
		public override string ToString() => "Intent { " + (Action ?? Component?.Name) + (Data != null ? " " + Data : "") + " }";
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }
	[Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400, KeyboardHidden = 0x20, Keyboard = 0x10, Locale = 4, UiMode = 0x200, ScreenLayout = 0x100, SmallestScreenSize = 0x800, Density = 0x1000 }
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, FullSensor = 10, Locked = 14 }
	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		internal string VersionName = "1.0"; internal int VersionCode = 1;
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			if (packageName != Device.Current.PackageName) throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = packageName, VersionName = VersionName, VersionCode = VersionCode };
		}
		public class NameNotFoundException : Java.Lang.Exception { public NameNotFoundException(string name) : base(name) { } }
	}
}

namespace Android.Content.Res
{
	public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }
	public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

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
		public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(T.GetValue("color", id) ?? "#000000");

		// Java's String.format for the %s/%d/%1$s forms used in string resources.
		internal static string JavaFormat(string format, object[] args)
		{
			int next = 0;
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
	public enum BuildVersionCodes { Base = 1, Donut = 4, Eclair = 5, Froyo = 8, Gingerbread = 9, Honeycomb = 11, HoneycombMr2 = 13, IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33 }

	public static class Build
	{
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
		public static readonly Looper MainLooper = new Looper();
		[ThreadStatic] static Looper _lMine;
		public static void Prepare() => _lMine ??= new Looper();
	}

	// Posts to the device's UI thread (the only looper that runs).
	public class Handler : Java.Lang.Object
	{
		public Handler() { }
		public Handler(Looper looper) { }
		public bool Post(Action action) { Device.Current.Post(action); return true; }
		public bool Post(Java.Lang.IRunnable r) => Post(r.Run);
		public bool PostDelayed(Action action, long delayMillis) { Device.Current.PostDelayed(action, delayMillis); return true; }
		public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);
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
	public enum ConnectivityType { Mobile = 0, Wifi = 1, Wimax = 6, Ethernet = 9, Bluetooth = 7 }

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
		public string TypeName => Type == ConnectivityType.Wifi ? "WIFI" : "MOBILE";
		public bool IsConnected { get; }
		public bool IsRoaming => false;
	}

	// Connected through Wi-Fi while Device.Online (the default).
	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo => Device.Current.Online ? new NetworkInfo(ConnectivityType.Wifi, true) : null;
		public NetworkInfo GetNetworkInfo(ConnectivityType type) => new NetworkInfo(type, type == ConnectivityType.Wifi && Device.Current.Online);
	}
}

namespace Android.Locations
{
	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public class Location : Java.Lang.Object
	{
		public Location(string provider) { Provider = provider; }
		public Location(Location l) { Provider = l.Provider; Latitude = l.Latitude; Longitude = l.Longitude; Accuracy = l.Accuracy; Time = l.Time; }
		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public float Accuracy { get; set; } = 5;
		public long Time { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}


	// Gives the device's location, set with the `gps` command (none until set).
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps", NetworkProvider = "network", PassiveProvider = "passive";
		public IList<string> AllProviders => new List<string> { GpsProvider, NetworkProvider, PassiveProvider };
		public bool IsProviderEnabled(string provider) => true;
		public Location GetLastKnownLocation(string provider) { var l = Device.Current.Location; return l == null ? null : new Location(l) { Provider = provider }; }
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) => Device.Current.AddLocationListener(listener);
		public void RemoveUpdates(ILocationListener listener) => Device.Current.RemoveLocationListener(listener);
	}
}

namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		public string DeviceId => "358240051111110";
		public string Line1Number => null;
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
			public static string GetString(Android.Content.ContentResolver resolver, string name) => name == LocationProvidersAllowed ? "gps,network" : null;
		}
	}
}

namespace Android.Util
{
	public enum DisplayMetricsDensity { Low = 120, Medium = 160, Default = 160, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
		public float Density { get; set; } = 2.625f;
		public DisplayMetricsDensity DensityDpi { get; set; } = (DisplayMetricsDensity)420;
		public float Xdpi { get; set; } = 420;
		public float Ydpi { get; set; } = 420;
	}

	public interface IAttributeSet { string GetAttributeValue(string namespaceUri, string name); int AttributeCount { get; } }

	public static class Log
	{
		static int Write(string level, string tag, string msg) { System.Diagnostics.Trace.WriteLine(level + "/" + tag + ": " + msg); return 0; }
		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
		public static int Info(string tag, string msg) => Write("I", tag, msg);
		public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));
		public static int Warn(string tag, string msg) => Write("W", tag, msg);
		public static int Warn(string tag, string format, params object[] args) => Write("W", tag, string.Format(format, args));
		public static int Error(string tag, string msg) => Write("E", tag, msg);
		public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
	}

	public static class Patterns
	{
		public static readonly Java.Util.Regex.Pattern EmailAddress = Java.Util.Regex.Pattern.Compile(@"[a-zA-Z0-9\+\.\_\%\-\+]{1,256}\@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
	}
}
