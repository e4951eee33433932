/*
 * Binds MFAVerificationPage controls to MFAPageViewModel members by property name. The bindings
 * resolve only against a BindingContext that exposes those names.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Accounts
{
    public partial class MFAVerificationPage : ContentPage
    {
        private void ApplyBindings()
        {
            UserEmailAddressLabel.SetBinding(Label.TextProperty, nameof(MFAPageViewModel.Email));

            // Only the first entry gets a bound MaxLength; the other three bind their text alone.
            step1.SetBinding(Entry.MaxLengthProperty, nameof(MFAPageViewModel.Step1Limit));
            step1.SetBinding(Entry.TextProperty, nameof(MFAPageViewModel.Step1));
            step2.SetBinding(Entry.TextProperty, nameof(MFAPageViewModel.Step2));
            step3.SetBinding(Entry.TextProperty, nameof(MFAPageViewModel.Step3));
            step4.SetBinding(Entry.TextProperty, nameof(MFAPageViewModel.Step4));

            // A tap recognizer makes verifyButton run ButtonTappedCommand. No CommandParameter is
            // bound, so the command receives no parameter.
            var verifyTap = new TapGestureRecognizer();
            verifyTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MFAPageViewModel.ButtonTappedCommand));
            verifyButton.GestureRecognizers.Add(verifyTap);
        }
    }
}
