/*
 * Declares a cross-platform contract whose only member is Commit.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public interface ICrossAutofillManager
    {
        void Commit();
    }
}
