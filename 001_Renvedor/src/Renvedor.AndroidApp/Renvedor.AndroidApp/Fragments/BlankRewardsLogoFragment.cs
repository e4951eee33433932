/*
 * Shows a fragment whose whole content is the Fragment_BlankRewardsLogo layout, with no data or
 * behavior of its own.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Net;

using Renvedor.Mobile.AL;

namespace Renvedor.AndroidApp
{
    public class BlankRewardsLogoFragment : FragmentBase
    {
        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            // Inflating with attachToRoot false leaves it to the fragment manager to add the view
            // to the container.
            View vbBlank = liInflater.Inflate(Resource.Layout.Fragment_BlankRewardsLogo, vgContainer, false);

            return vbBlank;
        }
    }
}
