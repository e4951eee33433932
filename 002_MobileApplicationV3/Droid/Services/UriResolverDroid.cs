/*
 * Turns a URI string into its normalised string form by parsing it with Android's Uri class, and
 * registers this as the Xamarin.Forms dependency for IUriResolver.
 */
using Renvedor.MobileApplicationV3.Droid.Services;
using Renvedor.MobileApplicationV3.Models;

[assembly: Xamarin.Forms.Dependency(typeof(UriResolverDroid))]
namespace Renvedor.MobileApplicationV3.Droid.Services
{
    public class UriResolverDroid : IUriResolver
    {
        public string GetUriString(string uri)
        {
            return Android.Net.Uri.Parse(uri).ToString();
        }
    }
}
