using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;

[assembly: Xamarin.Forms.Dependency(typeof(CrossAutofillManagerDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class CrossAutofillManagerDroid : ICrossAutofillManager
    {
        public void Commit()
        {
            // The device has no autofill service to hand the signed-in credentials to.
        }
    }
}
