/*
 * Supplies property-change notification to derived view models and resolves an event tracker from
 * the Xamarin.Forms dependency service each time an instance is constructed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public Models.IEventTracker _eventTracker;

        public BaseViewModel()
        {
            _eventTracker = DependencyService.Get<Models.IEventTracker>();
        }

        /// <summary>
        /// When propertyName is omitted, CallerMemberName fills it with the calling member's name;
        /// ?. skips raising the event when nothing is subscribed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
