/*
 * Subclass of the Xamarin.Forms SearchBar that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
	public class SearchBarWhite : SearchBar
	{
		public SearchBarWhite ()
		{
		}
	}
}
