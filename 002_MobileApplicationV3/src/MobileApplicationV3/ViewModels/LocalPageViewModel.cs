/*
 * Holds the text and visibility of three summary blocks on the local page: attractions, recreation
 * and events. Each property raises a change notification only when its value actually changes, so
 * the page can set them repeatedly without redundant redraws. Text and visibility are separate, so
 * a summary can keep its text while hidden.
 */
namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class LocalPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Each summary has a text field and a matching visibility flag; the flags start false, so
        /// all summaries are hidden until set.
        /// </summary>
        private string _attractionSummaryText;
        private bool _isAttractionSummaryVisible;
        private string _recreationSummaryText;
        private bool _isRecreationSummaryVisible;
        private string _eventSummaryText;
        private bool _isEventSummaryVisible;

        public string AttractionSummaryText
        {
            get
            {
                return _attractionSummaryText;
            }
            set
            {
                // String inequality is ordinal, so a change in case alone still counts as a
                // change.
                if (_attractionSummaryText != value)
                {
                    _attractionSummaryText = value;
                    OnPropertyChanged(nameof(AttractionSummaryText));
                }
            }
        }

        public bool IsAttractionSummaryVisible
        {
            get
            {
                return _isAttractionSummaryVisible;
            }
            set
            {
                // Visibility changes notify only this flag; the text binding is not touched.
                if (_isAttractionSummaryVisible != value)
                {
                    _isAttractionSummaryVisible = value;
                    OnPropertyChanged(nameof(IsAttractionSummaryVisible));
                }
            }
        }

        public string RecreationSummaryText
        {
            get
            {
                return _recreationSummaryText;
            }
            set
            {
                // Ordinal comparison; null and an empty string count as different.
                if (_recreationSummaryText != value)
                {
                    _recreationSummaryText = value;
                    OnPropertyChanged(nameof(RecreationSummaryText));
                }
            }
        }

        public bool IsRecreationSummaryVisible
        {
            get
            {
                return _isRecreationSummaryVisible;
            }
            set
            {
                if (_isRecreationSummaryVisible != value)
                {
                    _isRecreationSummaryVisible = value;
                    OnPropertyChanged(nameof(IsRecreationSummaryVisible));
                }
            }
        }

        public string EventSummaryText
        {
            get
            {
                return _eventSummaryText;
            }
            set
            {
                // Ordinal comparison; null and an empty string count as different.
                if (_eventSummaryText != value)
                {
                    _eventSummaryText = value;
                    OnPropertyChanged(nameof(EventSummaryText));
                }
            }
        }

        public bool IsEventSummaryVisible
        {
            get
            {
                return _isEventSummaryVisible;
            }
            set
            {
                // Visibility changes notify only this flag; the text binding is not touched.
                if (_isEventSummaryVisible != value)
                {
                    _isEventSummaryVisible = value;
                    OnPropertyChanged(nameof(IsEventSummaryVisible));
                }
            }
        }
    }
}
