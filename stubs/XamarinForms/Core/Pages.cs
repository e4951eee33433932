// Stand-in for Xamarin.Forms.Core pages and navigation: navigation stacks, modal stack, flyout, tabs, alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        Task<Page> PopAsync();
        Task<Page> PopModalAsync();
        Task PushAsync(Page page);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
    }

    // The navigation of an element: the stack of the NavigationPage it sits in, and the application's modal stack.
    sealed class NavigationProxy : INavigation
    {
        readonly NavigationPage _owner;
        NavigationProxy(NavigationPage owner) { _owner = owner; }
        static readonly NavigationProxy Global = new NavigationProxy(null);
        internal static INavigation For(Element e)
        {
            for (var x = e; x != null; x = x.Parent)
                if (x is NavigationPage np) return np._nav ?? (np._nav = new NavigationProxy(np));
            return Global;
        }

        static Application App => Application.Current;
        NavigationPage Owner => _owner ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public IReadOnlyList<Page> ModalStack => App?._modals.ToList() ?? new List<Page>();
        public IReadOnlyList<Page> NavigationStack => _owner?._stack.ToList() ?? new List<Page>();
        public Task<Page> PopAsync() => Task.FromResult(Owner.PopCore());
        public Task PushAsync(Page page) { Owner.PushCore(page); return Task.CompletedTask; }
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { App.Open(App._modals, page); return Task.CompletedTask; }
        public Task<Page> PopModalAsync()
        {
            var m = App._modals;
            if (m.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var p = m[m.Count - 1];
            App.Close(m, p);
            return Task.FromResult(p);
        }
    }

    // An alert or action sheet waiting for one of its buttons.
    sealed class Dialog
    {
        internal Dialog(string title, string message, IEnumerable<string> buttons) { Title = title; Message = message; Buttons = buttons.Where(b => b != null).ToList(); }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        internal readonly TaskCompletionSource<string> Result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        internal static readonly List<Dialog> Open = new List<Dialog>();
        internal static Task<string> Show(string title, string message, params string[] buttons)
        {
            var d = new Dialog(title, message, buttons);
            lock (Open) Open.Add(d);
            return d.Result.Task;
        }
        public void Answer(string button)
        {
            lock (Open) Open.Remove(this);
            Result.TrySetResult(button);
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BP<string>(nameof(Title));
        public static readonly BindableProperty IconImageSourceProperty = BP<ImageSource>(nameof(IconImageSource));
        public static readonly BindableProperty BackgroundImageSourceProperty = BP<ImageSource>(nameof(BackgroundImageSource));
        public static readonly BindableProperty IsBusyProperty = BP<bool>(nameof(IsBusy));
        public static readonly BindableProperty PaddingProperty = TextProps.PaddingProperty;
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        ElementList<ToolbarItem> _toolbar;
        public event EventHandler Appearing, Disappearing;
        public IList<ToolbarItem> ToolbarItems => _toolbar ?? (_toolbar = new ElementList<ToolbarItem>(AddKid, RemoveKid));

        internal bool _appeared;
        internal virtual Page ShownChild => null;

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformConfig<T, Page>(this);

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();
        public void SendAppearing()
        {
            if (_appeared) return;
            _appeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }
        public void SendDisappearing()
        {
            if (!_appeared) return;
            _appeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public Task DisplayAlert(string title, string message, string cancel) => Dialog.Show(title, message, cancel);
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => accept != null && await Dialog.Show(title, message, accept, cancel) == accept;
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BP<View>(nameof(Content), changed: Adopt);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public View TitleView { get => NavigationPage.GetTitleView(this); set => NavigationPage.SetTitleView(this, value); }
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> _stack = new List<Page>();
        internal INavigation _nav;
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: Adopt);
        public static readonly BindableProperty BarBackgroundColorProperty = BP<Color>(nameof(BarBackgroundColor));

        public NavigationPage() { }
        public NavigationPage(Page root) { PushCore(root); }
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Page RootPage => _stack.FirstOrDefault();
        public Page CurrentPage => _stack.LastOrDefault();
        internal override Page ShownChild => CurrentPage;

        internal void PushCore(Page page)
        {
            _stack.Add(page);
            AddKid(page);
            OnPropertyChanged(nameof(CurrentPage));
            Application.Refresh();
        }

        internal Page PopCore()
        {
            if (_stack.Count < 2) return null;
            var p = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            RemoveKid(p);
            OnPropertyChanged(nameof(CurrentPage));
            Application.Refresh();
            return p;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            return PopCore() != null;
        }

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);
    }

    public class FlyoutPage : Page
    {
        Page _flyout, _detail;
        public static readonly BindableProperty IsPresentedProperty = BP<bool>(nameof(IsPresented), false, BindingMode.TwoWay, (b, o, n) =>
        {
            Application.Refresh();
        });
        public static readonly BindableProperty FlyoutLayoutBehaviorProperty = BP<FlyoutLayoutBehavior>(nameof(FlyoutLayoutBehavior));
        /// <summary>
        /// The page is not checked here. Xamarin.Forms throws when the flyout page is null or has
        /// no Title.
        /// </summary>
        public Page Flyout { get => _flyout; set { RemoveKid(_flyout); _flyout = value; AddKid(value); OnPropertyChanged(); } }
        /// <summary>
        /// A null detail page is taken here. Xamarin.Forms throws on null.
        /// </summary>
        public Page Detail { get => _detail; set { RemoveKid(_detail); _detail = value; AddKid(value); OnPropertyChanged(); Application.Refresh(); } }
        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public FlyoutLayoutBehavior FlyoutLayoutBehavior { get => (FlyoutLayoutBehavior)GetValue(FlyoutLayoutBehaviorProperty); set => SetValue(FlyoutLayoutBehaviorProperty, value); }
        internal override Page ShownChild => Detail;

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented) { IsPresented = false; return true; }
            return Detail?.SendBackButtonPressed() == true;
        }
    }

    [ContentProperty(nameof(Children))]
    public class TabbedPage : Page
    {
        ElementList<Page> _children;
        Page _current;
        public IList<Page> Children => _children ?? (_children = new ElementList<Page>(p => { AddKid(p); if (_current == null) CurrentPage = p; },
            p => { RemoveKid(p); if (_current == p) CurrentPage = _children.FirstOrDefault(); }));
        public Page CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value) return;
                _current = value;
                OnPropertyChanged();
                Application.Refresh();
            }
        }
        internal override Page ShownChild => CurrentPage;
        protected override bool OnBackButtonPressed() => CurrentPage?.SendBackButtonPressed() == true;
        public static readonly BindableProperty BarBackgroundColorProperty = BP<Color>(nameof(BarBackgroundColor));
        public static readonly BindableProperty SelectedTabColorProperty = BP<Color>(nameof(SelectedTabColor));
        public static readonly BindableProperty UnselectedTabColorProperty = BP<Color>(nameof(UnselectedTabColor));
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
        public new IPlatformElementConfiguration<T, TabbedPage> On<T>() where T : IConfigPlatform => new PlatformConfig<T, TabbedPage>(this);
    }

    public class ShellNavigationState
    {
        /// <summary>
        /// The location string is dropped, so every state is empty. Xamarin.Forms keeps it as the
        /// state's Location.
        /// </summary>
        public static implicit operator ShellNavigationState(string location) => new ShellNavigationState();
    }

    // Shell is not used by the app's own navigation (its main page is a FlyoutPage); routes go nowhere.
    public class Shell : Page
    {
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static Shell Current => Application.Current?.MainPage as Shell;
        public Task GoToAsync(ShellNavigationState state) => Task.CompletedTask;
    }
}
