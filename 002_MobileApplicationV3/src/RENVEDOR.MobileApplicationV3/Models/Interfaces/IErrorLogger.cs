/*
 * Declares a memberless interface whose instances BaseApiBLL passes to each BaseClient it creates.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public interface IErrorLogger
    {
    }
}
