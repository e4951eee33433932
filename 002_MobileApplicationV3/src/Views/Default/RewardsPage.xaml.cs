/*
 * Loads the signed-in user's rewards account into a bound view model each time the page appears,
 * then records a page-load analytics event. The profiles captured in the constructor are reused
 * for every user lookup.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class RewardsPage : ContentPage
    {
        //Variables
        DeviceProfile _deviceProfile;
        ContentProfile _contentProfile;
        RewardsViewModel _rewardsViewModel;

        public RewardsPage()
        {
            InitializeComponent();

            _deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            _contentProfile = RenvedorApp.Current.GetContentProfile();
            _rewardsViewModel = new RewardsViewModel();

            BindingContext = _rewardsViewModel;
        }

        protected override async void OnAppearing()
        {
            User _user = await RenvedorApp.Current.GetUser(_deviceProfile, _contentProfile).ConfigureAwait(false);
            // When the user or the account is missing, the view model keeps whatever account it
            // held before.
            if(_user != null && _user.CurrentRewardsAccount != null)
            {
                _rewardsViewModel.CurrentRewardsAccount = _user.CurrentRewardsAccount;
            }


            // For this type the name becomes "default_RewardsPage".
            string _pageName = $"default_{GetType().Name}";
            string _current_userid_var = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);

            // A null user ID is sent as an empty string.
            Helpers.AnalyticsHelper.AddPageLoadEvent(_pageName, null, _current_userid_var ?? "");
        }
    }
}
