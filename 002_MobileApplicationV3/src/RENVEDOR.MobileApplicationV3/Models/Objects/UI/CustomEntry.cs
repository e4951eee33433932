/*
 * An Entry subclass that adds no members and gives the control a type of its own.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.Objects.UI
{
    public class CustomEntry : Entry
    {
    }
}
