/*
 * Describes one child in an availability search, by age only.
 */
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    public class Children
    {
        public int Age { get; set; }

        public Children()
        {
        }
    }
}
