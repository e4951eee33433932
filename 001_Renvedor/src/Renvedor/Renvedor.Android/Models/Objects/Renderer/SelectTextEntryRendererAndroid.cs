/*
 * Android entry renderer that selects all text when the field gains focus and draws the selection
 * in a fixed highlight colour, once the base renderer has built the native view.
 */
using Android.Graphics;

using Xamarin.Forms;
using Xamarin.Forms.Material.Android;
using Xamarin.Forms.Platform.Android;
using static Android.Resource;

namespace Renvedor.MobileApplicationV3.Droid.Models.Objects.Renderer
{
    public class SelectTextEntryRendererAndroid : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetHighlightColor(Android.Graphics.Color.ParseColor("#D3D3D3"));
                // Selecting everything on focus means typing replaces the current value instead of
                // adding to it.
                Control.SetSelectAllOnFocus(true);
            }
        }

        public SelectTextEntryRendererAndroid(Android.Content.Context context) : base(context)
        {
        }
    }
}
