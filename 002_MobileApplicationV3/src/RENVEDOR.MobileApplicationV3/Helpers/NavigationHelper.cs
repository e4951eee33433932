/*
 * Switches a bottom navigation button between its active and inactive looks by giving its label
 * and highlight bar styles looked up by key in the application's resources.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class NavigationHelper
    {
        public static void MakeBottomButtonActive(Label label, BoxView highlightBar)
        {
            // The resource dictionary indexer throws when a key is missing, so all four style keys
            // must exist in Application.Current.Resources.
            label.Style = (Style)Application.Current.Resources["label_bottom_button_active"];
            highlightBar.Style = (Style)Application.Current.Resources["highlighter_bottom_button_active"];
        }

        public static void MakeBottomButtonInactive(Label label, BoxView highlightBar)
        {
            label.Style = (Style)Application.Current.Resources["label_bottom_button_inactive"];
            highlightBar.Style = (Style)Application.Current.Resources["highlighter_bottom_button_inactive"];
        }
    }
}
