namespace Renvedor.MobileApplicationV3.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class WizardAddAccountPage : global::Xamarin.Forms.ContentPage {
        private Renvedor.MobileApplicationV3.ViewModels.AddAccountViewModel _addAccountViewModel;
        
        public WizardAddAccountPage() {
            this.InitializeComponent();
            
            _addAccountViewModel = new ViewModels.AddAccountViewModel();
            
            this.BindingContext = _addAccountViewModel;
        }

        protected override async void OnAppearing()
        {
            var pageName = "startup_" + GetType().Name;
            var loggedInUserID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            Helpers.AnalyticsHelper.AddPageLoadEvent(pageName, null, loggedInUserID ?? "");
        }
    }
}
