/*
 * Sets up the four main tabs in a fixed order: home, find, reservations and my stuff.
 */
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Views.Reservations;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public class HomeTabbedPage : TabbedPage
    {
        public HomeTabbedPage()
        {
            Children.Add(new HomePage());
            Children.Add(new FindRenvedorPage { Title = AppResources.Menu_Find_A_Renvedor });
            Children.Add(new ReservationsTabPage { Title = AppResources.Menu_My_Reservations });
            Children.Add(new MyStuffPage { Title = AppResources.Menu_My_Stuff });
        }

        /// <summary>
        /// Index follows the order of the tabs above, so 2 picks reservations; any index outside 0
        /// to 3 throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetChildrenView(int index)
        {
            CurrentPage = Children[index];
        }
    }
}
