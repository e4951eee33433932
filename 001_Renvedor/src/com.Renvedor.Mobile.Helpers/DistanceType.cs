/*
 * The two distance units. Miles is the default zero value and Kilometers is 1.
 */
namespace Renvedor.Mobile.Helpers
{
    public enum DistanceType
    {
        Miles,
        Kilometers
    }
}
