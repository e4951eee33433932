/*
 * A ScrollView subclass that adds no behavior, with an empty constructor.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.Controls
{
    public class InnerScrollView : ScrollView
	{
		public InnerScrollView ()
		{
		}
	}
}
