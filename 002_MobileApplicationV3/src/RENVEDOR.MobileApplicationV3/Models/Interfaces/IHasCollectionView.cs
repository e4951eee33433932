/*
 * Lets a view expose its CollectionView, and lets a view model hold a reference to that view.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.Interfaces
{
    public interface IHasCollectionView
    {
        CollectionView CollectionView { get; }
    }

    public interface IHasCollectionViewModel
    {
        IHasCollectionView View { get; set; }
    }
}
