/*
 * Backs one child-age entry in a list of children, labelled by its one-based position.
 */
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class ChildrenViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the first child row shows the divider, so the group gets a single top line.
        /// </summary>
        public bool ShowTopDivider => CurrentChildCount == 1;

        public int CurrentChildCount { get; set; }

        public string DisplayText => $"Age of Child {CurrentChildCount}";

        public ICommand ChildAgeChangedCommand { get; }

        int _childAge = 1;
        public int ChildAge
        {
            get => _childAge;
            set
            {
                // Notifying only on a real change keeps bindings from refreshing when the same age
                // is set again.
                if (value != _childAge)
                {
                    _childAge = value;
                    OnPropertyChanged();
                }
            }
        }

        public ChildrenViewModel(int childCount)
        {
            CurrentChildCount = childCount;
        }
    }
}
