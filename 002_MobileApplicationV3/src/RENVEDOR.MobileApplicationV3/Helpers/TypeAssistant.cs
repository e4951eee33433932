/*
 * Declares the TypeAssistant helper class, which defines no members.
 */
namespace Renvedor.MobileApplicationV3.Helpers
{
    public class TypeAssistant
    {
    }
}
