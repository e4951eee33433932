/*
 * Routing effect that marks an entry as a username or password field for autofill, resolved by
 * name to a platform effect.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Effects
{
    public enum AutofillContentType
    {
        Username,
        Password
    }

    public class AutofillEffect : RoutingEffect
    {
        public AutofillContentType Type { get; set; }

        /// <summary>
        /// Resolution needs a platform effect registered under group "Renvedor" and name
        /// "AutofillEffect".
        /// </summary>
        public AutofillEffect() : base("Renvedor.AutofillEffect")
        {
        }
    }
}
