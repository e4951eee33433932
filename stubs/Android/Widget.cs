// Stand-in for Mono.Android's Android.Widget: widgets keep their state (text, checked, adapter, selection) and the device renders and drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using AndroidHost;
using Regex = System.Text.RegularExpressions.Regex;
using RegexOptions = System.Text.RegularExpressions.RegexOptions;

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		string _sText;
		public Toast(Context context) { }
		/// <summary>
		/// The duration is dropped here, since Show passes only the text to the device, whereas
		/// Android keeps a Long toast on screen longer than a Short one.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { _sText = text };
		public void Show() => Device.Current.ShowToast(_sText);
	}

	public class TextView : View
	{
		string _sText = ""; Java.Lang.ICharSequence _csFormatted;
		internal List<KeyValuePair<string, string>> Links;
		public TextView(Context context) : base(context) { }

		public virtual string Text { get => _sText; set => SetTextCore(value, null); }
		public Java.Lang.ICharSequence TextFormatted { get => _csFormatted ?? new Java.Lang.String(_sText); set => SetTextCore(value?.ToString(), value); }
		public string Hint { get; set; }
		public IMovementMethod MovementMethod { get; set; }

		void SetTextCore(string value, Java.Lang.ICharSequence formatted)
		{
			var before = _sText;
			_sText = value ?? ""; _csFormatted = formatted; Links = (formatted as SpannedString)?.Links;
			if (before != _sText) TextChanged?.Invoke(this, new TextChangedEventArgs());
		}
		public void SetText(int resid) => Text = Context.GetString(resid);
		/// <summary>
		/// This setter and the next four have empty bodies, so text colour, typeface, compound
		/// drawables, highlight colour and select-all-on-focus are not kept. Android applies each
		/// of them to the view.
		/// </summary>
		public void SetTextColor(Color color) { }
		public void SetTypeface(Typeface tf, TypefaceStyle style) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
		public void SetHighlightColor(Color color) { }
		public void SetSelectAllOnFocus(bool selectAllOnFocus) { }

		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;
		internal bool DispatchEditorAction(ImeAction action)
		{
			if (EditorAction == null) return false;
			var e = new EditorActionEventArgs(action); EditorAction(this, e); return e.Handled;
		}
		internal override string ScreenText => _sText;
		internal override IEnumerable<string> ScreenFlags()
		{
			if (string.IsNullOrEmpty(_sText) && !string.IsNullOrEmpty(Hint)) yield return "hint: " + Hint;
			if (Links != null && Links.Count > 0 && MovementMethod != null) yield return "links: " + string.Join(" ", Links.Select(l => l.Value));
			foreach (var f in base.ScreenFlags()) yield return f;
		}
		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
			public bool Handled { get; set; } public ImeAction ActionId { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class AutoCompleteTextView : EditText
	{
		internal bool PopupShowing;
		public AutoCompleteTextView(Context context) : base(context) { }
		public IListAdapter Adapter { get; set; }
		public int Threshold { get; set; } = 2;
		public void DismissDropDown() => PopupShowing = false;
		public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
		public override string Text
		{
			get => base.Text;
			set
			{
				base.Text = value;
				if (!IsFocused && !Device.Current.Typing) return;
				// The filter runs at once on the calling thread, and the popup state is set right
				// after it. Android's Filter.filter works on a background thread and shows its
				// results later.
				if (Adapter is IFilterable f && (value ?? "").Length >= Threshold) { f.Filter.DoFilter(value); PopupShowing = Adapter.Count > 0; }
				else PopupShowing = false;
			}
		}
		internal bool PickItem(int position)
		{
			if (Adapter == null || position < 0 || position >= Adapter.Count) return false;
			base.Text = Adapter.GetItem(position)?.ToString();
			PopupShowing = false;
			// The event gets null for both parent and view, whereas Android passes the popup's
			// list and the tapped row.
			ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, null, position, Adapter.GetItemId(position)));
			return true;
		}
		internal override void RenderChildren(ScreenWriter w, int depth)
		{
			if (!PopupShowing || Adapter == null) return;
			for (int i = 0; i < Adapter.Count && i < AdapterView.MaxRows; i++) { w.RowPrefix = "[" + i + "]"; w.Line(depth, "Item", null, Adapter.GetItem(i)?.ToString()); }
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public abstract class CompoundButton : Button
	{
		bool _bChecked;
		protected CompoundButton(Context context) : base(context) { }
		public virtual bool Checked
		{
			get => _bChecked;
			set { if (_bChecked == value) return; _bChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
		}
		public virtual void Toggle() => Checked = !Checked;
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		public override bool PerformClick() { Toggle(); base.PerformClick(); return true; }
		internal override IEnumerable<string> ScreenFlags() => new[] { _bChecked ? "checked" : "unchecked" }.Concat(base.ScreenFlags());
		public class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; } public bool IsChecked { get; } }
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public Drawable Drawable { get; private set; }
		internal string ImageUrl;
		public void SetImageResource(int resId) { Drawable = resId == 0 ? null : Drawable.FromResource(resId); ImageUrl = null; }
		public void SetImageDrawable(Drawable drawable) { Drawable = drawable; ImageUrl = null; }
		public void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); ImageUrl = null; }
		/// <summary>
		/// The scale type is ignored here, unlike Android, which uses it to fit the drawable into
		/// the view. The ScaleType class below also offers only two of Android's values.
		/// </summary>
		public void SetScaleType(ScaleType scaleType) { }
		internal override IEnumerable<string> ScreenFlags()
		{
			var src = ImageUrl ?? Drawable?.ToString();
			if (src != null) yield return "image: " + src;
			foreach (var f in base.ScreenFlags()) yield return f;
		}
		public sealed class ScaleType : Java.Lang.Object { ScaleType() { } public static readonly ScaleType CenterCrop = new ScaleType(), FitCenter = new ScaleType(); }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
	}

	public class RatingBar : ProgressBar
	{
		public RatingBar(Context context) : base(context) { }
		public float Rating { get; set; }
		public float StepSize { get; set; } = 0.5f;
		public bool IsIndicator { get; set; }
		internal override string ScreenText => Rating.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public new class LayoutParams : ViewGroup.LayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public new class LayoutParams : ViewGroup.LayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
	}
	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		int GetItemViewType(int position);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}
	public interface IListAdapter : IAdapter { }
	public interface ISpinnerAdapter : IAdapter { View GetDropDownView(int position, View convertView, ViewGroup parent); }
	public interface IFilterable { Filter Filter { get; } }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly List<DataSetObserver> _lObservers = new List<DataSetObserver>();
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
		public virtual int GetItemViewType(int position) => 0;
		public virtual int ViewTypeCount => 1;
		public virtual bool AreAllItemsEnabled() => true;
		public virtual bool IsEnabled(int position) => true;
		public void RegisterDataSetObserver(DataSetObserver observer) { if (!_lObservers.Contains(observer)) _lObservers.Add(observer); }
		public void UnregisterDataSetObserver(DataSetObserver observer) => _lObservers.Remove(observer);
		public virtual void NotifyDataSetChanged() { foreach (var o in _lObservers.ToList()) o.OnChanged(); }
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
	}

	public abstract class Filter : Java.Lang.Object { internal abstract void DoFilter(string constraint); }

	public class ArrayAdapter : BaseAdapter, IFilterable
	{
		readonly Context _cContext; readonly int _iResource, _iTextViewId; int _iDropDownResource;
		internal readonly List<object> Items; List<object> _lShown;
		public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new object[0]) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
		{
			_cContext = context; _iResource = _iDropDownResource = resource; _iTextViewId = textViewResourceId;
			Items = objects.Cast<object>().Select(o => o is Java.Lang.Object j ? Java.Lang.Object.Unwrap(j) : o).ToList();
		}
		IList<object> Shown => _lShown ?? Items;
		public override int Count => Shown.Count;
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(Shown[position]);
		public override long GetItemId(int position) => position;
		public override View GetView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, _iResource);
		public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, _iDropDownResource);
		View Bind(int position, View convertView, ViewGroup parent, int resource)
		{
			var v = convertView ?? new LayoutInflater(_cContext).Inflate(resource, parent, false);
			var tv = (_iTextViewId != 0 ? v.FindViewById(_iTextViewId) : v as TextView ?? v.FindViewById(Android.Resource.Id.Text1)) as TextView;
			if (tv != null) tv.Text = Shown[position]?.ToString();
			return v;
		}
		public void SetDropDownViewResource(int resource) => _iDropDownResource = resource;
		public void Add(Java.Lang.Object item) { Items.Add(Java.Lang.Object.Unwrap(item)); _lShown = null; NotifyDataSetChanged(); }
		public int GetPosition(Java.Lang.Object item) { var o = Java.Lang.Object.Unwrap(item); for (int i = 0; i < Shown.Count; i++) if (Equals(Shown[i], o)) return i; return -1; }
		public Filter Filter => new ArrayFilter(this);
		public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) => new ArrayAdapter(context, textViewResId, 0, context.Resources.GetStringArray(textArrayResId));

		// Like Android's ArrayFilter: items whose text, or one of its words, starts with the typed prefix.
		class ArrayFilter : Filter
		{
			readonly ArrayAdapter _aaAdapter; public ArrayFilter(ArrayAdapter a) { _aaAdapter = a; }
			internal override void DoFilter(string constraint)
			{
				var p = (constraint ?? "").ToLowerInvariant();
				_aaAdapter._lShown = p.Length == 0 ? null : _aaAdapter.Items.Where(o => { var s = (o?.ToString() ?? "").ToLowerInvariant(); return s.StartsWith(p) || s.Split(' ').Any(w => w.StartsWith(p)); }).ToList();
				_aaAdapter.NotifyDataSetChanged();
			}
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int resource) : base(context, resource) { }
		public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, (IList)objects.ToList()) { }
		public void Add(T item) => base.Add(Java.Lang.Object.Wrap(item));
	}

	public abstract class AdapterView : ViewGroup
	{
		internal const int MaxRows = 100;
		readonly Observer _oObserver; bool _bDirty = true; View _vEmpty; int _iNotified = -1;
		readonly Dictionary<View, int> _dRows = new Dictionary<View, int>(); readonly List<int> _lTypes = new List<int>();
		protected AdapterView(Context context) : base(context) { _oObserver = new Observer(this); }
		internal abstract IAdapter RawAdapter { get; }
		internal void AdapterChanged(IAdapter old, IAdapter now)
		{
			old?.UnregisterDataSetObserver(_oObserver); now?.RegisterDataSetObserver(_oObserver);
			RemoveAllViews(); _dRows.Clear(); _lTypes.Clear();
			SelectedItemPosition = _iNotified = -1;
			DataChanged();
		}
		// A spinner with items has one selected (the first until the user picks another).
		void DataChanged()
		{
			_bDirty = true;
			if (this is AbsSpinner && SelectedItemPosition < 0 && Count > 0) SelectedItemPosition = 0;
			NotifySelection(); UpdateEmpty();
		}
		class Observer : DataSetObserver
		{
			readonly AdapterView _avView; public Observer(AdapterView v) { _avView = v; }
			public override void OnChanged() => _avView.DataChanged();
		}
		void UpdateEmpty() { if (_vEmpty == null) return; bool empty = Count == 0; _vEmpty.Visibility = empty ? ViewStates.Visible : ViewStates.Gone; base.Visibility = empty ? ViewStates.Gone : ViewStates.Visible; }
		public View EmptyView { get => _vEmpty; set { _vEmpty = value; UpdateEmpty(); } }
		public int Count => RawAdapter?.Count ?? 0;
		public int SelectedItemPosition { get; internal set; } = -1;
		public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? RawAdapter.GetItem(SelectedItemPosition) : null;
		public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter?.GetItem(position);
		public long GetItemIdAtPosition(int position) => RawAdapter?.GetItemId(position) ?? long.MinValue;
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null) return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id)); return true;
		}
		internal bool PerformItemLongClick(View view, int position)
		{
			if (ItemLongClick == null) return false;
			var e = new ItemLongClickEventArgs(true, this, view, position, RawAdapter.GetItemId(position)); ItemLongClick(this, e); return true;
		}
		internal void NotifySelection() => Device.Current?.Post(() =>
		{
			if (SelectedItemPosition == _iNotified) return;
			_iNotified = SelectedItemPosition;
			if (SelectedItemPosition < 0) return;
			var e = new ItemSelectedEventArgs(this, GetRow(SelectedItemPosition), SelectedItemPosition, RawAdapter.GetItemId(SelectedItemPosition));
			ItemSelected?.Invoke(this, e);
		});

		// Rows come from the adapter's GetView (views of the same type recycled), as a layout pass would.
		internal void Populate()
		{
			if (!_bDirty) return;
			_bDirty = false; var a = RawAdapter;
			var old = Children.ToList(); var types = _lTypes.ToList(); RemoveAllViews(); _dRows.Clear(); _lTypes.Clear();
			if (a == null) return;
			for (int i = 0; i < a.Count && i < MaxRows; i++)
			{
				int t = a.GetItemViewType(i);
				var v = RowView(a, i, i < old.Count && types[i] == t ? old[i] : null);
				if (v == null) continue;
				v.ParentGroup?.RemoveView(v); AddView(v); _dRows[v] = i; _lTypes.Add(t);
			}
		}
		internal virtual View RowView(IAdapter a, int position, View convertView) => a.GetView(position, convertView, this);
		internal View GetRow(int position)
		{
			Populate();
			foreach (var kv in _dRows) if (kv.Value == position) return kv.Key;
			return position >= 0 && position < Count ? RowView(RawAdapter, position, null) : null;
		}
		internal bool IsRow(View v, out int position) => _dRows.TryGetValue(v, out position);
		internal override IEnumerable<View> VisibleChildren { get { Populate(); return base.VisibleChildren; } }
		internal virtual bool RowChecked(int position) => false;
		internal override bool ShowsLine => true;
		internal override void RenderChildren(ScreenWriter w, int depth)
		{
			foreach (var v in VisibleChildren.ToList())
			{
				if (!_dRows.TryGetValue(v, out int p)) continue;
				w.RowPrefix = "[" + p + "]" + (p == SelectedItemPosition && this is AbsSpinner ? " [selected]" : "") + (RowChecked(p) ? " [checked]" : "");
				w.InRow = true; v.Render(w, depth); w.InRow = false;
				if (w.RowPrefix != null) w.Line(depth, "Row", null, null);
			}
			if (Count > MaxRows) w.Line(depth, "...", null, (Count - MaxRows) + " more rows");
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
		}
		public class ItemLongClickEventArgs : ItemClickEventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
			public bool Handled { get; set; }
		}
		public class ItemSelectedEventArgs : ItemClickEventArgs { public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { } }
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		T _tAdapter;
		protected AdapterView(Context context) : base(context) { }
		public virtual T Adapter { get => _tAdapter; set { var old = _tAdapter; _tAdapter = value; AdapterChanged(old, value); } }
		internal override IAdapter RawAdapter => _tAdapter;
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		int _iChecked = -1;
		protected AbsListView(Context context) : base(context) { }
		// No list of the apps sets a choice mode; the one checked row is what SetItemChecked marks last.
		public void SetItemChecked(int position, bool value) => _iChecked = value ? position : -1;
		internal override bool RowChecked(int position) => position == _iChecked;
		public void SetSelection(int position) => SelectedItemPosition = position;
		/// <summary>
		/// This is empty here, while Android's RefreshDrawableState recomputes the view's drawable
		/// state.
		/// </summary>
		public void RefreshDrawableState() { }
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
	}

	public class GridView : AbsListView
	{
		public GridView(Context context) : base(context) { }
	}

	public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
	{
		protected AbsSpinner(Context context) : base(context) { }
		public void SetSelection(int position) { if (position < 0 || position >= Count) return; SelectedItemPosition = position; NotifySelection(); }
		internal override string ScreenText => SelectedItemPosition < 0 ? null : Android.Views.View.TextsOf(GetRow(SelectedItemPosition)).FirstOrDefault();
	}

	public class Spinner : AbsSpinner
	{
		public Spinner(Context context) : base(context) { }
		/// <summary>
		/// Every row comes from GetDropDownView, including the one that ScreenText reads for the
		/// selected item. An Android spinner draws its closed, selected item with GetView and uses
		/// GetDropDownView only for the open drop-down list.
		/// </summary>
		internal override View RowView(IAdapter a, int position, View convertView) => ((ISpinnerAdapter)a).GetDropDownView(position, convertView, this);
	}

	public class Gallery : AbsSpinner
	{
		public Gallery(Context context) : base(context) { }
		public override bool PerformItemClick(View view, int position, long id) { SetSelection(position); return base.PerformItemClick(view, position, id); }
	}

}

