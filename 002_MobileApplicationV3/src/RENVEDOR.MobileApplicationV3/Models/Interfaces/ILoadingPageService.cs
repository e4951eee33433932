/*
 * Contract to set up a loading page from a ContentPage and to show or hide it.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    public interface ILoadingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage);

        void ShowLoadingPage();

        void HideLoadingPage();
    }
}
