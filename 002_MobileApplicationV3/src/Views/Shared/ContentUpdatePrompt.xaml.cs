/*
 * Shows an optional prompt for updating out-of-date content. On construction the view asks
 * CampgroundHelper for a prompt without waiting for it. If one comes back, the view reveals its
 * container and binds a one-item list to the bindable layout on the main thread. Both button
 * handlers read the clicked button's bound PromptItem, act only when its title matches the
 * out-of-date title, record when the prompt was shown and then remove the first displayed child.
 * The allow path also checks for a connection, compares revisions on a background task, updates
 * content and notifications when needed, saves the re-read profile and shows a short alert.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentUpdatePrompt : ContentView
    {
        /// <summary>
        /// Rebuilt on every bind, so it holds either no items or the single prompt returned by the
        /// helper.
        /// </summary>
        private List<Models.Objects.Preferences.PromptItem> _displayItems;

        private Helpers.Position pDefault = new Helpers.Position(39.833333, -98.583333, 0d);

        public ContentUpdatePrompt()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns before the prompt is fetched, and the
            // container stays in its XAML state until the bind finishes.
            DefaultDataBindAsync().FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Binds the live and static data to the default display message(s)
        /// </summary>
        private async System.Threading.Tasks.Task DefaultDataBindAsync()
        {
            _displayItems = new List<Models.Objects.Preferences.PromptItem>();

            // A null result means nothing is shown; the empty list is still bound below.
            Models.Objects.Preferences.PromptItem contentUpdatePrompt = await Helpers.CampgroundHelper.GetContentUpdatePrompt(3, false);
            if (contentUpdatePrompt != null)
            {
                //  Make the Stack display area visible, as their is an item that needs to display
                ContentUpdatePromptContainer.HeightRequest = -1; //Allow the content to drive the Height of the Stack container
                ContentUpdatePromptContainer.IsVisible = true;

                _displayItems.Add(contentUpdatePrompt);
            }

            // Posted to the main thread because the await above may resume elsewhere, and the
            // items source drives UI children.
            MainThread.BeginInvokeOnMainThread(() => BindableLayout.SetItemsSource(ContentUpdatePromptDisplay, _displayItems));
        }

        /// <summary>
        /// Click event when the user selects to update the content; out of date in this case
        /// Gets the BindingContext/PromptItem of the button that was selected for its information to handle the algomorithm
        /// </summary>
        private async void BtnAllow_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                Models.Objects.Preferences.PromptItem promptItem = btn.BindingContext as Models.Objects.Preferences.PromptItem;

                // Any other title makes the click do nothing. The shown-date is saved before the
                // connection check, so a click without a connection still records it.
                if (!string.IsNullOrWhiteSpace(promptItem.Title) && promptItem.Title.Equals(Resx.AppResources.OutOfDate_Title, StringComparison.OrdinalIgnoreCase))
                {
                    await RenvedorApp.Current.Preferences.DateLastShownContentUpdatePrompt(DateTime.Now);

                    Models.DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                    Models.ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();

                    if (!deviceProfile.HasConnection)
                    {
                        RenvedorApp.Current.MessageManager.ShortAlert("Sorry, an internet connection is required.");
                        // Returning here skips the removal in the finally block below, so the
                        // prompt stays on screen for another try.
                        return;
                    }

                    // The network and update work runs on the thread pool. No work follows the
                    // await, so ConfigureAwait(false) only decides where the handler finishes.
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        Models.ContentBLL contentBLL = new Models.ContentBLL(deviceProfile, contentProfile);
                        Models.NotificationsBLL notificationBLL = new Models.NotificationsBLL(deviceProfile, contentProfile);

                        try
                        {
                            long? currentRevision = await contentBLL.GetCurrentRevision();
                            // A null or zero server revision gives the cannot-update alert. For
                            // example, with a local revision of 12, a server value of 12 reports
                            // up to date, 15 runs the update, and 10 takes no branch and shows no
                            // alert.
                            if (currentRevision.HasValue && currentRevision != 0)
                            {
                                if (contentProfile.Revision == currentRevision)
                                    RenvedorApp.Current.MessageManager.ShortAlert("Content is up to date!");
                                else if (currentRevision > contentProfile.Revision)
                                {
                                    Models.ContentUpdateResults updateResults = await contentBLL.UpdateContent(new Models.ContentUpdaterFactory(deviceProfile, contentProfile), true);

                                    if (updateResults != null && updateResults.ContentUpdated)
                                    {
                                        // Notifications are refreshed only when at least one
                                        // campground changed; a null list makes the comparison
                                        // false.
                                        if (updateResults.CampgroundsUpdated?.Count > 0)
                                            await notificationBLL.UpdateNotificationsAsync(new Models.NotificationUpdaterFactory(contentProfile, deviceProfile, updateResults));
                                    }
                                    // The profile is re-read from the app instead of reusing the
                                    // copy captured before the task, and the fresh copy is what
                                    // gets saved to preferences.
                                    contentProfile = RenvedorApp.Current.GetContentProfile();
                                    RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);

                                    if (!string.IsNullOrEmpty(updateResults?.ErrorMessage))
                                        RenvedorApp.Current.MessageManager.ShortAlert("Sorry, there was an error while trying to update the data.");
                                    else
                                        RenvedorApp.Current.MessageManager.ShortAlert("Content has been updated!");
                                }
                            }
                            else
                                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, content can not be updated at this time.");
                        }
                        catch (Exception)
                        {
                            RenvedorApp.Current.MessageManager.ShortAlert("Sorry, there was an error while trying to update the data.");
                        }
                        finally
                        {
                            // Runs after success, after every alert branch and after an exception,
                            // so the prompt is removed whatever the outcome. RemoveAt(0) relies on
                            // the layout holding only the single bound prompt.
                            if (MainThread.IsMainThread)
                                ContentUpdatePromptDisplay.Children.RemoveAt(0);
                            else
                                MainThread.BeginInvokeOnMainThread(() => ContentUpdatePromptDisplay.Children.RemoveAt(0));
                        }
                    }).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Click event when the user selects that they do not want to update the content at this time; out of date just in this case
        /// Gets the BindingContext/PromptItem of the button that was selected for its information to handle the algomorithm
        /// </summary>
        private async void BtnNotNow_Clicked(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                Models.Objects.Preferences.PromptItem promptItem = button.BindingContext as Models.Objects.Preferences.PromptItem;

                if (!string.IsNullOrWhiteSpace(promptItem.Title) && promptItem.Title.Equals(Resx.AppResources.OutOfDate_Title, StringComparison.OrdinalIgnoreCase))
                {
                    await RenvedorApp.Current.Preferences.DateLastShownContentUpdatePrompt(DateTime.Now);

                    // Click handlers run on the main thread, so the child is removed directly
                    // without posting.
                    ContentUpdatePromptDisplay.Children.RemoveAt(0);
                }
            }
        }
    }
}
