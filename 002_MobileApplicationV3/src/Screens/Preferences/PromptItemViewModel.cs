/*
 * Holds the text, icon and button settings of one preference prompt, identified by a PromptType;
 * its properties are plain auto-properties, and this class never raises its PropertyChanged event.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Renvedor.MobileApplicationV3.Resx;
using System.ComponentModel;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class PromptItemViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public PromptType Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string IconCode { get; set; }
        /// <summary>
        /// Both buttons start visible with the allow and not-now texts.
        /// </summary>
        public string YesButtonText { get; set; } = AppResources._allow;
        public string NoButtonText { get; set; } = AppResources._not_now;

        public bool IsYesButtonVisible { get; set; } = true;
        public bool IsNoButtonVisible { get; set; } = true;
        public bool AreButtonsVisible { get; set; } = true;
    }

}