namespace Android.Text
{
	public interface ISpanned : Java.Lang.ICharSequence { }

	public class SpannedString : Java.Lang.String, ISpanned
	{
		internal readonly List<KeyValuePair<string, string>> Links;
		internal SpannedString(string text, List<KeyValuePair<string, string>> links) : base(text) { Links = links; }
	}

	public class TextChangedEventArgs : EventArgs { }

	// Turns the HTML into its text (line breaks for <br> and paragraphs) and keeps the <a href> links.
	public static class Html
	{
		/// <summary>
		/// Only the plain text and the links come back, so tags such as b or i leave no styling.
		/// Android's FromHtml keeps such formatting as spans.
		/// </summary>
		public static ISpanned FromHtml(string source)
		{
			var links = new List<KeyValuePair<string, string>>();
			var t = source ?? "";
			t = Regex.Replace(t, @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", m =>
			{
				var text = Regex.Replace(m.Groups[2].Value, "<[^>]+>", "");
				links.Add(new KeyValuePair<string, string>(System.Net.WebUtility.HtmlDecode(text).Trim(), System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)));
				return text;
			}, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			t = Regex.Replace(t, @"\s+", " ");
			t = Regex.Replace(t, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			t = Regex.Replace(t, @"</?(p|div|h\d)(\s[^>]*)?>", "\n\n", RegexOptions.IgnoreCase);
			t = Regex.Replace(t, @"<li[^>]*>", "\n• ", RegexOptions.IgnoreCase);
			t = Regex.Replace(t, "<[^>]+>", "");
			t = Regex.Replace(System.Net.WebUtility.HtmlDecode(t), @" *\n *", "\n");
			t = Regex.Replace(t, @"\n{3,}", "\n\n").Trim();
			return new SpannedString(t, links);
		}
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod { }
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod { public static IMovementMethod Instance { get; } = new LinkMovementMethod(); }
}

namespace Android.Text.Util
{
	[Flags] public enum MatchOptions { PhoneNumbers = 4 }

	// Marks the phone numbers in a TextView's text as links (the apps ask for no other kind).
	public static class Linkify
	{
		/// <summary>
		/// The mask is ignored and only phone numbers are matched. The links are stored as text and
		/// tel pairs rather than spans. Android's AddLinks also finds web and e-mail addresses when
		/// the mask asks for them.
		/// </summary>
		public static bool AddLinks(Android.Widget.TextView text, MatchOptions mask)
		{
			var links = Regex.Matches(text.Text, @"(\+?\d[\d\-\. ()]{5,}\d)")
				.Select(m => new KeyValuePair<string, string>(m.Value, "tel:" + new string(m.Value.Where(c => char.IsDigit(c) || c == '+').ToArray()))).ToList();
			if (links.Count == 0) return false;
			text.Links = (text.Links ?? new List<KeyValuePair<string, string>>()).Concat(links).ToList();
			text.MovementMethod ??= Android.Text.Method.LinkMovementMethod.Instance;
			return true;
		}
	}
}
