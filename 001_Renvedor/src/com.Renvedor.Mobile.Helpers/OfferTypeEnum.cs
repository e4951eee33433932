/*
 * Offer types to choose from. All is the default zero value.
 */
namespace Renvedor.Mobile.Helpers
{
    public enum OfferTypeEnum
    {
        All,
        Mobile,
        Printable
    }
}
