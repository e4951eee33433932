/*
 * Hides the soft keyboard of whichever activity is currently shown.
 */
using Android.Content;
using Android.Views.InputMethods;
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(KeyboardHelperDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class KeyboardHelperDroid : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var activity = Xamarin.Essentials.Platform.CurrentActivity;
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            // The window token of the decor view works whichever view has focus; flag 0 means no
            // hide options are set.
            inputMethodManager.HideSoftInputFromWindow(activity.Window.DecorView.WindowToken, 0);
        }
    }
}
