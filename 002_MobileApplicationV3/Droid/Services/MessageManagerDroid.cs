/*
 * Shows a short Android toast.
 */
using Android.Widget;
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;

[assembly: Xamarin.Forms.Dependency(typeof(MessageManagerDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class MessageManagerDroid : IMessageManager
    {
        public void ShortAlert(string message)
        {
            // The application context lets this work without an activity.
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
