namespace Renvedor.MobileApplicationV3.Models.Objects.Preferences
{
    public enum PromptType
    {
        PushNotification,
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
        public string YesButtonText { get; set; }
        public string NoButtonText { get; set; }
        public bool IsYesButtonVisible => !string.IsNullOrWhiteSpace(YesButtonText);
        public bool IsNoButtonVisible => !string.IsNullOrWhiteSpace(NoButtonText);
        public bool AreButtonsVisible { get; set; } = true;
    }
}
