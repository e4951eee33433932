// Stand-in for Xamarin.Forms.Core platform-specifics (no-ops on this device), accessibility and compressed-layout attached properties.

namespace Xamarin.Forms
{
    /// <summary>
    /// Each platform-specific setter only stores its value as an attached property on the element
    /// that PlatformConfig wraps and returns that same configuration, so calls can be chained.
    /// </summary>
    public interface IConfigPlatform { }
    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element { TElement Element { get; } }

    sealed class PlatformConfig<TP, TE> : IPlatformElementConfiguration<TP, TE> where TP : IConfigPlatform where TE : Element
    {
        public PlatformConfig(TE element) { Element = element; }
        public TE Element { get; }
    }

    public static class AutomationProperties
    {
        public static readonly BindableProperty HelpTextProperty = BindableProperty.CreateAttached("HelpText", typeof(string), typeof(AutomationProperties), null);
        public static readonly BindableProperty NameProperty = BindableProperty.CreateAttached("Name", typeof(string), typeof(AutomationProperties), null);
        public static readonly BindableProperty IsInAccessibleTreeProperty = BindableProperty.CreateAttached("IsInAccessibleTree", typeof(bool?), typeof(AutomationProperties), null);
        public static void SetHelpText(BindableObject b, string value) => b.SetValue(HelpTextProperty, value);
        public static void SetName(BindableObject b, string value) => b.SetValue(NameProperty, value);
        public static void SetIsInAccessibleTree(BindableObject b, bool? value) => b.SetValue(IsInAccessibleTreeProperty, value);
    }

    public static class CompressedLayout
    {
        public static readonly BindableProperty IsHeadlessProperty = BindableProperty.CreateAttached("IsHeadless", typeof(bool), typeof(CompressedLayout), false);
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android : IConfigPlatform { }
    public sealed class iOS : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    using FormsElement = Xamarin.Forms.Application;
    public enum ToolbarPlacement { Default, Top, Bottom }
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.CreateAttached("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);
        public static IPlatformElementConfiguration<Android, global::Xamarin.Forms.TabbedPage> SetToolbarPlacement(this IPlatformElementConfiguration<Android, global::Xamarin.Forms.TabbedPage> config, ToolbarPlacement value)
        { config.Element.SetValue(ToolbarPlacementProperty, value); return config; }
        public static IPlatformElementConfiguration<Android, global::Xamarin.Forms.TabbedPage> SetIsSwipePagingEnabled(this IPlatformElementConfiguration<Android, global::Xamarin.Forms.TabbedPage> config, bool value)
        { config.Element.SetValue(IsSwipePagingEnabledProperty, value); return config; }
    }

    public static class Application
    {
        public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.CreateAttached("WindowSoftInputModeAdjust", typeof(WindowSoftInputModeAdjust), typeof(Application), WindowSoftInputModeAdjust.Pan);
        public static IPlatformElementConfiguration<Android, FormsElement> UseWindowSoftInputModeAdjust(this IPlatformElementConfiguration<Android, FormsElement> config, WindowSoftInputModeAdjust value)
        { config.Element.SetValue(WindowSoftInputModeAdjustProperty, value); return config; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
        public static IPlatformElementConfiguration<iOS, global::Xamarin.Forms.Page> SetUseSafeArea(this IPlatformElementConfiguration<iOS, global::Xamarin.Forms.Page> config, bool value)
        { config.Element.SetValue(UseSafeAreaProperty, value); return config; }
    }
}
