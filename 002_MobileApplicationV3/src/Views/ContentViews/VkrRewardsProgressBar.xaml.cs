/*
 * Turns a bindable point total into a progress bar value and sets the bar height from the
 * accessibility font setting. Changing Points runs the change callback, which computes the
 * fraction with CalculateProgressBar and assigns it on the main thread; the constructor sets the
 * height once, after the XAML loads.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VkrRewardsProgressBar : ContentView
    {
        public static readonly BindableProperty PointsProperty =
         BindableProperty.CreateAttached("Points", typeof(double), typeof(ProgressBar), 0.0, BindingMode.TwoWay, null, PointsPropertyChanged);

        static void PointsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            VkrRewardsProgressBar content = bindable as VkrRewardsProgressBar;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                content.ProgressBar.Progress = CalculateProgressBar((double)newValue);
            });
        }

        public double Points
        {
            get => (double)GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }

        public VkrRewardsProgressBar()
        {
            InitializeComponent();
            SetVkrRewardsBarHeight();
        }

        void SetVkrRewardsBarHeight()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The bar is 85 units tall with accessible font sizes and 70 otherwise.
                vkrRewardsProgressBar.HeightRequest =
                    AccessibilityHelper.HasAccessibleFontSizes ? 85 : 70;
            });
        }

        static double CalculateProgressBar(double points)
        {
            double minProgressBarUnit = .02;
            double goldenMiddleNumber = .5;

            // Zero points still shows a 0.02 sliver rather than an empty bar.
            if (points == 0)
                return minProgressBarUnit;
            if (points < 6500)
            {
                // Below 6500 points the bar fills the first half, e.g. 3250 gives 0.5 * (0.02 +
                // 0.5) = 0.26.
                double silverProgress = minProgressBarUnit + points / 6500.0;
                return goldenMiddleNumber * silverProgress;
            }
            if (points < 20000)
            {
                // From 6500 up to 20000 the second half fills linearly, e.g. 13250 gives 0.5 + 0.5
                // * (6750 / 13500) = 0.75.
                double goldProgress = .5 * ((points - 6500) / 13500);
                return goldenMiddleNumber + goldProgress;
            }

            // At 20000 points or more the bar is full.
            return 1;
        }
    }
}
