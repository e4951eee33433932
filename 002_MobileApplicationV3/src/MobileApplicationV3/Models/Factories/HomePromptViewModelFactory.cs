/*
 * Copies a preference prompt item into a new prompt view model, field by field, with no conversion
 * or defaults added.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class HomePromptViewModelFactory
    {
        public PromptItemViewModel Construct(PromptItem promptItem)
        {
            // A null promptItem is not guarded and throws on the first property read. The button
            // visibility flags are copied as stored, not recomputed.
            return new PromptItemViewModel
            {
                Id = promptItem.Id,
                Title = promptItem.Title,
                Message = promptItem.Message,
                IconCode = promptItem.IconCode,
                YesButtonText = promptItem.YesButtonText,
                NoButtonText = promptItem.NoButtonText,
                IsYesButtonVisible = promptItem.IsYesButtonVisible,
                IsNoButtonVisible = promptItem.IsNoButtonVisible,
                AreButtonsVisible = promptItem.AreButtonsVisible
            };
        }
    }
}
