// Stand-in for Mono.Android's Android.Views (+ .Animations, .InputMethods) and Android.Animation: views keep their state; the device renders and taps them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using AndroidHost;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum WindowFeatures { OptionsPanel = 0, NoTitle = 1, Progress = 2, LeftIcon = 3, RightIcon = 4, IndeterminateProgress = 5, ContextMenu = 6, CustomTitle = 7, ActionBar = 8, ActionBarOverlay = 9, ActionModeOverlay = 10 }
	[Flags] public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400, ForceNotFullscreen = 0x800, Secure = 0x2000, TranslucentStatus = 0x4000000, DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }
	[Flags] public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustResize = 0x10, AdjustPan = 0x20, AdjustNothing = 0x30 }
	public enum ScrollbarStyles { InsideOverlay = 0, InsideInset = 0x1000000, OutsideOverlay = 0x2000000, OutsideInset = 0x3000000 }
	[Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }
	public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
	public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, Mask = 255 }
	public enum Keycode { Home = 3, Back = 4, Call = 5, DpadUp = 19, DpadDown = 20, Tab = 61, Space = 62, Enter = 66, Del = 67, Menu = 82, Search = 84 }
	[Flags] public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80, FillHorizontal = 7, FillVertical = 112, Fill = 119, Start = 8388611, End = 8388613 }

	public interface IViewParent { IViewParent Parent { get; } }
	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
		public int RepeatCount => 0;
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
		ViewStates _vsVisibility; Dictionary<int, Java.Lang.Object> _dTags;
		internal ViewGroup ParentGroup; internal string XmlName; internal GravityFlags LayoutGravity;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
		protected View(IntPtr javaReference, JniHandleOwnership transfer) { Context = Android.App.Application.Context; }

		public Context Context { get; }
		public virtual int Id { get; set; } = NoId;
		public virtual ViewStates Visibility { get => _vsVisibility; set => _vsVisibility = value; }
		public virtual bool Enabled { get; set; } = true;
		public bool Selected { get; set; }
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public bool HapticFeedbackEnabled { get; set; }
		public bool ScrollbarFadingEnabled { get; set; }
		public ScrollbarStyles ScrollBarStyle { get; set; }
		public float Alpha { get; set; } = 1;
		public Java.Lang.Object Tag { get; set; }
		public virtual Drawable Background { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IViewParent Parent => ParentGroup;
		public int Width => Visibility == ViewStates.Gone ? 0 : 1080;
		public int Height => Visibility == ViewStates.Gone ? 0 : 100;
		public int ScrollX { get; set; } public int ScrollY { get; set; }
		public IBinder WindowToken => new Binder();
		public bool IsFocused { get; private set; }
		public Android.Views.Animations.Animation Animation { get; private set; }

		public void SetTag(int key, Java.Lang.Object tag) => (_dTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
		public Java.Lang.Object GetTag(int key) => _dTags != null && _dTags.TryGetValue(key, out var t) ? t : null;
		public void SetBackgroundColor(Color color) { }
		public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Drawable.FromResource(resid);
		public void SetBackgroundDrawable(Drawable d) => Background = d;
		public void SetPadding(int left, int top, int right, int bottom) { }
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		public bool RequestFocus() { IsFocused = true; return true; }
		public bool RequestFocus(FocusSearchDirection direction) => RequestFocus();
		public View FocusSearch(FocusSearchDirection direction) => null;
		public bool Post(Action action) { Device.Current.Post(action); return true; }
		public bool Post(Java.Lang.IRunnable action) => Post(action.Run);
		public bool PostDelayed(Action action, long delayMillis) { Device.Current.PostDelayed(action, delayMillis); return true; }
		public bool RemoveCallbacks(Action action) { Device.Current.RemoveDelayed(action); return true; }
		public void StartAnimation(Android.Views.Animations.Animation animation) { Animation = animation; animation?.Run(this); }

		public View FindViewById(int id) => id == NoId ? null : Find(v => v.Id == id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<KeyEventArgs> KeyPress;
		public bool HasOnClickListeners => Click != null;
		internal bool HasLongClick => LongClick != null;
		internal bool HasTouch => Touch != null;
		public virtual bool PerformClick()
		{
			if (!HasOnClickListeners) return false;
			Click?.Invoke(this, EventArgs.Empty); return true;
		}
		public bool PerformLongClick()
		{
			if (LongClick == null) return false;
			var e = new LongClickEventArgs(true); LongClick(this, e); return e.Handled;
		}
		internal bool DispatchTouch(MotionEventActions action)
		{
			var me = new MotionEvent(action, Width / 2, Height / 2);
			var e = new TouchEventArgs(true, me); Touch?.Invoke(this, e); return e.Handled;
		}
		internal bool DispatchKey(Keycode code)
		{
			if (KeyPress == null) return false;
			var e = new KeyEventArgs(false, code, new KeyEvent(KeyEventActions.Down, code)); KeyPress(this, e);
			KeyPress(this, new KeyEventArgs(false, code, new KeyEvent(KeyEventActions.Up, code)));
			return e.Handled;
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
		public class LongClickEventArgs : EventArgs { public LongClickEventArgs(bool handled) { Handled = handled; } public bool Handled { get; set; } }
		public class TouchEventArgs : EventArgs { public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; } public bool Handled { get; set; } public MotionEvent Event { get; } }
		public class KeyEventArgs : EventArgs { public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; } public bool Handled { get; set; } public Keycode KeyCode { get; } public KeyEvent Event { get; } }
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> _lChildren = new List<View>();
		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int ChildCount => _lChildren.Count;
		public View GetChildAt(int index) => index >= 0 && index < _lChildren.Count ? _lChildren[index] : null;
		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			if (child.ParentGroup != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.ParentGroup = this;
			if (index < 0 || index > _lChildren.Count) _lChildren.Add(child); else _lChildren.Insert(index, child);
		}
		public void AddView(View child, LayoutParams p) { child.LayoutParameters = p; AddView(child, -1); }
		public void AddView(View child, int index, LayoutParams p) { child.LayoutParameters = p; AddView(child, index); }
		public void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));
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
			public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public MarginLayoutParams(LayoutParams source) : base(source) { }
			public int LeftMargin { get; set; } public int TopMargin { get; set; } public int RightMargin { get; set; } public int BottomMargin { get; set; }
			public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
		}
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
		public WindowManagerLayoutParams(int w, int h) : base(w, h) { }
		public WindowManagerFlags Flags { get; set; }
		public SoftInput SoftInputMode { get; set; }
	}

	public class Window : Java.Lang.Object
	{
		internal Window(Context context) { Context = context; DecorView = new Android.Widget.FrameLayout(context); }
		public Context Context { get; }
		public View DecorView { get; }
		public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
		internal void SetContentView(View view) { var d = (ViewGroup)DecorView; d.RemoveAllViews(); if (view != null) { view.ParentGroup?.RemoveView(view); d.AddView(view); } }
		public bool RequestFeature(WindowFeatures featureId) => true;
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
		public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
		public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
		public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
		public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
		public void SetBackgroundDrawable(Drawable drawable) { }
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsChecked { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(int title);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetChecked(bool isChecked);
		void SetShowAsAction(ShowAsAction actionEnum);
		IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
		IMenuItem SetActionView(View view);
	}

	public interface IMenu
	{
		IMenuItem Add(string title);
		IMenuItem Add(int titleRes);
		IMenuItem Add(Java.Lang.ICharSequence title);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem Add(int groupId, int itemId, int order, int titleRes);
		IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		void Clear();
		void RemoveItem(int id);
		bool HasVisibleItems { get; }
	}

	// The options menu the device builds from OnCreateOptionsMenu and res/menu.
	public class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<Item> Items = new List<Item>();
		public IMenuItem Add(string title) => Add(0, 0, 0, title);
		public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);
		public IMenuItem Add(Java.Lang.ICharSequence title) => Add(0, 0, 0, title?.ToString());
		public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, Device.Current.Resources.GetString(titleRes));
		public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title) => Add(groupId, itemId, order, title?.ToString());
		public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new Item { ItemId = itemId, GroupId = groupId, Order = order, Title = title }; Items.Add(i); return i; }
		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
		public IMenuItem GetItem(int index) => Items[index];
		public int Size() => Items.Count;
		public void Clear() => Items.Clear();
		public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
		public bool HasVisibleItems => Items.Any(i => i.IsVisible);

		internal class Item : Java.Lang.Object, IMenuItem
		{
			internal string Title;
			public int ItemId { get; internal set; }
			public int GroupId { get; internal set; }
			public int Order { get; internal set; }
			public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
			public bool IsVisible { get; private set; } = true;
			public bool IsEnabled { get; private set; } = true;
			public bool IsChecked { get; private set; }
			public IMenuItem SetTitle(string title) { Title = title; return this; }
			public IMenuItem SetTitle(int title) { Title = Device.Current.Resources.GetString(title); return this; }
			public IMenuItem SetIcon(int iconRes) => this;
			public IMenuItem SetIcon(Drawable icon) => this;
			public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
			public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
			public IMenuItem SetCheckable(bool checkable) => this;
			public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
			public void SetShowAsAction(ShowAsAction actionEnum) { }
			public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) => this;
			public IMenuItem SetActionView(View view) => this;
			public override string ToString() => Title;
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		public MenuInflater(Context context) { }
		public void Inflate(int menuRes, IMenu menu)
		{
			var doc = Device.Current.Table.LoadXml("menu", menuRes);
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
		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);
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
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;
		internal virtual void Run(View v)
		{
			if (AnimationEnd != null) Device.Current.PostDelayed(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this)), Duration);
		}
		public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
	}

	public class AlphaAnimation : Animation
	{
		readonly float _fTo;
		public AlphaAnimation(float fromAlpha, float toAlpha) { _fTo = toAlpha; }
		internal override void Run(View v) { if (FillAfter) v.Alpha = _fTo; base.Run(v); }
	}

}

namespace Android.Views.InputMethods
{
	[Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
	[Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
	public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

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
	public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }
	public interface ITypeEvaluator { }
	public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator { }

	// Animations are not played; the device shows the end state only where the code sets it.
	public class ValueAnimator : Java.Lang.Object
	{
		public int RepeatCount { get; set; }
		public ValueAnimatorRepeatMode RepeatMode { get; set; }
		public long Duration { get; set; }
		public virtual ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
		public void SetEvaluator(ITypeEvaluator value) { }
		public virtual void Start() { }
	}

	public class ObjectAnimator : ValueAnimator
	{
		public Java.Lang.Object Target { get; private set; }
		public string PropertyName { get; private set; }
		public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) => new ObjectAnimator { Target = target, PropertyName = propertyName };
		public override ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
	}
}
