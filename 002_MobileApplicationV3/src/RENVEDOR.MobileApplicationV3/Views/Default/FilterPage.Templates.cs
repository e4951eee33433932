/*
 * Gives the filter page's nested segmentation template an internal object array field.
 */
namespace Renvedor.MobileApplicationV3.Views
{
    public partial class FilterPage
    {
        private sealed partial class SegmentationTemplate
        {
            internal object[] parentValues;
        }
    }
}
