/*
 * Shows and hides a blocking loading dialog that displays a Forms page inside a native Android
 * dialog.
 */
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Views.Shared.LoadingIndicators;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(LoadingPageServiceDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class LoadingPageServiceDroid : ILoadingPageService
    {
        /// <summary>
        /// One dialog is kept and reused.
        /// </summary>
        private Android.App.Dialog _dialog;

        public void InitLoadingPage(ContentPage loadingIndicatorPage)
        {
            var activity = Xamarin.Essentials.Platform.CurrentActivity;
            _dialog = new Android.App.Dialog(activity);
            // Not cancelable, so the back button cannot close it; only HideLoadingPage does.
            _dialog.SetCancelable(false);
            // Renders the Forms page into a native view so the dialog can host it.
            _dialog.SetContentView(Platform.CreateRendererWithContext(loadingIndicatorPage, activity).View);
        }

        public void ShowLoadingPage()
        {
            // Built on first show with the default indicator page.
            if (_dialog == null)
            {
                InitLoadingPage(new LoadingIndicatorPage());
            }

            _dialog.Show();
        }

        public void HideLoadingPage()
        {
            // Does nothing if nothing was ever shown.
            _dialog?.Dismiss();
        }
    }
}
