/*
 * Holds the summary text and a flag for whether it is shown, raising change notifications through
 * the base class so bound views refresh when either value changes.
 */
namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class ActivityPageViewModel: BaseViewModel
    {
        private string _summaryText;
        private bool _isSummaryVisible;

        public string SummaryText 
        {
            get
            {
                return _summaryText;
            }
            set
            {
                // Strings compare by value here, so assigning equal text raises no notification
                // and bindings are not refreshed needlessly.
                if (_summaryText != value)
                {
                    _summaryText = value;
                    OnPropertyChanged(nameof(SummaryText));
                }
            }
        }

        public bool IsSummaryVisible
        {
            get
            {
                return _isSummaryVisible;
            }
            set
            {
                if (_isSummaryVisible != value)
                {
                    _isSummaryVisible = value;
                    OnPropertyChanged(nameof(IsSummaryVisible));
                }
            }
        }
    }
}
