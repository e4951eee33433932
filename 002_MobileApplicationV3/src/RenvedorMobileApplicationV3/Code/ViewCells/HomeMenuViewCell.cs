/*
 * ViewCell subclass whose constructor sets no view and adds no behavior.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    public class HomeMenuViewCell : ViewCell
    {
        public HomeMenuViewCell()
        {
        }
    }
}
