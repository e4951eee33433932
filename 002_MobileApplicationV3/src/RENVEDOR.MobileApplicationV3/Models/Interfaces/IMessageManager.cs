/*
 * Contract for showing a brief alert that carries one message string.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public interface IMessageManager
    {
        void ShortAlert(string message);
    }
}
