// Stand-in for Xamarin.Forms.Core visual elements, layouts and controls: they keep their state; the platform shows them as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    // A list that tells its owner about items coming and going (children, triggers, behaviors, gestures...).
    class ElementList<T> : ObservableCollection<T>
    {
        readonly Action<T> _added, _removed;
        public ElementList(Action<T> added, Action<T> removed) { _added = added; _removed = removed; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _added?.Invoke(item); }
        protected override void RemoveItem(int index) { var o = this[index]; base.RemoveItem(index); _removed?.Invoke(o); }
        protected override void SetItem(int index, T item) { var o = this[index]; base.SetItem(index, item); _removed?.Invoke(o); _added?.Invoke(item); }
        protected override void ClearItems() { var all = this.ToList(); base.ClearItems(); foreach (var o in all) _removed?.Invoke(o); }
    }

    public class FocusEventArgs : EventArgs { }

    public class NavigableElement : Element
    {
        public INavigation Navigation => NavigationProxy.For(this);
        public static readonly BindableProperty StyleProperty = BP<Style>(nameof(Style), changed: (b, o, n) => ((NavigableElement)b).StyleChanged((Style)o, (Style)n));
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        internal Style _implicitStyle;

        void StyleChanged(Style old, Style now)
        {
            (old ?? _implicitStyle)?.Unapply(this);
            (now ?? _implicitStyle)?.Apply(this);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (_implicitStyle == null && Parent != null && ResourceLookup.TryFind(Parent, GetType().FullName, out var s) && s is Style st)
            {
                _implicitStyle = st;
                if (Style == null) st.Apply(this);
            }
        }
    }

    public class VisualElement : NavigableElement, IResourcesProvider, IAnimatable
    {
        ResourceDictionary _resources;
        public static readonly BindableProperty BackgroundColorProperty = BP<Color>(nameof(BackgroundColor));
        public static readonly BindableProperty BackgroundProperty = BP<Brush>(nameof(Background));
        public static readonly BindableProperty IsVisibleProperty = BP<bool>(nameof(IsVisible), true);
        public static readonly BindableProperty IsEnabledProperty = BP<bool>(nameof(IsEnabled), true, changed: (b, o, n) => VisualStateManager.GoToState((VisualElement)b, (bool)n ? "Normal" : "Disabled"));
        public static readonly BindableProperty OpacityProperty = BP<double>(nameof(Opacity), 1.0);
        public static readonly BindableProperty WidthRequestProperty = BP<double>(nameof(WidthRequest), -1.0);
        public static readonly BindableProperty HeightRequestProperty = BP<double>(nameof(HeightRequest), -1.0);
        public static readonly BindableProperty MinimumWidthRequestProperty = BP<double>(nameof(MinimumWidthRequest), -1.0);
        public static readonly BindableProperty MinimumHeightRequestProperty = BP<double>(nameof(MinimumHeightRequest), -1.0);
        public static readonly BindableProperty ScaleProperty = BP<double>(nameof(Scale), 1.0);
        public static readonly BindableProperty RotationProperty = BP<double>(nameof(Rotation));
        public static readonly BindableProperty VisualProperty = BP<IVisual>(nameof(Visual), VisualMarker.MatchParent);
        public static readonly BindableProperty WidthProperty = BP<double>(nameof(Width), -1.0);
        public static readonly BindableProperty HeightProperty = BP<double>(nameof(Height), -1.0);
        public static readonly BindableProperty TabIndexProperty = BP<int>(nameof(TabIndex));
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        [TypeConverter(typeof(VisualTypeConverter))]
        public IVisual Visual { get => (IVisual)GetValue(VisualProperty); set => SetValue(VisualProperty, value); }
        /// <summary>
        /// Width and Height are read-only here as in Xamarin.Forms, but nothing in this file
        /// assigns WidthProperty or HeightProperty, so they stay at -1. In Xamarin.Forms each
        /// layout pass sets them to the element's arranged size.
        /// </summary>
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public int TabIndex { get => (int)GetValue(TabIndexProperty); set => SetValue(TabIndexProperty, value); }

        public event EventHandler<FocusEventArgs> Focused;

        public bool IsResourcesCreated => _resources != null;
        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }

        IList<TriggerBase> _triggers;
        IList<Behavior> _behaviors;
        public IList<TriggerBase> Triggers => _triggers ?? (_triggers = new ElementList<TriggerBase>(t => t.AttachTo(this), t => t.DetachFrom(this)));
        public IList<Behavior> Behaviors => _behaviors ?? (_behaviors = new ElementList<Behavior>(b => ((IAttachedObject)b).AttachTo(this), b => ((IAttachedObject)b).DetachFrom(this)));

        /// <summary>
        /// Focus always raises Focused and returns true in this stub, unlike Xamarin.Forms, where
        /// Focus asks the platform renderer for focus, returns false when focus is not gained, and
        /// Focused fires only once the native control actually takes focus.
        /// </summary>
        public bool Focus()
        {
            Focused?.Invoke(this, new FocusEventArgs());
            return true;
        }

        /// <summary>
        /// Unfocus does nothing in this stub, unlike Xamarin.Forms, which asks the renderer to drop
        /// focus and raises Unfocused when it does.
        /// </summary>
        public void Unfocus() { }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BP<Thickness>(nameof(Margin));
        public static readonly BindableProperty HorizontalOptionsProperty = BP<LayoutOptions>(nameof(HorizontalOptions), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BP<LayoutOptions>(nameof(VerticalOptions), LayoutOptions.Fill);
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        IList<IGestureRecognizer> _gestures;
        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = new ElementList<IGestureRecognizer>(g => AddKid(g as Element), g => RemoveKid(g as Element)));
        internal bool HasGestures => _gestures != null && _gestures.Count > 0;
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BP<Thickness>(nameof(Padding));
        public static readonly BindableProperty IsClippedToBoundsProperty = BP<bool>(nameof(IsClippedToBounds));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        ElementList<T> _children;
        public IList<T> Children => _children ?? (_children = MakeChildren());
        internal virtual ElementList<T> MakeChildren() => new ElementList<T>(AddKid, RemoveKid);
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BP<StackOrientation>(nameof(Orientation));
        public static readonly BindableProperty SpacingProperty = BP<double>(nameof(Spacing), 6.0);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BP<GridLength>(nameof(Height), GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BP<GridLength>(nameof(Width), GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    [TypeConverter(typeof(RowDefinitionCollectionTypeConverter))]
    public sealed class RowDefinitionCollection : ObservableCollection<RowDefinition> { }
    [TypeConverter(typeof(ColumnDefinitionCollectionTypeConverter))]
    public sealed class ColumnDefinitionCollection : ObservableCollection<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BP<double>(nameof(RowSpacing), 6.0);
        public static readonly BindableProperty ColumnSpacingProperty = BP<double>(nameof(ColumnSpacing), 6.0);
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null, defaultValueCreator: b => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null, defaultValueCreator: b => new ColumnDefinitionCollection());
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
        public new IGridList<View> Children => (IGridList<View>)base.Children;
        internal override ElementList<View> MakeChildren() => new GridList(this);

        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
        }

        sealed class GridList : ElementList<View>, IGridList<View>
        {
            public GridList(Grid g) : base(g.AddKid, g.RemoveKid) { }
            public void Add(View view, int left, int top) { SetColumn(view, left); SetRow(view, top); Add(view); }
        }
    }

    [Flags] public enum AbsoluteLayoutFlags { None = 0, PositionProportional = 3, All = -1 }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
        public static void SetLayoutBounds(BindableObject b, Rectangle bounds) => b.SetValue(LayoutBoundsProperty, bounds);
        public static void SetLayoutFlags(BindableObject b, AbsoluteLayoutFlags flags) => b.SetValue(LayoutFlagsProperty, flags);
    }

    // {ConstraintExpression} in the XAML; nothing lays views out here.
    public sealed class Constraint
    {
        /// <summary>
        /// The size argument is dropped, so every Constraint made here is the same empty object. In
        /// Xamarin.Forms, Constraint.Constant returns a constraint that yields that size during
        /// layout.
        /// </summary>
        public static Constraint Constant(double size) => new Constraint();
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);
    }

    public enum FlexDirection { Row }
    public enum FlexJustify { Start, SpaceBetween, SpaceEvenly }
    public enum FlexAlignItems { Stretch, Center }

    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty DirectionProperty = BP<FlexDirection>(nameof(Direction), FlexDirection.Row);
        public static readonly BindableProperty JustifyContentProperty = BP<FlexJustify>(nameof(JustifyContent), FlexJustify.Start);
        public static readonly BindableProperty AlignItemsProperty = BP<FlexAlignItems>(nameof(AlignItems));
        public FlexDirection Direction { get => (FlexDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
        public FlexJustify JustifyContent { get => (FlexJustify)GetValue(JustifyContentProperty); set => SetValue(JustifyContentProperty, value); }
        public FlexAlignItems AlignItems { get => (FlexAlignItems)GetValue(AlignItemsProperty); set => SetValue(AlignItemsProperty, value); }
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP<View>(nameof(Content), changed: Adopt);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BP<Color>(nameof(BorderColor));
        public static readonly BindableProperty CornerRadiusProperty = BP<float>(nameof(CornerRadius), -1f);
        public static readonly BindableProperty HasShadowProperty = BP<bool>(nameof(HasShadow), true);
        public Frame() { Padding = 20; }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP<View>(nameof(Content), changed: Adopt);
        public static readonly BindableProperty OrientationProperty = BP<ScrollOrientation>(nameof(Orientation));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP<ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP<ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        /// <summary>
        /// ScrollToAsync returns an already completed task without moving anything or raising
        /// Scrolled, unlike Xamarin.Forms, which scrolls the native view, optionally animated, and
        /// completes the task when the scroll ends.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated) => Task.CompletedTask;
    }

    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BP<bool>(nameof(IsRefreshing), false, BindingMode.TwoWay,
            (b, o, n) => { if ((bool)n) ((RefreshView)b).StartRefresh(); });
        public static readonly BindableProperty CommandProperty = BP<ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP<object>(nameof(CommandParameter));
        public static readonly BindableProperty RefreshColorProperty = BP<Color>(nameof(RefreshColor));
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }
        public event EventHandler Refreshing;
        void StartRefresh()
        {
            Refreshing?.Invoke(this, EventArgs.Empty);
            Command.Run(CommandParameter);
        }
    }

    // Text properties shared by labels, buttons, entries and spans.
    static class TextProps
    {
        public static readonly BindableProperty TextProperty = BindableObject.BP<string>("Text");
        public static readonly BindableProperty TextColorProperty = BindableObject.BP<Color>("TextColor");
        public static readonly BindableProperty FontSizeProperty = BindableObject.BP<double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BindableObject.BP<FontAttributes>("FontAttributes");
        public static readonly BindableProperty FontFamilyProperty = BindableObject.BP<string>("FontFamily");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableObject.BP<TextAlignment>("HorizontalTextAlignment");
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableObject.BP<TextAlignment>("VerticalTextAlignment");
        public static readonly BindableProperty TextDecorationsProperty = BindableObject.BP<TextDecorations>("TextDecorations");
        public static readonly BindableProperty PaddingProperty = BindableObject.BP<Thickness>("Padding");
    }

    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = TextProps.TextProperty, TextColorProperty = TextProps.TextColorProperty, FontSizeProperty = TextProps.FontSizeProperty,
            FontAttributesProperty = TextProps.FontAttributesProperty, FontFamilyProperty = TextProps.FontFamilyProperty, HorizontalTextAlignmentProperty = TextProps.HorizontalTextAlignmentProperty,
            VerticalTextAlignmentProperty = TextProps.VerticalTextAlignmentProperty, TextDecorationsProperty = TextProps.TextDecorationsProperty, PaddingProperty = TextProps.PaddingProperty;
        public static readonly BindableProperty FormattedTextProperty = BP<FormattedString>(nameof(FormattedText), changed: Adopt);
        public static readonly BindableProperty LineBreakModeProperty = BP<LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty MaxLinesProperty = BP<int>(nameof(MaxLines), -1);
        public static readonly BindableProperty TextTypeProperty = BP<TextType>(nameof(TextType));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public TextType TextType { get => (TextType)GetValue(TextTypeProperty); set => SetValue(TextTypeProperty, value); }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        ElementList<Span> _spans;
        public IList<Span> Spans => _spans ?? (_spans = new ElementList<Span>(AddKid, RemoveKid));
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
        public static implicit operator FormattedString(string text) => new FormattedString { Spans = { new Span { Text = text } } };
    }

    [ContentProperty(nameof(Text))]
    public class Span : GestureElement
    {
        public static readonly BindableProperty TextProperty = TextProps.TextProperty, TextColorProperty = TextProps.TextColorProperty, FontSizeProperty = TextProps.FontSizeProperty,
            FontAttributesProperty = TextProps.FontAttributesProperty, FontFamilyProperty = TextProps.FontFamilyProperty, TextDecorationsProperty = TextProps.TextDecorationsProperty;
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
    }

    public class GestureElement : Element
    {
        IList<IGestureRecognizer> _gestures;
        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = new ElementList<IGestureRecognizer>(g => AddKid(g as Element), g => RemoveKid(g as Element)));
    }

    public interface IButtonElement { ICommand Command { get; } object CommandParameter { get; } }

    public class Button : View, IButtonElement
    {
        public static readonly BindableProperty TextProperty = TextProps.TextProperty, TextColorProperty = TextProps.TextColorProperty, FontSizeProperty = TextProps.FontSizeProperty,
            FontAttributesProperty = TextProps.FontAttributesProperty, FontFamilyProperty = TextProps.FontFamilyProperty, PaddingProperty = TextProps.PaddingProperty;
        public static readonly BindableProperty CommandProperty = BP<ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP<object>(nameof(CommandParameter));
        public static readonly BindableProperty BorderColorProperty = BP<Color>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = BP<double>(nameof(BorderWidth), -1.0);
        public static readonly BindableProperty CornerRadiusProperty = BP<int>(nameof(CornerRadius), -1);
        public static readonly BindableProperty ImageSourceProperty = BP<ImageSource>(nameof(ImageSource));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public event EventHandler Clicked;
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command.Run(CommandParameter);
        }
    }

    public class ImageButton : View, IButtonElement
    {
        public static readonly BindableProperty SourceProperty = BP<ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = BP<Aspect>(nameof(Aspect));
        public static readonly BindableProperty CommandProperty = BP<ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP<object>(nameof(CommandParameter));
        public static readonly BindableProperty BorderColorProperty = BP<Color>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = BP<double>(nameof(BorderWidth), -1.0);
        public static readonly BindableProperty CornerRadiusProperty = BP<int>(nameof(CornerRadius), -1);
        public static readonly BindableProperty PaddingProperty = TextProps.PaddingProperty;
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public event EventHandler Clicked;
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command.Run(CommandParameter);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BP<ImageSource>(nameof(Source), changed: Adopt);
        public static readonly BindableProperty AspectProperty = BP<Aspect>(nameof(Aspect));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string newTextValue) { NewTextValue = newTextValue; }
        public string NewTextValue { get; }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BP<string>(nameof(Text), null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)n)));
        public static readonly BindableProperty TextColorProperty = TextProps.TextColorProperty, FontSizeProperty = TextProps.FontSizeProperty, FontAttributesProperty = TextProps.FontAttributesProperty,
            FontFamilyProperty = TextProps.FontFamilyProperty;
        public static readonly BindableProperty PlaceholderProperty = BP<string>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = BP<Color>(nameof(PlaceholderColor));
        public static readonly BindableProperty KeyboardProperty = BP<Keyboard>(nameof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty MaxLengthProperty = BP<int>(nameof(MaxLength), int.MaxValue);
        public static readonly BindableProperty IsSpellCheckEnabledProperty = BP<bool>(nameof(IsSpellCheckEnabled), true);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        // What the keyboard's action key does (Completed, search...).
        internal virtual void SendCompletedCore() { }
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BP<bool>(nameof(IsPassword));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = TextProps.HorizontalTextAlignmentProperty, VerticalTextAlignmentProperty = TextProps.VerticalTextAlignmentProperty;
        public static readonly BindableProperty ReturnTypeProperty = BP<ReturnType>(nameof(ReturnType));
        public static readonly BindableProperty ClearButtonVisibilityProperty = BP<ClearButtonVisibility>(nameof(ClearButtonVisibility));
        public static readonly BindableProperty IsTextPredictionEnabledProperty = BP<bool>(nameof(IsTextPredictionEnabled), true);
        public static readonly BindableProperty CursorPositionProperty = BP<int>(nameof(CursorPosition));
        public static readonly BindableProperty SelectionLengthProperty = BP<int>(nameof(SelectionLength));
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ClearButtonVisibility ClearButtonVisibility { get => (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); set => SetValue(ClearButtonVisibilityProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
        public int CursorPosition { get => (int)GetValue(CursorPositionProperty); set => SetValue(CursorPositionProperty, value); }
        public int SelectionLength { get => (int)GetValue(SelectionLengthProperty); set => SetValue(SelectionLengthProperty, value); }
        public event EventHandler Completed;
        internal override void SendCompletedCore() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public enum EditorAutoSizeOption { Disabled, TextChanges }

    public class Editor : InputView
    {
        public static readonly BindableProperty AutoSizeProperty = BP<EditorAutoSizeOption>(nameof(AutoSize));
        public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
        public event EventHandler Completed;
        internal override void SendCompletedCore() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = BP<ICommand>(nameof(SearchCommand));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = TextProps.HorizontalTextAlignmentProperty;
        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public event EventHandler SearchButtonPressed;
        internal override void SendCompletedCore()
        {
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
            SearchCommand.Run(null);
        }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BP<bool>(nameof(IsToggled), false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BP<Color>(nameof(OnColor));
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BP<bool>(nameof(IsChecked), false, BindingMode.TwoWay);
        public static readonly BindableProperty ColorProperty = BP<Color>(nameof(Color));
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BP<string>(nameof(Title));
        public static readonly BindableProperty ItemsSourceProperty = BP<IList>(nameof(ItemsSource));
        /// <summary>
        /// SelectedIndex is stored as given in this stub. An index of 5 on a three-item list stays
        /// 5, and IndexChanged only sets SelectedItem to null. Xamarin.Forms coerces the index into
        /// the range -1 to the number of items minus one, so the same 5 would read back as 2.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BP<int>(nameof(SelectedIndex), -1, BindingMode.TwoWay, (b, o, n) => ((Picker)b).IndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BP<object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) => ((Picker)b).ItemChanged());
        public static readonly BindableProperty TextColorProperty = TextProps.TextColorProperty, FontSizeProperty = TextProps.FontSizeProperty, FontAttributesProperty = TextProps.FontAttributesProperty,
            FontFamilyProperty = TextProps.FontFamilyProperty, HorizontalTextAlignmentProperty = TextProps.HorizontalTextAlignmentProperty;
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        /// <summary>
        /// Items is a plain list here, so adding or removing entries neither raises change events
        /// nor re-checks SelectedIndex against the new count. Choices falls back to this list only
        /// while ItemsSource is null.
        /// </summary>
        public IList<string> Items { get; } = new List<string>();
        public event EventHandler SelectedIndexChanged;

        internal IList Choices => ItemsSource ?? (IList)Items;
        void IndexChanged()
        {
            var i = SelectedIndex;
            SelectedItem = i >= 0 && i < Choices.Count ? Choices[i] : null;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
        void ItemChanged()
        {
            var i = SelectedItem == null ? -1 : Choices.IndexOf(SelectedItem);
            if (i != SelectedIndex) SelectedIndex = i;
        }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// Date is neither trimmed to midnight nor kept between MinimumDate and MaximumDate in this
        /// stub. Xamarin.Forms coerces Date to its date part and clamps it into that range, so a
        /// Date earlier than MinimumDate is stored here as given but reads back as MinimumDate
        /// there.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), null, BindingMode.TwoWay, defaultValueCreator: b => DateTime.Today);
        public static readonly BindableProperty MinimumDateProperty = BP<DateTime>(nameof(MinimumDate), new DateTime(1900, 1, 1));
        public static readonly BindableProperty MaximumDateProperty = BP<DateTime>(nameof(MaximumDate), new DateTime(2100, 12, 31));
        public static readonly BindableProperty FormatProperty = BP<string>(nameof(Format), "d");
        public static readonly BindableProperty TextColorProperty = TextProps.TextColorProperty, FontSizeProperty = TextProps.FontSizeProperty;
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    }

    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BP<double>(nameof(Progress));
        public static readonly BindableProperty ProgressColorProperty = BP<Color>(nameof(ProgressColor));
        /// <summary>
        /// The clamp to the range 0 to 1 happens only in this setter, so SetValue(ProgressProperty,
        /// 2.0) or a binding stores 2.0 unchanged here. Xamarin.Forms clamps in the property's
        /// coerceValue, so every path is clamped. For example, Progress = 1.5 reads back as 1 both
        /// here and there, but a bound 1.5 does not.
        /// </summary>
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, Math.Max(0, Math.Min(1, value))); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP<bool>(nameof(IsRunning));
        public static readonly BindableProperty ColorProperty = BP<Color>(nameof(Color));
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BP<Color>(nameof(Color));
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url?.AbsoluteUri };
        internal abstract string Describe();
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
        internal override string Describe() => Url;
    }

    public class WebNavigatingEventArgs : EventArgs { }
    public class WebNavigatedEventArgs : EventArgs { }

    // A web view remembers the pages it was sent to; its renderer (the app's, for CookieWebView) loads them.
    public class WebView : View
    {
        /// <summary>
        /// Each new non-null Source appends its Describe() text to _history, and that list alone
        /// drives CanGoBack, GoBack and CurrentUrl. In Xamarin.Forms, by contrast, CanGoBack and
        /// CanGoForward are read-only bindable properties that the renderer updates from the native
        /// browser's own history.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BP<WebViewSource>(nameof(Source), changed: (b, o, n) => { if (n is WebViewSource w) ((WebView)b)._history.Add(w.Describe()); });
        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public CookieContainer Cookies { get; set; }
        readonly List<string> _history = new List<string>();
        /// <summary>
        /// CanGoBack becomes true once two sources have been set. For example, after Source is set
        /// to a first and then a second address, _history holds two entries, so CanGoBack is true.
        /// One GoBack then leaves a single entry, CanGoBack turns false and CurrentUrl returns the
        /// first address.
        /// </summary>
        public bool CanGoBack => _history.Count > 1;
        /// <summary>
        /// CanGoForward is fixed at false in this stub, unlike Xamarin.Forms, where it turns true
        /// after going back until a new navigation happens.
        /// </summary>
        public bool CanGoForward => false;
        /// <summary>
        /// Nothing in this file raises Navigating or Navigated, not even when Source changes or
        /// GoBack runs. In Xamarin.Forms the renderer raises both around every page load.
        /// </summary>
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
        internal string CurrentUrl => _history.LastOrDefault();
        /// <summary>
        /// GoBack here only drops the newest entry from _history and does not restore Source.
        /// SourceProperty therefore still holds the later page while CurrentUrl names the earlier
        /// one.
        /// </summary>
        public void GoBack() { if (CanGoBack) _history.RemoveAt(_history.Count - 1); }
        /// <summary>
        /// GoForward is empty in this stub, unlike Xamarin.Forms, which asks the native browser to
        /// move forward in its history.
        /// </summary>
        public void GoForward() { }
    }

    public interface IGestureRecognizer { }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BP<ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP<object>(nameof(CommandParameter));
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BP<int>(nameof(NumberOfTapsRequired), 1);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        /// <summary>
        /// NumberOfTapsRequired is stored but never read by SendTapped, so a single call to
        /// SendTapped raises Tapped even when the property asks for two taps. Xamarin.Forms
        /// recognizes a tap only after the required number of taps.
        /// </summary>
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
        public event EventHandler Tapped;
        internal void SendTapped(Element sender)
        {
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
            Command.Run(CommandParameter);
        }
    }

    public interface IAnimatable { }

    // Animations end at once: the final value is applied and the finish callbacks run.
    public class Animation
    {
        readonly Action<double> _callback;
        readonly double _end;
        readonly Action _finished;
        public Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null) { _callback = callback; _end = end; _finished = finished; }
        /// <summary>
        /// Commit ignores owner, name, rate, length, both easings, the start value and repeat.
        /// Easing and length therefore change nothing, and no handle is kept under owner and name
        /// to abort later. The repeat callback is never called, so a looping animation runs exactly
        /// once here, while Xamarin.Forms calls repeat after each run and starts over while it
        /// returns true.
        /// </summary>
        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            // The callback gets only the end value. For example, an Animation from 0 to 1 calls
            // the callback once with 1, whereas Xamarin.Forms calls it on every frame with eased
            // values between start and end.
            _callback?.Invoke(_end);
            _finished?.Invoke();
            // The finished callback is passed the end value and false, as Xamarin.Forms does for
            // an animation that ran to completion without being cancelled. It runs synchronously
            // inside Commit instead of after the animation length.
            finished?.Invoke(_end, false);
        }
    }


    public abstract class Cell : Element { }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;
        public View View { get => _view; set { RemoveKid(_view); _view = value; AddKid(value); } }
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BP<string>(nameof(Text));
        public static readonly BindableProperty CommandProperty = BP<ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP<object>(nameof(CommandParameter));
        public static readonly BindableProperty IconImageSourceProperty = BP<ImageSource>(nameof(IconImageSource));
        public static readonly BindableProperty IsEnabledProperty = BP<bool>(nameof(IsEnabled), true);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public event EventHandler Clicked;
        public void Activate()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command.Run(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem { }
}

namespace Xamarin.Forms.Shapes
{
    public abstract class Shape : View
    {
        public static readonly BindableProperty StrokeProperty = BP<Brush>(nameof(Stroke));
        public static readonly BindableProperty StrokeThicknessProperty = BP<double>(nameof(StrokeThickness), 1.0);
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }

    public sealed class Line : Shape { }
}
