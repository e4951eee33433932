/*
 * Navigates from the app's flyout root: register opens an account-management page modally at the
 * registration URL, while login is pushed onto the detail page's navigation stack.
 */
using Renvedor.MobileApplicationV3.Views.Accounts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginRegister : ContentView
    {
        public LoginRegister()
        {
            InitializeComponent();

        }

        async void btnRegister_Clicked(object sender, EventArgs e)
        {
            // Requires the main page to be a FlyoutPage; otherwise `as` yields null and the next
            // line throws.
            var _rootPage = Application.Current.MainPage as FlyoutPage;
            await _rootPage.Detail.Navigation.PushModalAsync(new AccountManagePage(Models.AppSettings.RegisterAccountUrl));
        }

        private async void btnLogin_Clicked(object sender, EventArgs e)
        {
            var _rootPage = Application.Current.MainPage as FlyoutPage;
            // A plain push, not modal, so back navigation returns here.
            await _rootPage.Detail.Navigation.PushAsync(new AccountLoginPage());
        }
    }
}
