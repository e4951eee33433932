/*
 * Shows a four-box verification code entry bound to a view model built from the caller's email and
 * password, and moves focus forward as single characters are typed. The XAML wires up the
 * TextChanged handlers that chain focus, and queued main-thread work sets the first focus and the
 * keyboards.
 */
using Renvedor.MobileApplicationV3.Models.Objects.UI;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Accounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MFAVerificationPage : ContentPage
    {
        #region Private Data Members

        private MFAPageViewModel _mfaPageViewModel;

        #endregion

        #region Constructor

        public MFAVerificationPage(string email, string password)
        {
            InitializeComponent();

            _mfaPageViewModel = new MFAPageViewModel(email, password);

            this.BindingContext = _mfaPageViewModel;

            // Neccesary to focus initial entry and set keyboard.
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                step1.Focus();
                // Each box gets a keyboard that capitalizes every character typed.
                step1.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                step2.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                step3.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                step4.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            });
        }

        #endregion

        #region Event Handlers

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                // Switching to a different text type and back to Html raises two property changes,
                // so the label re-renders its markup each time the page appears.
                CamperServicesNumber.TextType = TextType.Text;
                CamperServicesNumber.TextType = TextType.Html;
            });
        }

        private void step1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Focus moves only when the box holds exactly one character and the next box is empty,
            // so editing box one keeps focus if box two is filled.
            if (e.NewTextValue.Length == 1 && string.IsNullOrEmpty(step2.Text))
            {
                step2.Focus();
            }
        }

        private void step2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length == 1 && string.IsNullOrEmpty(step3.Text))
            {
                step3.Focus();
            }
        }

        private void step3_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Unlike the earlier boxes, this moves to box four whatever box four already holds.
            if (e.NewTextValue.Length == 1)
            {
                step4.Focus();
            }
        }

        #endregion
    }
}
