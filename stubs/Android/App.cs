// Stand-in for Mono.Android's Android.App (activities, application, services, dialogs, notifications).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidHost;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; } public bool MainLauncher { get; set; } public string Icon { get; set; } public string Theme { get; set; }
		public bool NoHistory { get; set; } public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; } public string Icon { get; set; } public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { Actions = actions; } public string[] Actions { get; } }

	public class Application : ContextWrapper
	{
		public static Context Context { get; internal set; }
		public Application() { }
		public Application(IntPtr javaReference, JniHandleOwnership transfer) { }
		public override Context ApplicationContext => this;
		public virtual void OnCreate() { }
	}

	public abstract class Service : ContextWrapper
	{
		public virtual void OnCreate() { }
	}

	public class Activity : ContextWrapper
	{
		Window _wWindow; string _sTitle;
		internal int State;     // 0 new, 1 created, 2 started, 3 resumed, 4 paused, 5 stopped, 6 destroyed
		internal bool NoHistory;

		public Intent Intent { get; set; }
		public Window Window => _wWindow ??= new Window(this);
		public IScreenContent ScreenContent { get; set; }
		public Application Application => Android.App.Application.Context as Application;
		public LayoutInflater LayoutInflater => new LayoutInflater(this);
		public virtual MenuInflater MenuInflater => new MenuInflater(this);
		public bool IsFinishing { get; internal set; }
		public string Title { get => _sTitle ?? Device.Current.LabelOf(GetType()); set => _sTitle = value; }
		public void SetTitle(int titleId) => Title = GetString(titleId);
		public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Android.Content.PM.ScreenOrientation.Unspecified;

		public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
		public virtual void SetContentView(View view) => Window.SetContentView(view);
		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		/// <summary>
		/// Returns true for every feature in this stub and turns nothing on; Android returns
		/// whether the feature is supported.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId) => true;
		public void RunOnUiThread(Action action) => Device.Current.RunOnUiThread(action);
		public virtual void Finish() => Device.Current.Finish(this);
		public void FinishAffinity() => Device.Current.FinishAffinity(this);
		/// <summary>
		/// Does nothing in this stub; Android applies the given enter and exit animations to the
		/// next transition.
		/// </summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }

		public virtual void OnBackPressed() => Finish();
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return keyCode == Keycode.Search && OnSearchRequested(); }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual bool OnSearchRequested() => false;
		public virtual void OnConfigurationChanged(Configuration newConfig) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }

		// Life cycle as the device drives it (fragments follow their host).
		internal void PerformCreate() { State = 1; OnCreate(null); }
		internal void PerformStart(bool restart) { OnStart(); State = 2; Dispatch(2); if (!restart) OnPostCreate(null); }
		internal void PerformResume() { OnResume(); State = 3; Dispatch(3); }
		internal void PerformPause() { Dispatch(4); OnPause(); State = 4; }
		internal void PerformStop() { Dispatch(5); OnStop(); State = 5; }
		internal void PerformDestroy() { Dispatch(6); OnDestroy(); State = 6; }
		internal virtual void Dispatch(int state) { }
		internal virtual string ScreenTitle => Title;
	}

	// The framework's DialogFragment: the apps use only its style constant (their dialogs are support fragments).
	public class DialogFragment : Java.Lang.Object { public const int StyleNoFrame = 2; }

	public class Dialog : Java.Lang.Object
	{
		bool _bCreated;
		internal string TitleText; internal bool Cancelable = true; internal object Owner;
		public Dialog(Context context) { Context = context; Window = new Window(context); }
		public Context Context { get; }
		public Window Window { get; }
		public bool IsShowing { get; internal set; }
		public LayoutInflater LayoutInflater => new LayoutInflater(Context);
		public event EventHandler DismissEvent;

		public void SetTitle(string title) => TitleText = title;
		public void SetTitle(int titleId) => TitleText = Context.GetString(titleId);
		public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
		public virtual void SetContentView(View view) => Window.SetContentView(view);
		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		public void SetCancelable(bool flag) => Cancelable = flag;
		/// <summary>
		/// Ignored in this stub; on Android it decides whether a touch outside the dialog cancels
		/// it.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void SetDismissMessage(Message msg) { }
		public virtual void Show()
		{
			if (!Device.Current.OnUiThread) { Device.Current.Post(Show); return; }
			if (!_bCreated) { _bCreated = true; OnCreate(null); }
			if (IsShowing) return;
			IsShowing = true; Device.Current.ShowDialog(this); OnStart();
		}
		public virtual void Dismiss()
		{
			if (!Device.Current.OnUiThread) { Device.Current.Post(Dismiss); return; }
			if (!IsShowing) return;
			IsShowing = false; Device.Current.HideDialog(this); OnStop(); DismissEvent?.Invoke(this, EventArgs.Empty);
		}
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnStop() { }
		public virtual void OnBackPressed() { if (Cancelable) Dismiss(); }

		// The device's view of the dialog: header, content, buttons.
		internal virtual string Message => null;
		internal virtual IEnumerable<string> ButtonTexts => Enumerable.Empty<string>();
		internal virtual IList<string> Items => null;
		internal virtual bool Press(string text) => false;
		internal virtual bool PickItem(int index) => false;
		internal View Content => Window.DecorView;
	}

	public static class DialogButtonType { public const int Positive = -1, Negative = -2; }

	public class AlertDialog : Dialog
	{
		internal string MessageText; internal string[] ItemTexts; internal EventHandler<DialogClickEventArgs> ItemHandler;
		internal readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
		protected internal AlertDialog(Context context) : base(context) { }
		public void SetMessage(string message) => MessageText = message;
		/// <summary>
		/// Ignored in this stub; Android shows the icon in the dialog's title.
		/// </summary>
		public void SetIcon(int iconId) { }
		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[DialogButtonType.Positive] = (text, handler);

		internal override string Message => MessageText;
		internal override IEnumerable<string> ButtonTexts => Buttons.Values.Select(b => b.Text);
		internal override IList<string> Items => ItemTexts;
		internal override bool Press(string text)
		{
			var b = Buttons.FirstOrDefault(kv => string.Equals(kv.Value.Text, text, StringComparison.OrdinalIgnoreCase));
			if (b.Value.Text == null) return false;
			b.Value.Handler?.Invoke(this, new DialogClickEventArgs(b.Key));
			Dismiss(); return true;
		}
		internal override bool PickItem(int index)
		{
			if (ItemTexts == null || index < 0 || index >= ItemTexts.Length) return false;
			ItemHandler?.Invoke(this, new DialogClickEventArgs(index));
			Dismiss(); return true;
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _adDialog;
			public Builder(Context context) { _adDialog = new AlertDialog(context); }
			public Context Context => _adDialog.Context;
			public Builder SetTitle(string title) { _adDialog.SetTitle(title); return this; }
			public Builder SetMessage(string message) { _adDialog.MessageText = message; return this; }
			public Builder SetCancelable(bool cancelable) { _adDialog.Cancelable = cancelable; return this; }
			public Builder SetView(View view) { _adDialog.SetContentView(view); return this; }
			Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler) { _adDialog.Buttons[which] = (text, handler); return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _adDialog.ItemTexts = items; _adDialog.ItemHandler = handler; return this; }
			/// <summary>
			/// Returns the one dialog this builder edits, so a second call gives the same object
			/// and later builder calls change a dialog already shown; Android builds a new dialog
			/// on each call.
			/// </summary>
			public AlertDialog Create() => _adDialog;
			public AlertDialog Show() { _adDialog.Show(); return _adDialog; }
		}
	}

	public enum NotificationImportance { Default = 3 }
	public enum NotificationVisibility { Public = 1 }
	[Flags] public enum PendingIntentFlags { UpdateCurrent = 0x08000000 }
	[Flags] public enum NotificationFlags { AutoCancel = 16 }

	public class Notification : Java.Lang.Object
	{
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public PendingIntent ContentIntent { get; set; }
		public NotificationFlags Flags { get; set; }
	}

	public class NotificationChannel : Java.Lang.Object
	{
		/// <summary>
		/// Keeps none of its arguments in this stub, and CreateNotificationChannel does nothing, so
		/// channel settings have no effect; Android registers the channel with its id, name and
		/// importance.
		/// </summary>
		public NotificationChannel(string id, string name, NotificationImportance importance) { }
		public int LightColor { get; set; }
		public NotificationVisibility LockscreenVisibility { get; set; }
	}

	// Posts to the device's notification shade.
	public class NotificationManager : Java.Lang.Object
	{
		public void CreateNotificationChannel(NotificationChannel channel) { }
		public void Notify(int id, Notification notification) => Notify(null, id, notification);
		public void Notify(string tag, int id, Notification notification) => Device.Current.PostNotification((tag ?? "") + "#" + id, notification);
	}

	public class PendingIntent : Java.Lang.Object
	{
		internal Intent[] Intents;
		internal PendingIntent(params Intent[] intents) { Intents = intents; }
		/// <summary>
		/// Ignores the request code and flags and returns a new object on each call, so
		/// UpdateCurrent has no effect; Android matches existing pending intents by intent and
		/// request code.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(new Intent(intent));
		public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags) => new PendingIntent(intents);
		/// <summary>
		/// Ignores the context and code in this stub; only the pending intent and the passed intent
		/// reach the device.
		/// </summary>
		public void Send(Context context, int code, Intent intent) => Device.Current.SendPendingIntent(this, intent);
	}
}
