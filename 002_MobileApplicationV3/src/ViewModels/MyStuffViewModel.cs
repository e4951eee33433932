/*
 * Reassigning MyStuffLinks raises no property-change notification; only the collection's own
 * events fire.
 */
using System.Collections.ObjectModel;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class MyStuffViewModel
    {
        public ObservableCollection<MyStuffLink> MyStuffLinks { get; set; }
    }
}
