/*
 * Declares a class with no state or behaviour beyond a parameterless constructor that does
 * nothing.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models.Objects;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    public class VkrBLL
    {
        public VkrBLL()
        {
        }
    }
}
