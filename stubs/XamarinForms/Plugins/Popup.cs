// Stand-in for Rg.Plugins.Popup: popup pages on a stack above the pages; animations do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BP<bool>(nameof(CloseWhenBackgroundIsClicked), true);
        public bool CloseWhenBackgroundIsClicked { get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty); set => SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        public IPopupAnimation Animation { get; set; } = new ScaleAnimation();
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions { Center }

    public interface IPopupAnimation { }

    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    // The popups sit on the application, above the modal pages; the newest is on top.
    sealed class PopupStackNavigation : IPopupNavigation
    {
        static List<Page> Stack => Application.Current._popups;
        public IReadOnlyList<PopupPage> PopupStack => Stack.Cast<PopupPage>().ToList();

        /// <summary>
        /// Adds the page at once and ignores both animate and the page's Animation, so the returned
        /// task is already complete. Rg.Plugins.Popup plays the animation and completes the task
        /// only when it ends.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true) { Application.Current.Open(Stack, page); return Task.CompletedTask; }

        public Task PopAsync(bool animate = true)
        {
            if (Stack.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync((PopupPage)Stack[Stack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (Stack.Count > 0) await PopAsync(animate);
        }

        /// <summary>
        /// This also removes the page with no animation, whatever animate says.
        /// </summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true) { Application.Current.Close(Stack, page); return Task.CompletedTask; }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);
        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAllAsync(animate);
    }
}
