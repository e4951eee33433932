// The text device that plays Android for the apps (part of the Android stand-in): UI thread, activities, dialogs, notifications, permissions, location, commands and screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace AndroidHost
{
	// Content of an activity that is not an Android view tree (the Forms stand-in sets Activity.ScreenContent).
	public interface IScreenContent
	{
		void Render(ScreenWriter writer);
		bool Tap(string target);
		bool LongTap(string target);
		bool Type(string target, string text);
		bool Pick(string target, int index);
		bool Check(string target);
		bool Back();
		bool Menu(string title);
		bool Drawer();
	}

	// Something on the screen that handles a tap itself (a map marker).
	public interface ITappable { bool Tap(); }

	// Writes screen lines: <indent 2 per depth><Type> #<id> "<text>" [flag]...
	public class ScreenWriter
	{
		readonly System.Text.StringBuilder _sbText = new System.Text.StringBuilder();
		readonly ResourceTable _rtTable;
		internal ScreenWriter(ResourceTable table) { _rtTable = table; }
		public string RowPrefix { get; set; }
		public bool InRow { get; set; }
		public void Line(int depth, string type, string id, string text, params string[] flags)
		{
			_sbText.Append(' ', depth * 2 + (InRow && RowPrefix == null ? 4 : 0));
			if (RowPrefix != null) { _sbText.Append(RowPrefix).Append(' '); RowPrefix = null; }
			_sbText.Append(type);
			if (!string.IsNullOrEmpty(id)) _sbText.Append(" #").Append(id);
			if (text != null) _sbText.Append(" \"").Append(OneLine(text)).Append('"');
			foreach (var f in flags ?? new string[0]) if (!string.IsNullOrEmpty(f)) _sbText.Append(" [").Append(OneLine(f)).Append(']');
			_sbText.Append('\n');
		}
		public void Raw(string line) => _sbText.Append(line).Append('\n');
		public string IdName(int id) => _rtTable?.IdName(id) ?? (id > 0 ? "0x" + id.ToString("x") : null);
		public static string OneLine(string s) => s?.Replace("\r\n", "\n").Replace("\n", "\\n");
		public override string ToString() => _sbText.ToString();
	}

	public class Device : IDisposable
	{
		public static Device Current { get; private set; }
		public static event Action<IDictionary<string, string>> DataMessage;
		/// <summary>
		/// One fixed token is handed out in every data folder, whereas Firebase gives each
		/// installation its own.
		/// </summary>
		public const string FirebaseToken = "fcm-androidhost-3f6c1a2b9d8e4f70";

		readonly BlockingCollection<Action> _bcQueue = new BlockingCollection<Action>();
		readonly List<(long Due, Action Action)> _lDelayed = new List<(long, Action)>();
		readonly Thread _tUi; readonly Stopwatch _swClock = Stopwatch.StartNew();
		readonly object _oLock = new object();
		int _iPending; long _lRan; bool _bRendering, _bDisposed, _bExited, _bLaunched;
		readonly List<Activity> _lStack = new List<Activity>();
		readonly List<Dialog> _lDialogs = new List<Dialog>();
		readonly List<(string Key, Notification N)> _lNotifications = new List<(string, Notification)>();
		readonly List<(string[] Permissions, Action Done)> _lPermissionRequests = new List<(string[], Action)>();
		readonly HashSet<string> _hsGranted;
		readonly List<ILocationListener> _lLocationListeners = new List<ILocationListener>();
		readonly Dictionary<Type, Service> _dServices = new Dictionary<Type, Service>();
		readonly List<string> _lToasts = new List<string>(), _lOpened = new List<string>(), _lErrors = new List<string>();
		int _iNotification;

		public Device(string dataDirectory)
		{
			DataDirectory = Path.GetFullPath(dataDirectory);
			Directory.CreateDirectory(Path.Combine(DataDirectory, ".device"));
			Environment.SetEnvironmentVariable("HOME", DataDirectory);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDirectory);
			// As on Android, local application data is the app's own files folder.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
			// A phone has a locale: this one's is en-US.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
			var f = DeviceFile("permissions");
			_hsGranted = new HashSet<string>(File.Exists(f) ? File.ReadAllLines(f) : new string[0]);
			LocationEnabled = !File.Exists(DeviceFile("location-off"));
			Current = this;
			_tUi = new Thread(Loop) { IsBackground = true, Name = "Android UI" };
			_tUi.Start();
		}

		public string DataDirectory { get; }
		public Assembly App { get; private set; }
		public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(200);
		public Location Location { get; private set; }
		public bool LocationEnabled { get; private set; }
		public bool LargeScreen { get; set; }
		public event Action<Location> LocationChanged;
		public string[] AnalyticsHits { get { var f = DeviceFile("analytics"); return File.Exists(f) ? File.ReadAllLines(f) : new string[0]; } }
		public HashSet<string> Topics { get; } = new HashSet<string>();
		public bool IsRunning => _bLaunched && !_bExited && _lStack.Count > 0;
		public bool OnUiThread => Thread.CurrentThread == _tUi;

		internal ResourceTable Table { get; private set; }
		internal Resources Resources { get; } = new Resources();
		internal AssetManager Assets { get; } = new AssetManager();
		internal PackageManager PackageManager { get; } = new PackageManager();
		internal string PackageName { get; private set; } = "com.androidhost.app";
		internal bool Typing;
		Activity Top => _lStack.LastOrDefault(a => !a.IsFinishing) ?? _lStack.LastOrDefault();
		Type Launcher => App.GetTypes().FirstOrDefault(t => ActivityAttributeOf(t)?.MainLauncher == true) ?? throw new InvalidOperationException("No activity with MainLauncher = true in " + App.GetName().Name);

		#region UI thread

		void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new UiContext(this));
			while (!_bDisposed)
			{
				Action a = null;
				lock (_lDelayed)
				{
					int i = _lDelayed.FindIndex(d => d.Due <= _swClock.ElapsedMilliseconds);
					if (i >= 0) { a = _lDelayed[i].Action; _lDelayed.RemoveAt(i); Interlocked.Increment(ref _iPending); }
				}
				if (a == null && !_bcQueue.TryTake(out a, 20)) continue;
				try { a(); }
				catch (Exception e) { ReportError(e); }
				finally { if (!_bRendering) Interlocked.Increment(ref _lRan); Interlocked.Decrement(ref _iPending); }
			}
		}

		void Enqueue(Action a) { Interlocked.Increment(ref _iPending); _bcQueue.Add(a); }
		public void Post(Action action) { if (!_bExited && action != null) Enqueue(action); }
		internal void PostDelayed(Action action, long delayMillis) { if (_bExited) return; lock (_lDelayed) _lDelayed.Add((_swClock.ElapsedMilliseconds + Math.Max(0, delayMillis), action)); }
		internal void RemoveDelayed(Action action) { lock (_lDelayed) _lDelayed.RemoveAll(d => d.Action == action); }
		internal void RunOnUiThread(Action action) { if (OnUiThread) action(); else Post(action); }

		T Invoke<T>(Func<T> f, T timedOut)
		{
			if (OnUiThread) return f();
			T r = timedOut; Exception ex = null; var done = new ManualResetEventSlim();
			Enqueue(() => { try { r = f(); } catch (Exception e) { ex = e; } finally { done.Set(); } });
			if (!done.Wait(SettleTimeout)) return timedOut;
			if (ex != null) throw new TargetInvocationException(ex);
			return r;
		}

		// Waits until the UI queue is idle, no thread-pool work runs or waits, no UI timer is due soon, nothing ran and the
		// process hardly used the CPU (threads of its own) for a quiet period, and the screen is the same twice in a row (or the timeout passed).
		void Settle()
		{
			if (OnUiThread) return;
			var sw = Stopwatch.StartNew(); string last = null; var me = System.Diagnostics.Process.GetCurrentProcess();
			while (sw.Elapsed < SettleTimeout)
			{
				if (!Quiet()) { Thread.Sleep(10); continue; }
				long ran = Interlocked.Read(ref _lRan), done = ThreadPool.CompletedWorkItemCount; var q = Stopwatch.StartNew(); bool ok = true;
				me.Refresh(); var cpu = me.TotalProcessorTime;
				while (ok && q.Elapsed < QuietPeriod) { Thread.Sleep(10); ok = Quiet() && Interlocked.Read(ref _lRan) == ran && ThreadPool.CompletedWorkItemCount == done; }
				me.Refresh();
				if (!ok || (me.TotalProcessorTime - cpu).TotalMilliseconds > QuietPeriod.TotalMilliseconds / 4) continue;
				var s = Screen();
				if (s == last) return;
				last = s;
			}
		}

		bool Quiet()
		{
			if (Volatile.Read(ref _iPending) > 0 || ThreadPool.PendingWorkItemCount > 0) return false;
			lock (_lDelayed) if (_lDelayed.Any(d => d.Due <= _swClock.ElapsedMilliseconds + 1500)) return false;
			ThreadPool.GetMaxThreads(out int max, out _); ThreadPool.GetAvailableThreads(out int free, out _);
			return max - free <= (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
		}

		class UiContext : SynchronizationContext
		{
			readonly Device _dDevice; public UiContext(Device d) { _dDevice = d; }
			public override void Post(SendOrPostCallback d, object state) => _dDevice.Enqueue(() => d(state));
			public override void Send(SendOrPostCallback d, object state) { if (_dDevice.OnUiThread) d(state); else _dDevice.Invoke(() => { d(state); return 0; }, 0); }
			public override SynchronizationContext CreateCopy() => this;
		}

		#endregion

		#region Launch, commands, screen

		public void Launch(Assembly app)
		{
			App = app; Table = new ResourceTable(app, LargeScreen);
			var m = Table.Manifest?.Root;
			if (m != null)
			{
				PackageName = (string)m.Attribute("package") ?? PackageName;
				PackageManager.VersionName = (string)m.Attribute(ResourceTable.A + "versionName") ?? "1.0";
				PackageManager.VersionCode = int.TryParse((string)m.Attribute(ResourceTable.A + "versionCode"), out var vc) ? vc : 1;
			}
			_bExited = false; _bLaunched = true;
			Enqueue(() =>
			{
				var t = app.GetTypes().FirstOrDefault(x => typeof(Application).IsAssignableFrom(x) && !x.IsAbstract);
				var c = t?.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
				var application = t == null ? new Application() : (Application)(c != null ? c.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(t, true));
				Application.Context = application;
				application.OnCreate();
				TokenRefresh();
				DoStart(new Intent(application, Launcher) { Action = Intent.ActionMain });
			});
			Settle();
		}

		// On the first start of the app in this data folder Firebase hands out its token.
		void TokenRefresh()
		{
			var f = DeviceFile("fcm-token");
			if (File.Exists(f)) return;
			File.WriteAllText(f, FirebaseToken);
			foreach (var t in App.GetTypes().Where(x => !x.IsAbstract && (typeof(Firebase.Iid.FirebaseInstanceIdService).IsAssignableFrom(x) || typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(x))))
				Post(() => { var s = GetService(t); (s as Firebase.Iid.FirebaseInstanceIdService)?.OnTokenRefresh(); (s as Firebase.Messaging.FirebaseMessagingService)?.OnNewToken(FirebaseToken); });
		}

		public string Run(string command)
		{
			lock (_oLock) { _lToasts.Clear(); _lOpened.Clear(); _lErrors.Clear(); }
			Enqueue(() => Execute((command ?? "").Trim()));
			Settle();
			return Screen();
		}

		public string Screen()
		{
			try { return Invoke(Render, "== (device not responding)\n-- error: the UI thread is busy\n"); }
			catch (TargetInvocationException e) { return "== (screen failed)\n-- error: " + e.InnerException.Message + "\n"; }
		}

		void Execute(string line)
		{
			int sp = line.IndexOf(' ');
			var cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant(); var arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			var a = Top;
			string target = arg, rest = "";
			if (cmd == "type" || cmd == "pick" || cmd == "start")
			{
				// A target of several words (a text or hint) is quoted: type "Not really" the text.
				bool quoted = arg.StartsWith("\"") && arg.IndexOf('"', 1) > 0;
				int s2 = quoted ? arg.IndexOf('"', 1) + 1 : arg.IndexOf(' ');
				target = s2 < 0 ? arg : arg.Substring(quoted ? 1 : 0, s2 - (quoted ? 2 : 0)); rest = s2 < 0 ? "" : arg.Substring(s2).TrimStart();
			}
			switch (cmd)
			{
				case "": case "screen": return;
				case "tap": case "long": Tap(a, arg, cmd == "long"); return;
				case "type": TypeText(a, target, rest); return;
				case "enter": Enter(a, arg); return;
				case "pick": Pick(a, target, int.TryParse(rest, out var n) ? n : -1); return;
				case "check": Check(a, arg); return;
				case "back": Back(a); return;
				case "menu": Menu(a, arg); return;
				case "drawer": Drawer(a); return;
				case "allow": case "deny": Answer(cmd == "allow"); return;
				case "search": if (a == null || !a.OnKeyDown(Keycode.Search, new KeyEvent(KeyEventActions.Down, Keycode.Search))) Error("the search key does nothing"); return;
				case "start": Start(target, Extras(rest)); return;
				case "gps" when arg == "off" || arg == "on": SetLocationEnabled(arg == "on"); return;
				case "gps":
					var p = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.TryParse(x, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
					if (p.Length == 2 && !p.Any(double.IsNaN)) SetLocation(p[0], p[1]);
					else Error("usage: gps <lat> <lon> | off | on");
					return;
				case "push": Push(Extras(arg)); return;
				case "quit": Exit(); return;
				default: Error("unknown command: " + cmd); return;
			}
		}

		static Dictionary<string, string> Extras(string s) => s.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(kv => kv.Split('=', 2)).ToDictionary(kv => kv[0].Trim(), kv => kv.Length > 1 ? kv[1].Trim() : "");

		string Render()
		{
			_bRendering = true;
			try
			{
				var w = new ScreenWriter(Table);
				var a = IsRunning ? Top : null;
				if (a == null) w.Raw(_bExited || _bLaunched ? "== (app ended)" : "== (no app)");
				else
				{
					if (a.ScreenContent == null) w.Raw("== " + a.GetType().Name + " \"" + ScreenWriter.OneLine(a.ScreenTitle) + "\"");
					var menu = BuildMenu(a).Items.Where(i => i.IsVisible).Select(i => i.Title).ToList();
					if (menu.Count > 0) w.Raw("-- menu: " + string.Join(" | ", menu));
					if (a.ScreenContent != null) a.ScreenContent.Render(w); else a.Window.DecorView.Render(w, 0);
					foreach (var d in DialogsOf(a))
					{
						w.Raw("-- dialog \"" + ScreenWriter.OneLine(d.TitleText ?? d.Owner?.GetType().Name ?? "") + "\"" + (d.Message != null ? ": \"" + ScreenWriter.OneLine(d.Message) + "\"" : "") + string.Concat(d.ButtonTexts.Select(b => " [" + b + "]")));
						d.Content.Render(w, 1);
						var items = d.Items;
						for (int i = 0; items != null && i < items.Count; i++) { w.RowPrefix = "[" + i + "]"; w.Line(1, "Item", null, items[i]); }
					}
				}
				lock (_oLock)
				{
					if (_lPermissionRequests.Count > 0) w.Raw("-- permission: " + string.Join(", ", _lPermissionRequests[0].Permissions.Where(p => !_hsGranted.Contains(p)).Select(p => p.Split('.').Last())) + " (allow / deny)");
					foreach (var t in _lToasts) w.Raw("-- toast: " + ScreenWriter.OneLine(t));
					foreach (var n in _lNotifications) w.Raw("-- notification: " + ScreenWriter.OneLine(n.N.Title) + " | " + ScreenWriter.OneLine(n.N.Text));
					foreach (var u in _lOpened) w.Raw("-- opened: " + ScreenWriter.OneLine(u));
					foreach (var e in _lErrors) w.Raw("-- error: " + e);
				}
				return w.ToString();
			}
			finally { _bRendering = false; }
		}

		Android.Views.Menu BuildMenu(Activity a)
		{
			var m = new Android.Views.Menu();
			try { a.OnCreateOptionsMenu(m); foreach (var f in MenuFragments(a)) f.OnCreateOptionsMenu(m, a.MenuInflater); } catch (Exception e) { ReportError(e); }
			foreach (var tb in Views(a.Window.DecorView).OfType<Android.Support.V7.Widget.Toolbar>()) m.Items.AddRange(tb.Menu.Items.Where(i => !m.Items.Any(x => x.Title == i.Title)));
			return m;
		}
		// The shown fragments that asked for a part in the options menu (SetHasOptionsMenu).
		static List<Android.Support.V4.App.Fragment> MenuFragments(Activity a) => (a as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager.Added.Where(f => f.HasOptionsMenu && f.State == 4).ToList() ?? new List<Android.Support.V4.App.Fragment>();

		#endregion

		#region Finding and driving views

		static IEnumerable<View> Views(View root)
		{
			if (root == null || root.Visibility != ViewStates.Visible) yield break;
			yield return root;
			foreach (var c in root.VisibleChildren.ToList()) foreach (var v in Views(c)) yield return v;
		}

		// The layers a target is looked for in, topmost first: dialogs, open drawers, the activity content.
		IEnumerable<View> Layers(Activity a)
		{
			foreach (var d in DialogsOf(a).AsEnumerable().Reverse()) yield return d.Content;
			var content = a.Window.DecorView;
			foreach (var dl in Views(content).OfType<DrawerLayout>().ToList()) foreach (var d in dl.OpenDrawers) yield return d;
			yield return content;
		}

		static string TextOf(View v) => v is TextView t ? t.Text : v.ScreenText;
		// A view named by its type, where it is the only one of that type in the layer (a field with no id, text or hint).
		public static T OnlyOfType<T>(List<T> all, string type) where T : class => all.Count(x => x.GetType().Name == type) == 1 ? all.First(x => x.GetType().Name == type) : null;
		View Find(Activity a, string target)
		{
			if (a == null || string.IsNullOrEmpty(target)) return null;
			foreach (var layer in Layers(a).ToList())
			{
				var all = Views(layer).ToList();
				var v = all.FirstOrDefault(x => Table.IdName(x.Id) == target)
					?? all.FirstOrDefault(x => TextOf(x) == target)
					?? all.FirstOrDefault(x => string.Equals(TextOf(x), target, StringComparison.OrdinalIgnoreCase) || (x is TextView t && string.IsNullOrEmpty(t.Text) && t.Hint == target))
					?? all.FirstOrDefault(x => TextOf(x)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
					?? OnlyOfType(all, target);
				if (v != null) return v;
			}
			return null;
		}

		void Tap(Activity a, string target, bool longTap)
		{
			if (_lPermissionRequests.Count > 0 && (target.Equals("allow", StringComparison.OrdinalIgnoreCase) || target.Equals("deny", StringComparison.OrdinalIgnoreCase))) { Answer(target.Equals("allow", StringComparison.OrdinalIgnoreCase)); return; }
			if (a != null)
			{
				foreach (var d in DialogsOf(a).AsEnumerable().Reverse().ToList())
				{
					if (d.Press(target)) return;
					var i = d.Items?.IndexOf(target) ?? -1;
					if (i < 0 && d.Items != null) i = d.Items.ToList().FindIndex(x => x?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
					if (i >= 0 && d.PickItem(i)) return;
				}
				if (a.ScreenContent != null && (longTap ? a.ScreenContent.LongTap(target) : a.ScreenContent.Tap(target))) return;
				var v = Find(a, target);
				if (v != null) { TapView(v, longTap, target); return; }
			}
			(string Key, Notification N) n;
			lock (_oLock) n = _lNotifications.FirstOrDefault(x => x.N.Title == target || x.N.Text == target) is var e && e.N != null ? e
				: _lNotifications.FirstOrDefault(x => (x.N.Title + " | " + x.N.Text).IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
			if (n.N != null)
			{
				if (n.N.Flags.HasFlag(NotificationFlags.AutoCancel)) lock (_oLock) _lNotifications.Remove(n);
				if (n.N.ContentIntent != null) SendPendingIntent(n.N.ContentIntent, null);
				return;
			}
			Error("nothing to tap: " + target);
		}

		void TapView(View v, bool longTap, string target)
		{
			if (!longTap && v is ITappable t) { t.Tap(); return; }
			for (var x = v; x != null; x = x.ParentGroup)
			{
				if (!x.Enabled) { Error("disabled: " + target); return; }
				if (!longTap)
				{
					// A tapped link opens its URI, and the view's own click runs as well.
					if (x is TextView tv && tv.Links?.Count > 0 && tv.MovementMethod != null)
					{
						var link = tv.Links.FirstOrDefault(l => l.Key == target).Value ?? tv.Links[0].Value;
						tv.PerformClick(); tv.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link))); return;
					}
					if (x is CompoundButton || x.HasOnClickListeners) { x.PerformClick(); return; }
					if (x is EditText) { x.RequestFocus(); return; }
					if (x.HasTouch) { x.DispatchTouch(MotionEventActions.Down); x.DispatchTouch(MotionEventActions.Up); return; }
				}
				if (x.ParentGroup is AdapterView av && av.IsRow(x, out int pos))
				{
					if (longTap ? !av.PerformItemLongClick(x, pos) : !av.PerformItemClick(x, pos, av.GetItemIdAtPosition(pos))) Error("row does nothing: " + target);
					return;
				}
			}
			Error((longTap ? "no long press on: " : "not clickable: ") + target);
		}

		void TypeText(Activity a, string target, string text)
		{
			bool enter = text.EndsWith("\\n"); if (enter) text = text.Substring(0, text.Length - 2);
			if (a?.ScreenContent != null && a.ScreenContent.Type(target, enter ? text + "\n" : text)) return;
			switch (Find(a, target))
			{
				case WebView wv: wv.Navigate(text); return;
				case TextView tv:
					tv.RequestFocus(); Typing = true;
					try { tv.Text = text; } finally { Typing = false; }
					if (enter) Enter(a, target);
					return;
				default: Error("nothing to type into: " + target); return;
			}
		}

		// The keyboard's done/enter key on a text field: the editor action, then the key events.
		void Enter(Activity a, string target)
		{
			if (a?.ScreenContent != null && a.ScreenContent.Type(target, "\n")) return;
			if (!(Find(a, target) is TextView tv)) { Error("nothing to press enter in: " + target); return; }
			if (!tv.DispatchEditorAction(Android.Views.InputMethods.ImeAction.Done)) tv.DispatchKey(Keycode.Enter);
		}

		void Pick(Activity a, string target, int index)
		{
			if (a?.ScreenContent != null && a.ScreenContent.Pick(target, index)) return;
			var d = a == null ? null : DialogsOf(a).LastOrDefault(x => x.Items != null && (target == "dialog" || x.TitleText == target));
			if (d != null) { if (!d.PickItem(index)) Error("no item " + index); return; }
			var v = Find(a, target);
			for (var x = v; x != null; x = x.ParentGroup)
				switch (x)
				{
					case AutoCompleteTextView ac: if (!ac.PickItem(index)) Error("no item " + index + " in " + target); return;
					case Android.Gms.Maps.MapView mv:
						var m = mv.VisibleChildren.OfType<ITappable>().Skip(index).FirstOrDefault();
						if (m == null) Error("no marker " + index); else m.Tap(); return;
					case AdapterView av:
						if (index < 0 || index >= av.Count) { Error("no item " + index + " in " + target + " (" + av.Count + " items)"); return; }
						if (av is Spinner sp) { sp.SetSelection(index); return; }
						av.PerformItemClick(av.GetRow(index), index, av.GetItemIdAtPosition(index));
						return;
				}
			Error("nothing to pick from: " + target);
		}

		void Check(Activity a, string target)
		{
			if (a?.ScreenContent != null && a.ScreenContent.Check(target)) return;
			var v = Find(a, target);
			if (v is CompoundButton cb) cb.PerformClick();
			else Error("nothing to check: " + target);
		}

		void Back(Activity a)
		{
			if (_lPermissionRequests.Count > 0) { Answer(false); return; }
			if (a == null) { Error("no activity"); return; }
			var d = DialogsOf(a).LastOrDefault();
			if (d != null) { d.OnBackPressed(); return; }
			var ac = Views(a.Window.DecorView).OfType<AutoCompleteTextView>().FirstOrDefault(x => x.PopupShowing);
			if (ac != null) { ac.DismissDropDown(); return; }
			if (a.ScreenContent != null && a.ScreenContent.Back()) return;
			var dl = Views(a.Window.DecorView).OfType<DrawerLayout>().FirstOrDefault(x => x.AnyOpen);
			if (dl != null) { dl.CloseDrawers(); return; }
			a.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
		}

		void Menu(Activity a, string title)
		{
			if (a == null) { Error("no activity"); return; }
			if (title == "") { if (!a.OnKeyDown(Keycode.Menu, new KeyEvent(KeyEventActions.Down, Keycode.Menu))) Error("the menu key does nothing"); return; }
			if (a.ScreenContent != null && a.ScreenContent.Menu(title)) return;
			var item = BuildMenu(a).Items.FirstOrDefault(i => string.Equals(i.Title, title, StringComparison.OrdinalIgnoreCase) || Table.IdName(i.ItemId) == title);
			if (item == null && (title == "home" || title == "up")) item = new Android.Views.Menu.Item { ItemId = Android.Resource.Id.Home, Title = title };
			if (item == null) { Error("no menu item: " + title); return; }
			if (!a.OnOptionsItemSelected(item)) foreach (var f in MenuFragments(a)) if (f.OnOptionsItemSelected(item)) break;
		}

		void Drawer(Activity a)
		{
			if (a == null) { Error("no activity"); return; }
			if (a.ScreenContent != null && a.ScreenContent.Drawer()) return;
			var dl = Views(a.Window.DecorView).OfType<DrawerLayout>().FirstOrDefault();
			var d = dl?.Drawers.FirstOrDefault();
			if (d == null) { Error("no drawer"); return; }
			if (dl.IsDrawerOpen(d)) dl.CloseDrawer(d); else dl.OpenDrawer(d);
		}

		#endregion

		#region Activities, services, dialogs

		internal ActivityAttribute ActivityAttributeOf(Type t) => t?.GetCustomAttribute<ActivityAttribute>(false);
		internal string LabelOf(Type t)
		{
			var label = ActivityAttributeOf(t)?.Label;
			if (string.IsNullOrEmpty(label)) label = Table?.ResolveText((string)Table.Manifest?.Root?.Element("application")?.Attribute(ResourceTable.A + "label")) ?? App?.GetCustomAttributes<ApplicationAttribute>().FirstOrDefault()?.Label;
			return Table?.ResolveText(label) ?? label ?? "";
		}

		internal void StartActivity(Intent intent) => Post(() => DoStart(intent));

		// An activity started with string extras, as a launcher shortcut or another app does (am start --es).
		void Start(string activity, Dictionary<string, string> extras)
		{
			var t = App.GetTypes().FirstOrDefault(x => typeof(Activity).IsAssignableFrom(x) && (x.Name == activity || x.FullName == activity));
			if (t == null) Error("no activity: " + activity); else DoStart(IntentWith(t, extras));
		}
		static Intent IntentWith(Type activity, Dictionary<string, string> extras)
		{
			var i = new Intent(Application.Context, activity).AddFlags(ActivityFlags.NewTask);
			foreach (var kv in extras) i.PutExtra(kv.Key, kv.Value);
			return i;
		}

		void DoStart(Intent intent)
		{
			if (_bExited) return;
			var t = intent.Component ?? (intent.ClassName == null ? null : App.GetTypes().FirstOrDefault(x => x.FullName == intent.ClassName));
			if (t == null || !typeof(Activity).IsAssignableFrom(t)) { OpenExternal(intent); return; }
			// Of the launch flags, only ClearTask together with NewTask, and NoHistory, change
			// anything; launch modes and flags such as ClearTop or SingleTop do not reuse an
			// existing activity, so each start adds a new instance to the stack.
			if (intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask)) foreach (var o in _lStack.ToList()) Destroy(o);
			var prev = Top;
			if (prev != null && prev.State == 3) prev.PerformPause();
			var a = (Activity)Activator.CreateInstance(t, true);
			a.Intent = intent; a.NoHistory = intent.Flags.HasFlag(ActivityFlags.NoHistory) || ActivityAttributeOf(t)?.NoHistory == true;
			_lStack.Add(a);
			try
			{
				a.PerformCreate();
				if (!a.IsFinishing) a.PerformStart(false);
				if (!a.IsFinishing) a.PerformResume();
			}
			finally
			{
				if (prev != null && prev.State == 4 && _lStack.Contains(prev)) { prev.PerformStop(); if (prev.NoHistory) Destroy(prev); }
			}
		}

		internal void Finish(Activity a) { a.IsFinishing = true; Post(() => DoFinish(a)); }
		internal void FinishAffinity(Activity a)
		{
			var all = _lStack.Take(_lStack.IndexOf(a) + 1).ToList(); if (!all.Contains(a)) all.Add(a);
			foreach (var x in all) x.IsFinishing = true;
			Post(() => { foreach (var x in all.AsEnumerable().Reverse()) DoFinish(x); });
		}
		void DoFinish(Activity a)
		{
			if (!_lStack.Contains(a)) return;
			bool top = _lStack.Last() == a;
			Destroy(a);
			var n = Top;
			if (top && n != null && !n.IsFinishing)
			{
				if (n.State == 5) n.PerformStart(true);
				if (n.State == 2 || n.State == 4) n.PerformResume();
			}
		}
		void Destroy(Activity a)
		{
			a.IsFinishing = true;
			try
			{
				if (a.State == 3) a.PerformPause();
				if (a.State == 2 || a.State == 4) a.PerformStop();
				if (a.State != 6 && a.State != 0) a.PerformDestroy();
			}
			finally
			{
				_lStack.Remove(a);
				lock (_oLock) _lDialogs.RemoveAll(d => OwnerOf(d) == a);
			}
		}

		public void Exit()
		{
			_bExited = true;
			lock (_oLock) { _lDialogs.Clear(); _lPermissionRequests.Clear(); }
			lock (_lDelayed) _lDelayed.Clear();
			_lStack.Clear();
		}

		void OpenExternal(Intent i)
		{
			if (i.Action == Intent.ActionChooser && i.ExtraMap.TryGetValue(Intent.ExtraIntent, out var target)) i = (Intent)target;
			OpenUri(i.Data?.ToString() ?? (i.Action == Intent.ActionSend ? "send " + i.Type + ": " + i.GetStringExtra(Intent.ExtraText) : i.Action ?? i.ClassName));
		}

		Service GetService(Type t)
		{
			if (!_dServices.TryGetValue(t, out var s)) { s = (Service)Activator.CreateInstance(t, true); _dServices[t] = s; s.OnCreate(); }
			return s;
		}

		/// <summary>
		/// Each call returns a new manager, and any other name gives null, whereas Android hands
		/// out the same manager again for a context.
		/// </summary>
		internal Java.Lang.Object GetSystemService(string name, Context context) => name switch
		{
			Context.LayoutInflaterService => new LayoutInflater(context),
			Context.NotificationService => new NotificationManager(),
			Context.ConnectivityService => new Android.Net.ConnectivityManager(),
			Context.LocationService => new LocationManager(),
			Context.TelephonyService => new Android.Telephony.TelephonyManager(),
			Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
			_ => null
		};

		static Activity OwnerOf(Dialog d) => d.Context as Activity ?? (d.Owner as Android.Support.V4.App.Fragment)?.Activity;
		List<Dialog> DialogsOf(Activity a) { lock (_oLock) return _lDialogs.Where(d => OwnerOf(d) == a || OwnerOf(d) == null).ToList(); }
		internal void ShowDialog(Dialog d) { lock (_oLock) { _lDialogs.Remove(d); _lDialogs.Add(d); } }
		internal void HideDialog(Dialog d) { lock (_oLock) _lDialogs.Remove(d); }

		#endregion

		#region Permissions, location, notifications, push, records

		/// <summary>
		/// Every permission counts as denied until it is allowed with the allow command, including
		/// normal permissions that Android grants at install time.
		/// </summary>
		internal Permission CheckPermission(string permission) => IsGranted(permission) ? Permission.Granted : Permission.Denied;
		internal void RequestPermissions(Activity a, string[] permissions, int requestCode) =>
			RequestPermissions(permissions, () => a.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckPermission).ToArray()));
		public void RequestPermissions(string[] permissions, Action<string[], bool[]> done) =>
			RequestPermissions(permissions, () => done(permissions, permissions.Select(IsGranted).ToArray()));

		// The request waits for `allow` or `deny` unless everything asked for is already granted; granted permissions are kept in the data folder.
		void RequestPermissions(string[] permissions, Action done)
		{
			lock (_oLock)
			{
				if (permissions.All(_hsGranted.Contains)) Post(done);
				else _lPermissionRequests.Add((permissions, done));
			}
		}
		public bool IsGranted(string permission) => _hsGranted.Contains(permission);

		void Answer(bool allow)
		{
			(string[] Permissions, Action Done) r;
			lock (_oLock)
			{
				if (_lPermissionRequests.Count == 0) { Error("no permission request"); return; }
				r = _lPermissionRequests[0]; _lPermissionRequests.RemoveAt(0);
				if (allow) { _hsGranted.UnionWith(r.Permissions); File.WriteAllLines(DeviceFile("permissions"), _hsGranted); }
			}
			Post(r.Done);
		}

		void SetLocationEnabled(bool on)
		{
			LocationEnabled = on;
			if (on) File.Delete(DeviceFile("location-off")); else File.WriteAllText(DeviceFile("location-off"), "");
		}

		internal void AddLocationListener(ILocationListener l) { lock (_lLocationListeners) if (!_lLocationListeners.Contains(l)) _lLocationListeners.Add(l); }
		public void SetLocation(double latitude, double longitude)
		{
			// The new fix reaches every registered listener whatever its provider, and does so
			// even while LocationEnabled is false, when Android would send no updates.
			Location = new Location(LocationManager.GpsProvider) { Latitude = latitude, Longitude = longitude };
			Post(() =>
			{
				List<ILocationListener> ls; lock (_lLocationListeners) ls = _lLocationListeners.ToList();
				foreach (var l in ls) l.OnLocationChanged(new Location(Location));
				LocationChanged?.Invoke(Location);
			});
		}

		internal void PostNotification(string key, Notification n)
		{
			lock (_oLock)
			{
				int i = _lNotifications.FindIndex(x => x.Key == key);
				if (i >= 0) _lNotifications[i] = (key, n); else _lNotifications.Add((key, n));
			}
		}

		internal void SendPendingIntent(PendingIntent p, Intent fillIn)
		{
			foreach (var i in p.Intents)
			{
				if (fillIn?.Extras != null) i.PutExtras(fillIn.Extras);
				StartActivity(i);
			}
		}

		// An FCM data message: delivered to the app's messaging service while the app runs; otherwise the system shows it
		// and a tap starts the launcher activity with the data as extras.
		void Push(Dictionary<string, string> data)
		{
			// While the app is not running, the messaging service never receives the data, unlike
			// FCM, which also delivers data messages to OnMessageReceived in the background.
			if (!IsRunning)
			{
				var i = IntentWith(Launcher, data);
				PostNotification("fcm#" + Interlocked.Increment(ref _iNotification), new Notification
				{
					Title = data.TryGetValue("title", out var t) ? t : LabelOf(null), Text = data.TryGetValue("body", out var b) ? b : "",
					ContentIntent = new PendingIntent(i), Flags = NotificationFlags.AutoCancel
				});
				return;
			}
			var st = App.GetTypes().FirstOrDefault(x => !x.IsAbstract && typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(x));
			var service = st == null ? null : (Firebase.Messaging.FirebaseMessagingService)GetService(st);
			ThreadPool.QueueUserWorkItem(_ =>
			{
				try { service?.OnMessageReceived(new Firebase.Messaging.RemoteMessage(data)); DataMessage?.Invoke(data); }
				catch (Exception e) { ReportError(e); }
			});
		}

		public void ShowToast(string text) { lock (_oLock) _lToasts.Add(text); }
		public void OpenUri(string uri) { lock (_oLock) _lOpened.Add(uri); }
		public void Error(string message) { lock (_oLock) _lErrors.Add(message); }
		public void ReportError(Exception e)
		{
			while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
			var frames = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(4);
			Error(e.GetType().Name + ": " + e.Message + string.Concat(frames.Select(f => "\n   " + f)));
		}
		internal void Topic(string topic, bool subscribe) { lock (Topics) { if (subscribe) Topics.Add(topic); else Topics.Remove(topic); } }
		internal void RecordHit(IDictionary<string, string> hit)
		{
			string V(string k) => hit.TryGetValue(k, out var v) ? v : null;
			var text = V("&t") == "event" ? "event " + string.Join(" / ", new[] { V("&ec"), V("&ea"), V("&el") }.Where(x => x != null)) : V("&t") + " " + V("&cd");
			lock (_oLock) File.AppendAllText(DeviceFile("analytics"), text + "\n");
		}

		// The app's own small key/value store (review prompt counters).
		string[] Preferences { get { var f = DeviceFile("preferences"); return File.Exists(f) ? File.ReadAllLines(f) : new string[0]; } }
		internal string GetPreference(string key) => Preferences.Select(l => l.Split('=', 2)).Where(p => p[0] == key).Select(p => p[1]).LastOrDefault();
		internal void SetPreference(string key, string value) => File.WriteAllLines(DeviceFile("preferences"), Preferences.Where(l => !l.StartsWith(key + "=")).Append(key + "=" + value));
		string DeviceFile(string name) => Path.Combine(DataDirectory, ".device", name);

		#endregion

		public void Dispose()
		{
			_bDisposed = true;
			if (Current == this) Current = null;
			_tUi.Join(1000);
		}
	}
}
