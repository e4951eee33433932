// Stand-in for Xamarin.Forms.Core item views: CollectionView, CarouselView, ListView, IndicatorView, BindableLayout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    // The rows an item view shows: one view per item, made from the item template, kept while the item stays.
    sealed class ItemRows
    {
        readonly Element _owner;
        readonly Func<DataTemplate> _template;
        INotifyCollectionChanged _watched;
        bool _dirty = true;
        internal List<(object Item, Element View)> Rows = new List<(object, Element)>();
        internal bool Bound;
        internal event Action Changed;
        public ItemRows(Element owner, Func<DataTemplate> template) { _owner = owner; _template = template; }

        public void Source(IEnumerable items)
        {
            if (_watched != null) _watched.CollectionChanged -= OnChanged;
            _watched = items as INotifyCollectionChanged;
            if (_watched != null) _watched.CollectionChanged += OnChanged;
            Invalidate();
        }
        // An item replaced in its list gets a new row even when it is the same object, as Xamarin.Forms makes a new view for it.
        readonly HashSet<object> _replaced = new HashSet<object>(ReferenceEqualityComparer.Instance);
        void OnChanged(object s, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Replace) foreach (var o in e.OldItems) _replaced.Add(o);
            Invalidate();
        }
        public void Invalidate() { _dirty = true; Changed?.Invoke(); }
        public void Reset() { foreach (var r in Rows) _owner.RemoveKid(r.View); Rows = new List<(object, Element)>(); Invalidate(); }

        public List<(object Item, Element View)> Ensure(IEnumerable items)
        {
            if (!_dirty) return Rows;
            _dirty = false;
            var old = Rows;
            var now = new List<(object, Element)>();
            foreach (var item in (items?.Cast<object>() ?? Enumerable.Empty<object>()).ToList())
            {
                int i = _replaced.Contains(item) ? -1 : old.FindIndex(r => ReferenceEquals(r.Item, item));
                if (i >= 0) { now.Add(old[i]); old.RemoveAt(i); continue; }
                var content = _template()?.CreateContent() as Element ?? new Label { Text = item?.ToString() };
                content.BindingContext = item;
                _owner.AddKid(content);
                now.Add((item, content));
                Bound = true;
            }
            foreach (var r in old) _owner.RemoveKid(r.View);
            _replaced.Clear();
            Rows = now;
            return Rows;
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only CurrentSelection is kept here, and it holds at most one item. Xamarin.Forms also
        /// gives PreviousSelection.
        /// </summary>
        public SelectionChangedEventArgs(object currentSelection) { CurrentSelection = currentSelection == null ? new List<object>() : new List<object> { currentSelection }; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum SnapPointsType { None, Mandatory, MandatorySingle }
    public enum SnapPointsAlignment { Start, Center, End }
    public enum ItemSizingStrategy { MeasureAllItems, MeasureFirstItem }
    /// <summary>
    /// This stub has no Multiple member, which Xamarin.Forms has.
    /// </summary>
    public enum SelectionMode { None, Single }

    public interface IItemsLayout { }

    public class ItemsLayoutTypeConverter : TypeConverter
    {
        /// <summary>
        /// Any text other than the three names, including a grid name followed by a span, gives the
        /// vertical list here. A null value throws at Trim. Xamarin.Forms reads the span after a
        /// grid name and throws on text it does not know.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
            => value.Trim() == "HorizontalList" ? LinearItemsLayout.Horizontal : value.Trim() == "HorizontalGrid" ? new GridItemsLayout(ItemsLayoutOrientation.Horizontal)
            : value.Trim() == "VerticalGrid" ? new GridItemsLayout(ItemsLayoutOrientation.Vertical) : LinearItemsLayout.Vertical;
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; }
        public SnapPointsType SnapPointsType { get; set; }
        public SnapPointsAlignment SnapPointsAlignment { get; set; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical), Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal),
            CarouselDefault = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public double ItemSpacing { get; set; }
    }

    public class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }
        /// <summary>
        /// This stub does not check the span. Xamarin.Forms keeps Span as a bindable property and
        /// throws on a value below 1.
        /// </summary>
        public int Span { get; set; } = 1;
        public double VerticalItemSpacing { get; set; }
        public double HorizontalItemSpacing { get; set; }
    }

    public abstract class ItemsView : View
    {
        internal readonly ItemRows _rows;
        protected ItemsView() { _rows = new ItemRows(this, () => ItemTemplate); }
        public static readonly BindableProperty ItemsSourceProperty = BP<IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((ItemsView)b)._rows.Source((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BP<DataTemplate>(nameof(ItemTemplate), changed: (b, o, n) => ((ItemsView)b)._rows.Reset());
        public static readonly BindableProperty EmptyViewProperty = BP<object>(nameof(EmptyView), changed: Adopt);
        public static readonly BindableProperty RemainingItemsThresholdProperty = BP<int>(nameof(RemainingItemsThreshold), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BP<ICommand>(nameof(RemainingItemsThresholdReachedCommand));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP<ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP<ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;


        // Rows are made when shown; each time their number changes or new items get rows the list reports a scroll, as Android does
        // after a layout: over all of them, or, in a horizontal list (a phone shows one card of it at a time), over the centred card,
        // the one last scrolled to.
        int _shown = -1, _scrolledTo;
        internal List<(object Item, Element View)> Rows()
        {
            var rows = _rows.Ensure(ItemsSource);
            if (rows.Count != _shown || _rows.Bound)
            {
                _shown = rows.Count;
                _rows.Bound = false;
                if (rows.Count > 0) UiThread.Post(() =>
                {
                    int c = Math.Min(_scrolledTo, _shown - 1);
                    Scrolled?.Invoke(this, (this as StructuredItemsView)?.ItemsLayout is LinearItemsLayout l && l.Orientation == ItemsLayoutOrientation.Horizontal
                        ? new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = c, CenterItemIndex = c, LastVisibleItemIndex = c }
                        : new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = 0, CenterItemIndex = _shown / 2, LastVisibleItemIndex = _shown - 1 });
                });
            }
            return rows;
        }

        /// <summary>
        /// Only the index is stored, floored at 0, for the next Scrolled report made by Rows. The
        /// group, position and animate arguments are ignored. Xamarin.Forms scrolls the view and
        /// raises ScrollToRequested.
        /// </summary>
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { _scrolledTo = Math.Max(0, index); }
        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
            => ScrollTo(ItemsSource?.Cast<object>().ToList().IndexOf(item) ?? 0);
        internal virtual void PickRow(int index) { }

        // The row of the selected item goes to the Selected visual state, the others to Normal.
        internal void ShowSelected(object item)
        {
            foreach (var r in _rows.Rows)
                if (((r.View as ViewCell)?.View ?? r.View) is VisualElement ve)
                    VisualStateManager.GoToState(ve, Equals(r.Item, item) ? VisualStateManager.CommonStates.Selected : VisualStateManager.CommonStates.Normal);
        }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = BP<object>(nameof(Header), changed: Adopt);
        public static readonly BindableProperty FooterProperty = BP<object>(nameof(Footer), changed: Adopt);
        public static readonly BindableProperty ItemsLayoutProperty = BP<IItemsLayout>(nameof(ItemsLayout), LinearItemsLayout.Vertical);
        public static readonly BindableProperty ItemSizingStrategyProperty = BP<ItemSizingStrategy>(nameof(ItemSizingStrategy));
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        [TypeConverter(typeof(ItemsLayoutTypeConverter))]
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BP<SelectionMode>(nameof(SelectionMode));
        public static readonly BindableProperty SelectedItemProperty = BP<object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) => ((SelectableItemsView)b).SelectedChanged(n));
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void SelectedChanged(object now)
        {
            ShowSelected(now);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(now));
        }
        internal override void PickRow(int index)
        {
            if (SelectionMode == SelectionMode.None) return;
            var item = Rows()[index].Item;
            if (Equals(SelectedItem, item)) SelectedChanged(item); else SelectedItem = item;
        }
    }

    public class CollectionView : SelectableItemsView { }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BP<int>(nameof(Position), 0, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).Moved((int)n));
        public static readonly BindableProperty CurrentItemProperty = BP<object>(nameof(CurrentItem), null, BindingMode.TwoWay);
        public static readonly BindableProperty IndicatorViewProperty = BP<IndicatorView>(nameof(IndicatorView), changed: (b, o, n) => { if (n is IndicatorView i) i.SetBinding(IndicatorView.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: b)); });
        public static readonly BindableProperty ItemsLayoutProperty = BP<LinearItemsLayout>(nameof(ItemsLayout), LinearItemsLayout.CarouselDefault);
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public IndicatorView IndicatorView { get => (IndicatorView)GetValue(IndicatorViewProperty); set => SetValue(IndicatorViewProperty, value); }
        public LinearItemsLayout ItemsLayout { get => (LinearItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        void Moved(int n)
        {
            var rows = Rows();
            CurrentItem = n >= 0 && n < rows.Count ? rows[n].Item : null;
            if (IndicatorView != null) IndicatorView.Position = n;
        }
        internal override void PickRow(int index) => Position = index;
    }

    public class IndicatorView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP<IEnumerable>(nameof(ItemsSource));
        public static readonly BindableProperty PositionProperty = BP<int>(nameof(Position), 0, BindingMode.TwoWay);
        public static readonly BindableProperty IndicatorColorProperty = BP<Color>(nameof(IndicatorColor));
        public static readonly BindableProperty SelectedIndicatorColorProperty = BP<Color>(nameof(SelectedIndicatorColor));
        public static readonly BindableProperty MaximumVisibleProperty = BP<int>(nameof(MaximumVisible), int.MaxValue);
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
        public int MaximumVisible { get => (int)GetValue(MaximumVisibleProperty); set => SetValue(MaximumVisibleProperty, value); }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the item is carried here. Xamarin.Forms also gives the item's group and its index.
        /// </summary>
        public ItemTappedEventArgs(object item) { Item = item; }
        public object Item { get; }
    }

    public class ListView : ItemsView
    {
        public ListView() { }
        public static readonly BindableProperty SelectedItemProperty = BP<object>(nameof(SelectedItem), null, BindingMode.OneWayToSource, (b, o, n) => ((ListView)b).ShowSelected(n));
        public static readonly BindableProperty HeaderProperty = BP<object>(nameof(Header), changed: Adopt);
        public static readonly BindableProperty FooterProperty = BP<object>(nameof(Footer), changed: Adopt);
        public static readonly BindableProperty RowHeightProperty = BP<int>(nameof(RowHeight), -1);
        public static readonly BindableProperty SeparatorColorProperty = BP<Color>(nameof(SeparatorColor));
        public static readonly BindableProperty SeparatorVisibilityProperty = BP<SeparatorVisibility>(nameof(SeparatorVisibility));
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        internal override void PickRow(int index)
        {
            var item = Rows()[index].Item;
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        }
    }

    public static class BindableLayout
    {
        sealed class State { public ItemRows Rows; }
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<BindableObject, State> _states = new System.Runtime.CompilerServices.ConditionalWeakTable<BindableObject, State>();

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null, propertyChanged: (b, o, n) => Rows(b)?.Source((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null, propertyChanged: (b, o, n) => Rows(b)?.Reset());

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);

        // The layout's children are the item views, made again whenever the items change.
        static ItemRows Rows(BindableObject b)
        {
            if (!(b is Layout<View> layout)) return null;
            return _states.GetValue(b, x =>
            {
                var st = new State { Rows = new ItemRows(layout, () => GetItemTemplate(b)) };
                st.Rows.Changed += () => { if (UiThread.IsMain) Fill(layout, st); else UiThread.Post(() => Fill(layout, st)); };
                return st;
            }).Rows;
        }

        static void Fill(Layout<View> layout, State st)
        {
            var views = st.Rows.Ensure(GetItemsSource(layout)).Select(r => r.View is ViewCell vc ? vc.View : r.View as View).Where(v => v != null).ToList();
            if (layout.Children.SequenceEqual(views)) return;
            layout.Children.Clear();
            foreach (var v in views) layout.Children.Add(v);
        }
    }
}
