/*
 * Builds the rewards page's whole interface in code: InitializeComponent runs BuildLayout, which
 * stacks labels and buttons into one vertical layout inside a scroll view. Each label and button
 * binds by path to the page's BindingContext, which is not set here, so values appear only once a
 * context with CurrentRewardsAccount and the RewardsViewModel members is assigned. All action
 * buttons share one command and differ only in their string parameter.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Renvedor.MobileApplicationV3.Views.Default
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RewardsPage : ContentPage
	{
		/// <summary>
		/// Kept as fields so other code in the partial class can reach these labels; the remaining
		/// labels are added without a reference.
		/// </summary>
		private Label lblCardHolderName, txtAccountNumberText, lblRewardsLevel;

		private void InitializeComponent()
		{
			BuildLayout();
		}

		private void BuildLayout()
		{
			var layout = new StackLayout { Padding = new Thickness(20), Spacing = 10 };

			// Rewards card
			lblCardHolderName = CreateBoundLabel("CurrentRewardsAccount.PrimaryInformation.FullName");
			layout.Children.Add(lblCardHolderName);

			txtAccountNumberText = CreateBoundLabel("CurrentRewardsAccount.AccountNumber");
			layout.Children.Add(txtAccountNumberText);

			// String paths resolve only at runtime, so a misspelt path leaves the label blank
			// instead of failing to compile, unlike the nameof paths checked against
			// RewardsViewModel.
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.ExpirationDate"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PointsAvailable"));

			// Rewards actions
			layout.Children.Add(CreateRewardsButton("Redeem Points", "redeem"));
			layout.Children.Add(CreateRewardsButton("View Point History", "reservations"));
			layout.Children.Add(CreateRewardsButton("Ways To Earn", "redeem"));
			layout.Children.Add(CreateRewardsButton("What's New", "partners"));

			var renewButton = CreateRewardsButton("Renew", "renew");
			// Visibility follows IsWithinRenewalDate through a binding, so the button can appear
			// or hide later without rebuilding the layout.
			renewButton.SetBinding(IsVisibleProperty, nameof(RewardsViewModel.IsWithinRenewalDate));
			layout.Children.Add(renewButton);

			// Rewards summary
			lblRewardsLevel = CreateBoundLabel(nameof(RewardsViewModel.RewardsLevel));
			layout.Children.Add(lblRewardsLevel);

			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PointsTotal"));
			// PointsAvailable is also shown in the card above; each label holds its own binding to
			// the same path.
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PointsAvailable"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PointsMembershipYear"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PointsEarned"));

			// Member information
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PrimaryInformation.FullName"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PrimaryInformation.AddressLine1"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PrimaryInformation.City"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PrimaryInformation.StateProvinceCode"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PrimaryInformation.PostalCode"));
			layout.Children.Add(CreateBoundLabel("CurrentRewardsAccount.PrimaryInformation.EmailAddress"));

			// The scroll view lets this long stack be scrolled when it is taller than the screen.
			Content = new ScrollView { Content = layout };
		}

		private static Label CreateBoundLabel(string path)
		{
			var label = new Label();
			label.SetBinding(Label.TextProperty, path);
			return label;
		}

		private static Button CreateRewardsButton(string text, string parameter)
		{
			// CommandParameter is handed to the shared command so its handler can tell which
			// button was tapped; several buttons may send the same value.
			var button = new Button { Text = text, CommandParameter = parameter };
			button.SetBinding(Button.CommandProperty, nameof(RewardsViewModel.RewardsButtonTappedCommand));
			return button;
		}
	}
}
