/*
 * Declares saving campground data bytes to update results, and extracting core data.
 */
namespace Renvedor.Mobile.Models
{
    public interface IContentUpdaterFactory
    {
        ContentUpdateResults SaveCampgroundData(byte[] bCampgroundData);

        void ExtractCoreData();
    }
}
