/*
 * Builds a template in which each prompt item shows as a vertical stack of icon, title and message
 * labels over a horizontal row of yes and no buttons, with all text and visibility bound to the
 * item.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Plugin.FirebasePushNotification;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.TabView;
using Xamarin.Forms;
namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Each read of this property returns a new DataTemplate, and its factory builds a separate
        /// set of controls for every item it renders.
        /// </summary>
        private DataTemplate PromptItemTemplate => new DataTemplate(() =>
        {
            var iconLabel = new Label();
            iconLabel.SetBinding(Label.TextProperty, nameof(PromptItem.IconCode));

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, nameof(PromptItem.Title));

            var messageLabel = new Label();
            messageLabel.SetBinding(Label.TextProperty, nameof(PromptItem.Message));

            var yesButton = new Button();
            yesButton.SetBinding(IsVisibleProperty, nameof(PromptItem.IsYesButtonVisible));
            yesButton.SetBinding(Button.TextProperty, nameof(PromptItem.YesButtonText));
            // The yes button receives the item's Title as its command parameter, not the item
            // itself.
            yesButton.SetBinding(Button.CommandParameterProperty, nameof(PromptItem.Title));

            var noButton = new Button();
            noButton.SetBinding(IsVisibleProperty, nameof(PromptItem.IsNoButtonVisible));
            noButton.SetBinding(Button.TextProperty, nameof(PromptItem.NoButtonText));

            var buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { yesButton, noButton }
            };
            // AreButtonsVisible hides the whole row, so when it is false neither button shows,
            // whatever its own visibility flag says.
            buttons.SetBinding(IsVisibleProperty, nameof(PromptItem.AreButtonsVisible));

            return new StackLayout
            {
                Children = { iconLabel, titleLabel, messageLabel, buttons }
            };
        });
    }
}
