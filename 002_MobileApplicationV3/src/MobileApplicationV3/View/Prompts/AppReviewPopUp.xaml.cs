/*
 * Shows a popup that asks the user either to rate the app or to send feedback. The constructor
 * fills a prompt view model with localized texts chosen by the review type, and the page binds to
 * it. The single visible button either logs an event, opens the store review page and closes, or
 * closes and then opens the in-app feedback page. The close button only dismisses the popup.
 */
using System;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Prompts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppReviewPopUp : PopupPage
    {
        /// <summary>
        /// Resolved once from the DependencyService in the constructor and used only in the Review
        /// branch of the Yes handler.
        /// </summary>
        private IEventTracker _eventTracker;
        private AppReviewType _reviewType;

        public event EventHandler<object> OnPopupClosed;

        public AppReviewPopUp(AppReviewType reviewType)
        {
            InitializeComponent();
            _eventTracker = DependencyService.Get<IEventTracker>();
            _reviewType = reviewType;
            // Both branches show only the Yes button and differ just in their resource strings, so
            // AppFeedback gets the "No" texts.
            if (reviewType == AppReviewType.Review)
            {
                PromptViewModel = new PromptItemViewModel()
                {
                    Title = Resx.AppResources.Prompt_Review_Yes_Title,
                    Message = Resx.AppResources.Prompt_Review_Yes_Message,
                    YesButtonText = Resx.AppResources.Prompt_Review_Yes_Button,
                    IsNoButtonVisible = false,
                    IsYesButtonVisible = true
                };
            }
            else
            {
                PromptViewModel = new PromptItemViewModel()
                {
                    Title = Resx.AppResources.Prompt_Review_No_Title,
                    Message = Resx.AppResources.Prompt_Review_No_Message,
                    YesButtonText = Resx.AppResources.Prompt_Review_No_Button,
                    IsNoButtonVisible = false,
                    IsYesButtonVisible = true
                };
            }

            // Queued rather than run inline, so the binding happens after the constructor returns
            // and uses whatever PromptViewModel holds at that moment.
            MainThread.BeginInvokeOnMainThread(() => BindingContext = PromptViewModel);
        }

        public PromptItemViewModel PromptViewModel;

        public enum AppReviewType
        {
            Review,
            AppFeedback
        }

        private void Yes_Button_OnClicked(object sender, EventArgs e)
        {
            if (_reviewType == AppReviewType.Review)
            {
                _eventTracker.SendEvent("review_prompt_yes");
                Plugin.StoreReview.CrossStoreReview.Current.OpenStoreReviewPage(AppSettings.AppId);
                // The store page is opened before the popup is dismissed.
                MainThread.BeginInvokeOnMainThread(async () => { await Navigation.PopPopupAsync(); });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The popup is closed first and awaited; the feedback page is then pushed onto
                    // the Detail navigation stack of the FlyoutPage main page, not the popup's own
                    // navigation.
                    await Navigation.PopPopupAsync();
                    await ((Application.Current.MainPage as FlyoutPage).Detail).Navigation.PushAsync(new Default.AppFeedbackPage());
                });
            }
        }

        private void Close_Button_OnClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () => { await Navigation.PopPopupAsync(); });
        }
    }
}
