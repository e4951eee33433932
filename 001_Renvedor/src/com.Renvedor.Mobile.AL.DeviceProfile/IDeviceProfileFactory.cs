/*
 * Declares a factory that builds a DeviceProfile through Construct.
 */
namespace Renvedor.Mobile.Models
{
    public interface IDeviceProfileFactory
    {
        DeviceProfile Construct();
    }
}
