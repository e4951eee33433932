// Stand-in for Mono.Android's Android.Views (+ .Animations, .InputMethods) and Android.Animation: views keep their state; the device renders and taps them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidHost;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum WindowFeatures { NoTitle = 1, IndeterminateProgress = 5 }
	[Flags] public enum WindowManagerFlags { Fullscreen = 0x400 }
	[Flags] public enum SoftInput { StateAlwaysHidden = 3 }
	public enum ScrollbarStyles { OutsideOverlay = 0x2000000 }
	[Flags] public enum ShowAsAction { IfRoom = 1 }
	public enum FocusSearchDirection { Down = 130 }
	public enum KeyEventActions { Down = 0, Up = 1 }
	public enum MotionEventActions { Down = 0, Up = 1, Cancel = 3 }
	public enum Keycode { Back = 4, Enter = 66, Menu = 82, Search = 84 }
	[Flags] public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Center = 17, Top = 48, Bottom = 80, Start = 8388611, End = 8388613 }

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action, float x, float y) { Action = action; _fX = x; _fY = y; }
		readonly float _fX, _fY;
		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked => Action;
		public float GetX() => _fX;
		public float GetY() => _fY;
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;
		Dictionary<int, Java.Lang.Object> _dTags;
		internal ViewGroup ParentGroup; internal string XmlName; internal GravityFlags LayoutGravity;

		public View(Context context) { Context = context; }

		public Context Context { get; }
		public IViewParent Parent => ParentGroup;
		public int Id { get; set; } = NoId;
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Selected { get; set; }
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public bool HapticFeedbackEnabled { get; set; }
		public bool ScrollbarFadingEnabled { get; set; }
		public ScrollbarStyles ScrollBarStyle { get; set; }
		public float Alpha { get; set; } = 1;
		public virtual Drawable Background { get; set; }
		/// <summary>
		/// Width and Height are fixed at 1080 and 100 unless the view is gone, where Android
		/// reports the size measured in layout, which is 0 before the first layout pass.
		/// </summary>
		public int Width => Visibility == ViewStates.Gone ? 0 : 1080;
		public int Height => Visibility == ViewStates.Gone ? 0 : 100;
		public int ScrollX { get; set; } public int ScrollY { get; set; }
		/// <summary>
		/// Each read gives a new Binder, where Android returns the token of the window the view is
		/// attached to, or null when it is not attached.
		/// </summary>
		public IBinder WindowToken => new Binder();
		public bool IsFocused { get; private set; }

		public void SetTag(int key, Java.Lang.Object tag) => (_dTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
		public Java.Lang.Object GetTag(int key) => _dTags != null && _dTags.TryGetValue(key, out var t) ? t : null;
		/// <summary>
		/// The colour is dropped and Background stays as it was, where Android replaces the
		/// background with a drawable of that colour.
		/// </summary>
		public void SetBackgroundColor(Color color) { }
		public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Drawable.FromResource(resid);
		public void SetBackgroundDrawable(Drawable d) => Background = d;
		public int PaddingLeft { get; private set; } public int PaddingTop { get; private set; } public int PaddingRight { get; private set; } public int PaddingBottom { get; private set; }
		public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		/// <summary>
		/// Always focuses and returns true, even for a view that is not focusable, where Android
		/// returns false; focus is never taken from a view focused before.
		/// </summary>
		public bool RequestFocus() { IsFocused = true; return true; }
		public bool RequestFocus(FocusSearchDirection direction) => RequestFocus();
		public bool Post(Action action) { Device.Current.Post(action); return true; }
		public bool Post(Java.Lang.IRunnable action) => Post(action.Run);
		public void StartAnimation(Android.Views.Animations.Animation animation) => animation?.Run(this);

		public View FindViewById(int id) => id == NoId ? null : Find(v => v.Id == id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;

		public event EventHandler Click;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<KeyEventArgs> KeyPress;
		public bool HasOnClickListeners => Click != null;
		internal bool HasTouch => Touch != null;
		public virtual bool PerformClick()
		{
			if (!HasOnClickListeners) return false;
			Click?.Invoke(this, EventArgs.Empty); return true;
		}
		internal void DispatchTouch(MotionEventActions action) => Touch?.Invoke(this, new TouchEventArgs(new MotionEvent(action, Width / 2, Height / 2)));
		internal void DispatchKey(Keycode code)
		{
			KeyPress?.Invoke(this, new KeyEventArgs(false, code, new KeyEvent(KeyEventActions.Down, code)));
			KeyPress?.Invoke(this, new KeyEventArgs(false, code, new KeyEvent(KeyEventActions.Up, code)));
		}

		// What the device shows of this view; null text and no flags for plain views.
		internal virtual string ScreenText => null;
		internal virtual IEnumerable<string> ScreenFlags()
		{
			if (Selected) yield return "selected";
			if (!Enabled) yield return "disabled";
		}
		internal virtual string ScreenType => XmlName ?? GetType().Name;
		internal virtual IEnumerable<View> VisibleChildren => Enumerable.Empty<View>();
		internal static IEnumerable<string> TextsOf(View v) => v == null ? Enumerable.Empty<string>() : new[] { v.ScreenText }.Concat(v.VisibleChildren.SelectMany(TextsOf)).Where(t => !string.IsNullOrEmpty(t));
		internal virtual bool ShowsLine => GetType() != typeof(View) || Id != NoId;
		internal virtual void Render(ScreenWriter w, int depth)
		{
			if (Visibility != ViewStates.Visible) return;
			if (ShowsLine) { w.Line(depth, ScreenType, w.IdName(Id), ScreenText, ScreenFlags().ToArray()); depth++; }
			RenderChildren(w, depth);
		}
		internal virtual void RenderChildren(ScreenWriter w, int depth) { foreach (var c in VisibleChildren) c.Render(w, depth); }

		public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
		public class TouchEventArgs : EventArgs { public TouchEventArgs(MotionEvent e) { Event = e; } public MotionEvent Event { get; } }
		public class KeyEventArgs : EventArgs { public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; } public bool Handled { get; set; } public Keycode KeyCode { get; } public KeyEvent Event { get; } }
	}

	public interface IViewParent { }

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> _lChildren = new List<View>();
		public ViewGroup(Context context) : base(context) { }

		public int ChildCount => _lChildren.Count;
		public View GetChildAt(int index) => index >= 0 && index < _lChildren.Count ? _lChildren[index] : null;
		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			if (child.ParentGroup != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.ParentGroup = this;
			if (index < 0 || index > _lChildren.Count) _lChildren.Add(child); else _lChildren.Insert(index, child);
		}
		public virtual void RemoveView(View view) { if (_lChildren.Remove(view)) view.ParentGroup = null; }
		public virtual void RemoveAllViews() { foreach (var c in _lChildren) c.ParentGroup = null; _lChildren.Clear(); }
		internal IReadOnlyList<View> Children => _lChildren;
		internal override View Find(Func<View, bool> match)
		{
			if (match(this)) return this;
			foreach (var c in _lChildren) { var v = c.Find(match); if (v != null) return v; }
			return null;
		}
		internal override IEnumerable<View> VisibleChildren => _lChildren.Where(c => c.Visibility == ViewStates.Visible);
		internal override bool ShowsLine => Id != NoId || ScreenText != null;

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}
	}

	// The apps use only its size constants.
	public class WindowManagerLayoutParams : ViewGroup.LayoutParams { WindowManagerLayoutParams() : base(MatchParent, MatchParent) { } }

	// The window holds the content view; its flags, layout and input mode change nothing on the text screen.
	public class Window : Java.Lang.Object
	{
		internal Window(Context context) { Context = context; DecorView = new Android.Widget.FrameLayout(context); }
		public Context Context { get; }
		public View DecorView { get; }
		internal void SetContentView(View view) { var d = (ViewGroup)DecorView; d.RemoveAllViews(); if (view != null) { view.ParentGroup?.RemoveView(view); d.AddView(view); } }
		/// <summary>
		/// Always true, where Android throws if a feature is requested after content has been set.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId) => true;
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
		public void SetLayout(int width, int height) { }
		public void SetSoftInputMode(SoftInput mode) { }
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetVisible(bool visible);
		void SetShowAsAction(ShowAsAction actionEnum);
	}

	public interface IMenu { IMenuItem Add(int groupId, int itemId, int order, string title); }

	// The options menu the device builds from OnCreateOptionsMenu and res/menu.
	public class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<Item> Items = new List<Item>();
		/// <summary>
		/// groupId and order are ignored, so items stay in the order they were added, where Android
		/// sorts them by order.
		/// </summary>
		public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new Item { ItemId = itemId, Title = title }; Items.Add(i); return i; }

		internal class Item : Java.Lang.Object, IMenuItem
		{
			internal string Title;
			public int ItemId { get; internal set; }
			internal bool IsVisible = true;
			public IMenuItem SetIcon(int iconRes) => this;
			public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
			public void SetShowAsAction(ShowAsAction actionEnum) { }
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		public MenuInflater(Context context) { }
		public void Inflate(int menuRes, IMenu menu)
		{
			var doc = Device.Current.Table.LoadXml("menu", menuRes);
			// Items of nested submenus go into the same flat menu, where Android puts them in a
			// submenu of their parent item.
			foreach (var e in doc.Descendants("item"))
			{
				var title = Device.Current.Table.ResolveText((string)e.Attribute(ResourceTable.A + "title"));
				menu.Add(0, Device.Current.Table.ResolveId((string)e.Attribute(ResourceTable.A + "id")), 0, title)
					.SetVisible((string)e.Attribute(ResourceTable.A + "visible") != "false");
			}
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		public LayoutInflater(Context context) { Context = context; }
		public Context Context { get; }
		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
		public View Inflate(int resource, ViewGroup root, bool attachToRoot) => new Inflater(Context).Inflate(resource, root, attachToRoot);
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		public long Duration { get; set; }
		public bool FillAfter { get; set; }
		internal virtual void Run(View v) { }
	}

	public class AlphaAnimation : Animation
	{
		readonly float _fTo;
		public AlphaAnimation(float fromAlpha, float toAlpha) { _fTo = toAlpha; }
		/// <summary>
		/// Applies the end alpha at once when FillAfter is set and ignores Duration, where Android
		/// animates over Duration.
		/// </summary>
		internal override void Run(View v) { if (FillAfter) v.Alpha = _fTo; }
	}}

namespace Android.Views.InputMethods
{
	[Flags] public enum HideSoftInputFlags { ImplicitOnly = 1 }
	[Flags] public enum ShowFlags { Forced = 2 }
	public enum ImeAction { Done = 6 }

	// There is no soft keyboard; `type` sets text directly.
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
		public bool ShowSoftInput(View view, ShowFlags flags) => true;
		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
	}
}

namespace Android.Animation
{
	public enum ValueAnimatorRepeatMode { Reverse = 2 }
	public interface ITypeEvaluator { }
	public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator { }

	// Animations are not played; the device shows the end state only where the code sets it.
	public class ValueAnimator : Java.Lang.Object
	{
		public int RepeatCount { get; set; }
		public ValueAnimatorRepeatMode RepeatMode { get; set; }
		public long Duration { get; set; }
		public ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
		public void SetEvaluator(ITypeEvaluator value) { }
		public virtual void Start() { }
	}

	public class ObjectAnimator : ValueAnimator
	{
		/// <summary>
		/// Target, property and values are ignored, so nothing changes when the animator starts,
		/// where Android sets the property through the values.
		/// </summary>
		public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) => new ObjectAnimator();
	}
}
