/*
 * Builds an AmenityViewModel from a label, additional text and a source string, copying each into
 * its matching property without checks.
 */
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class AmenityViewModelFactory
    {
        public static AmenityViewModel Construct(string text, string additionalText, string source)
        {
            return new AmenityViewModel
            {
                Text = text,
                AdditionalText = additionalText,
                Source = source
            };
        }
    }
}
