// Stand-in for the Xamarin.Android support libraries v4/v7 (fragments, compat helpers, DrawerLayout, AppCompatActivity, Toolbar) driven by the device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.Support.V4.App
{
	public class Fragment : Java.Lang.Object
	{
		internal int State;          // 0 detached, 1 created, 2 view created, 3 started, 4 resumed

		public FragmentActivity Activity { get; internal set; }
		public Context Context => Activity;
		public Bundle Arguments { get; set; }
		public FragmentManager FragmentManager { get; internal set; }
		public View View { get; internal set; }
		public int Id { get; internal set; }
		public string Tag { get; internal set; }
		public bool RetainInstance { get; set; }
		public Resources Resources => (Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + GetType().Name + " not attached to Activity")).Resources;
		public LayoutInflater LayoutInflater => new LayoutInflater(Activity);
		public string GetString(int resId) => Resources.GetString(resId);
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
		public void StartActivity(Intent intent) => Activity.StartActivity(intent);

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnConfigurationChanged(Configuration newConfig) { }
		public virtual void OnLowMemory() { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		internal bool HasOptionsMenu;
		public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

		// The view step of the life cycle; a dialog fragment places its view into its dialog instead.
		internal virtual void CreateView(ViewGroup container)
		{
			var v = View = OnCreateView(LayoutInflater, container, null);
			if (v != null) { Place(v, container); OnViewCreated(v, null); }
			OnActivityCreated(null);
			OnViewStateRestored(null);
		}
		internal virtual void Place(View v, ViewGroup container) { if (container != null && v.ParentGroup != container) { v.ParentGroup?.RemoveView(v); container.AddView(v); } }
		internal virtual void DestroyView() { OnDestroyView(); View?.ParentGroup?.RemoveView(View); View = null; }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly FragmentActivity Host;
		internal readonly List<Fragment> Added = new List<Fragment>();
		readonly List<FragmentTransaction> _lBackStack = new List<FragmentTransaction>();
		internal FragmentManager(FragmentActivity host) { Host = host; }

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
		public Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.Id == id);
		/// <summary>
		/// Unlike the support library, this does not first run commits that are still posted. A
		/// transaction committed in the same turn is not yet on the back stack, so it is not
		/// popped, and the call can return false.
		/// </summary>
		public bool PopBackStackImmediate()
		{
			if (_lBackStack.Count == 0) return false;
			var t = _lBackStack[^1]; _lBackStack.RemoveAt(_lBackStack.Count - 1);
			foreach (var op in t.Ops.AsEnumerable().Reverse())
			{
				Remove(op.F, false);
				foreach (var r in op.Removed) Attach(r, op.Container, r.Tag);
			}
			return true;
		}

		internal void Execute(FragmentTransaction t)
		{
			if (Host.State == 6) return;
			foreach (var op in t.Ops)
			{
				if (op.Replace) foreach (var old in Added.Where(f => f.Id == op.Container && f != op.F).ToList()) { op.Removed.Add(old); Remove(old, t.ToBackStack); }
				if (!op.Replace || !Added.Contains(op.F)) Attach(op.F, op.Container, op.Tag);
			}
			if (t.ToBackStack) _lBackStack.Add(t);
		}

		void Attach(Fragment f, int container, string tag)
		{
			f.Id = container; f.Tag = tag;
			Added.Add(f); MoveTo(f, HostLevel);
		}
		internal void Remove(Fragment f, bool keep)
		{
			Added.Remove(f);
			MoveTo(f, keep ? 1 : 0);
		}
		int HostLevel => Level(Host.State);
		static int Level(int activityState) => activityState switch { 1 => 2, 2 => 3, 3 => 4, 4 => 3, 5 => 2, _ => 0 };
		// Fragments follow the state the activity passes: it dispatches pause, stop and destroy before it takes them.
		internal void DispatchState(int activityState) { foreach (var f in Added.ToList()) MoveTo(f, Level(activityState)); }

		internal void MoveTo(Fragment f, int target)
		{
			if (target > 0 && f.State == 0)
			{
				f.Activity = Host; f.FragmentManager = this;
				f.OnCreate(null); f.State = 1;
			}
			if (target >= 2 && f.State == 1)
			{
				ViewGroup container = null;
				if (f.Id != 0 && !(f is DialogFragment))
					container = Host.FindViewById(f.Id) as ViewGroup
						?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.Id.ToString("x") + " (" + Device.Current.Table.NameOf(f.Id) + ") for fragment " + f.GetType().Name);
				f.State = 2; f.CreateView(container);
			}
			if (target >= 3 && f.State == 2) { f.State = 3; f.OnStart(); }
			if (target >= 4 && f.State == 3) { f.State = 4; f.OnResume(); }
			if (target < 4 && f.State == 4) { f.State = 3; f.OnPause(); }
			if (target < 3 && f.State == 3) { f.State = 2; f.OnStop(); }
			if (target < 2 && f.State == 2) { f.State = 1; f.DestroyView(); }
			if (target < 1 && f.State == 1) { f.State = 0; f.OnDestroy(); }
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		internal class Op { public bool Replace; public int Container; public Fragment F; public string Tag; public List<Fragment> Removed = new List<Fragment>(); }
		internal readonly List<Op> Ops = new List<Op>();
		internal bool ToBackStack; bool _bCommitted;
		readonly FragmentManager _fmManager;
		internal FragmentTransaction(FragmentManager manager) { _fmManager = manager; }

		FragmentTransaction Do(bool replace, int container, Fragment f, string tag) { Ops.Add(new Op { Replace = replace, Container = container, F = f, Tag = tag }); return this; }
		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Do(false, containerViewId, fragment, null);
		public FragmentTransaction Add(Fragment fragment, string tag) => Do(false, 0, fragment, tag);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Do(true, containerViewId, fragment, null);
		public FragmentTransaction AddToBackStack(string name) { ToBackStack = true; return this; }
		/// <summary>
		/// The result is always 0. The support library returns the back stack entry's identifier
		/// after AddToBackStack and a negative number otherwise.
		/// </summary>
		public int Commit()
		{
			if (_bCommitted) throw new Java.Lang.IllegalStateException("commit already called");
			_bCommitted = true; Device.Current.Post(() => _fmManager.Execute(this)); return 0;
		}
	}

	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager _fmManager;
		public FragmentManager SupportFragmentManager => _fmManager ??= new FragmentManager(this);
		public override void OnBackPressed() { if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed(); }
		internal override void Dispatch(int state) => _fmManager?.DispatchState(state);
	}

	public class ListFragment : Fragment
	{
		IListAdapter _laAdapter; ListView _lvList;
		public IListAdapter ListAdapter { get => _laAdapter; set { _laAdapter = value; if (_lvList != null) _lvList.Adapter = value; } }
		public ListView ListView { get { EnsureList(); return _lvList; } }
		public virtual void OnListItemClick(ListView l, View v, int position, long id) { }
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var root = new FrameLayout(Activity);
			root.AddView(new ListView(Activity) { Id = Android.Resource.Id.List });
			root.AddView(new TextView(Activity) { Id = Android.Resource.Id.Empty, Visibility = ViewStates.Gone });
			return root;
		}
		internal override void CreateView(ViewGroup container) { _lvList = null; base.CreateView(container); EnsureList(); }
		internal override void DestroyView() { base.DestroyView(); _lvList = null; }
		void EnsureList()
		{
			if (_lvList != null || View == null) return;
			_lvList = View as ListView ?? View.FindViewById(Android.Resource.Id.List) as ListView
				?? throw new Java.Lang.IllegalStateException("Your content must have a ListView whose id attribute is 'android.R.id.list'");
			var empty = View.FindViewById(Android.Resource.Id.Empty);
			if (empty != null) _lvList.EmptyView = empty;
			_lvList.ItemClick += (s, e) => OnListItemClick(_lvList, e.View, e.Position, e.Id);
			if (_laAdapter != null) _lvList.Adapter = _laAdapter;
		}
	}

	public class DialogFragment : Fragment
	{
		public const int StyleNoFrame = 2;
		bool _bDismissed;
		public Dialog Dialog { get; private set; }
		/// <summary>
		/// Style and theme are ignored, so the dialog looks the same whatever style is asked for,
		/// such as StyleNoFrame, unlike the support library.
		/// </summary>
		public void SetStyle(int style, int theme) { }
		public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
		public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();
		public void Dismiss() { if (!Device.Current.OnUiThread) { Device.Current.Post(Dismiss); return; } if (_bDismissed) return; _bDismissed = true; Dialog?.Dismiss(); if (FragmentManager != null && FragmentManager.Added.Contains(this)) FragmentManager.Remove(this, false); }
		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
		public override void OnStart() { base.OnStart(); if (Dialog != null && !_bDismissed) Dialog.Show(); }
		internal override void CreateView(ViewGroup container)
		{
			if (Id == 0)
			{
				_bDismissed = false;
				Dialog = OnCreateDialog(null);
				Dialog.Owner = this;
				Dialog.DismissEvent += (s, e) => { if (!_bDismissed) Dismiss(); };
			}
			base.CreateView(container);
		}
		internal override void Place(View v, ViewGroup container) { if (Id == 0) Dialog.SetContentView(v); else base.Place(v, container); }
		internal override void DestroyView() { _bDismissed = true; Dialog?.Dismiss(); base.DestroyView(); }
	}

	public class ActivityCompat : Android.Support.V4.Content.ContextCompat
	{
		public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => Device.Current.RequestPermissions(activity, permissions, requestCode);
	}

	public class NotificationCompat : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			readonly Notification _nNotification = new Notification();
			public Builder(Context context, string channelId) { }
			public Builder SetContentTitle(string title) { _nNotification.Title = title; return this; }
			public Builder SetContentText(string text) { _nNotification.Text = text; return this; }
			/// <summary>
			/// The icon is not kept; on the platform, a notification without a valid small icon
			/// cannot be posted.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetAutoCancel(bool autoCancel) { if (autoCancel) _nNotification.Flags |= NotificationFlags.AutoCancel; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _nNotification.ContentIntent = intent; return this; }
			public Builder SetNumber(int number) => this;
			/// <summary>
			/// The builder hands out its one Notification, so a second Build returns the same
			/// object and later setter calls change notifications already built. The library builds
			/// a new one each time.
			/// </summary>
			public Notification Build() => _nNotification;
		}
	}

	public class TaskStackBuilder : Java.Lang.Object
	{
		readonly List<Intent> _lIntents = new List<Intent>();
		public static TaskStackBuilder Create(Context context) => new TaskStackBuilder();
		// No activity of the apps names a parent activity, so there is no parent stack to add.
		public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) => this;
		public TaskStackBuilder AddNextIntent(Intent nextIntent) { _lIntents.Add(nextIntent); return this; }
		public PendingIntent GetPendingIntent(int requestCode, int flags)
		{
			var intents = _lIntents.Select(i => new Intent(i)).ToArray();
			// The library also adds the task-on-home flag and throws when no intent was added.
			// This stub adds only new-task and clear-task and passes an empty array on.
			if (intents.Length > 0) intents[0].AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
			return PendingIntent.GetActivities(null, requestCode, intents, (PendingIntentFlags)flags);
		}
	}
}

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		public static Permission CheckSelfPermission(Context context, string permission) => Device.Current.CheckPermission(permission);
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		readonly List<IDrawerListener> _lListeners = new List<IDrawerListener>(); readonly HashSet<View> _hsOpen = new HashSet<View>();
		public DrawerLayout(Context context) : base(context) { }
		public void AddDrawerListener(IDrawerListener listener) => _lListeners.Add(listener);
		internal static bool IsDrawer(View v) => ((int)v.LayoutGravity & 7) != 0;
		internal IEnumerable<View> Drawers => Children.Where(IsDrawer);
		/// <summary>
		/// Any non-null view is accepted, and the listeners hear of the opening at once. The
		/// support library throws for a view that is not a sliding drawer and also reports slide
		/// offsets and drawer state changes, which are never raised here.
		/// </summary>
		public void OpenDrawer(View drawerView) { if (drawerView == null || !_hsOpen.Add(drawerView)) return; foreach (var l in _lListeners.ToList()) l.OnDrawerOpened(drawerView); }
		public void CloseDrawer(View drawerView) { if (drawerView == null || !_hsOpen.Remove(drawerView)) return; foreach (var l in _lListeners.ToList()) l.OnDrawerClosed(drawerView); }
		public void CloseDrawers() { foreach (var d in _hsOpen.ToList()) CloseDrawer(d); }
		public bool IsDrawerOpen(View drawer) => _hsOpen.Contains(drawer);
		internal bool AnyOpen => _hsOpen.Count > 0;
		internal IEnumerable<View> OpenDrawers => _hsOpen.Where(v => v.Visibility == ViewStates.Visible);
		internal override IEnumerable<View> VisibleChildren => base.VisibleChildren.Where(c => !IsDrawer(c) || _hsOpen.Contains(c));

		public interface IDrawerListener { void OnDrawerClosed(View drawerView); void OnDrawerOpened(View drawerView); void OnDrawerSlide(View drawerView, float slideOffset); void OnDrawerStateChanged(int newState); }
	}

}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		ActionBar _abActionBar;
		public ActionBar SupportActionBar => _abActionBar ??= new ActionBar(null);
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => _abActionBar = new ActionBar(toolbar);
		public void SetSupportProgressBarIndeterminateVisibility(bool visible) { }
		internal override string ScreenTitle => _abActionBar?.Title ?? Title;
	}

	public class ActionBar : Java.Lang.Object
	{
		readonly Android.Support.V7.Widget.Toolbar _tToolbar; string _sTitle;
		internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar) { _tToolbar = toolbar; }
		public string Title { get => _tToolbar != null ? _tToolbar.Title : _sTitle; set { if (_tToolbar != null) _tToolbar.Title = value; else _sTitle = value; } }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetHomeButtonEnabled(bool enabled) { }
	}

	public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
	{
		/// <summary>
		/// The constructor keeps nothing, so the toggle draws no indicator and never opens or
		/// closes the drawer itself.
		/// </summary>
		public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
		public void SyncState() { }
		public void OnConfigurationChanged(Configuration newConfig) { }
		public virtual void OnDrawerClosed(View drawerView) { }
		public virtual void OnDrawerOpened(View drawerView) { }
		public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
		public virtual void OnDrawerStateChanged(int newState) { }
	}

}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context) { }
		public string Title { get; set; }
		internal Android.Views.Menu Menu { get; } = new Android.Views.Menu();
		public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);
		internal override string ScreenText => Title;
	}
}
