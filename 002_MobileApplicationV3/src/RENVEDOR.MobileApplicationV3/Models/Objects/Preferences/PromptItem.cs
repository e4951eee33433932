/*
 * Describes a prompt the app can show: its kind, title, message and icon, and two buttons that
 * default to the localized allow and not-now captions and start out visible.
 */
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.Models.Objects.Preferences
{
    public enum PromptType
    {
        PushNotification,
        /// <summary>
        /// An alias with the same value as PushNotification, so the two names compare equal.
        /// </summary>
        PushNotifications = PushNotification,
        Location,
        UpdateContent,
        VkrRenewal,
        AppReview
    }

    public class PromptItem
    {
        public PromptType Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string IconCode { get; set; }
        public string YesButtonText { get; set; } = AppResources._allow;
        public string NoButtonText { get; set; } = AppResources._not_now;
        public bool IsYesButtonVisible { get; set; } = true;
        public bool IsNoButtonVisible { get; set; } = true;
        public bool AreButtonsVisible { get; set; } = true;
    }
}
