/*
 * Declares a factory that builds a ContentProfile through Construct.
 */
namespace Renvedor.Mobile.Models
{
    public interface IContentProfileFactory
    {
        ContentProfile Construct();
    }
}
