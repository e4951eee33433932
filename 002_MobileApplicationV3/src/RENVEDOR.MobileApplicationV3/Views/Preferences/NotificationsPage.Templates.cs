/*
 * Holds a page reference and parent values; LoadDataTemplate builds the page's
 * subscribed-campground template and returns its created content.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Preferences
{
    public partial class NotificationsPage
    {
        private sealed class SubscribedCampgroundTemplate
        {
            internal object[] parentValues;
            internal NotificationsPage root;

            internal object LoadDataTemplate() => root.CreateSubscribedCampgroundTemplate().CreateContent();
        }
    }
}
