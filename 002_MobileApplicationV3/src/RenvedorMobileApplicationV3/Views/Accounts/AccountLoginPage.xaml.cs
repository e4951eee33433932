/*
 * Login page whose view binds to a new AddAccountViewModel and which logs an analytics page-load
 * event each time it appears.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Accounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountLoginPage : ContentPage
    {
        AddAccountViewModel _addAccountViewModel;

        #region - Constructors -

        public AccountLoginPage()
        {
            InitializeComponent();

            _addAccountViewModel = new AddAccountViewModel();
            // The XAML bindings resolve against this view model.
            BindingContext = _addAccountViewModel;
        }

        #endregion

        #region - Overrides -
        protected async override void OnAppearing()
        {
            // Built from the runtime type name, giving "account_AccountLoginPage".
            string pageTitle = "account_" + this.GetType().Name;
            // ConfigureAwait(false) may resume off the UI thread, so only non-UI work should
            // follow.
            var loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // Passes an empty string when no user ID is stored.
            AnalyticsHelper.AddPageLoadEvent(pageTitle, null, loggedInUserId ?? "");
        }
        #endregion
    }
}
