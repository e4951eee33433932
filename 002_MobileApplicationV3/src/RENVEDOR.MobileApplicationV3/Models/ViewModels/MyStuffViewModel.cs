/*
 * Holds the observable list of links a My Stuff view binds to.
 */
using System.Collections.ObjectModel;

namespace Renvedor.MobileApplicationV3.Models.ViewModels
{
    public class MyStuffViewModel
    {
        public ObservableCollection<MyStuffLink> MyStuffLinks { get; set; }
    }
}
