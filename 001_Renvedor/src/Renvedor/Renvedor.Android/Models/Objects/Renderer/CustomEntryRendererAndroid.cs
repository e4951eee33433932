/*
 * Android Material renderer, registered for the shared CustomEntry, that hides the entry's outline
 * box. The stroke is removed after the base renderer has built the native control.
 */
using Android.Graphics;

using Xamarin.Forms;
using Xamarin.Forms.Material.Android;
using Xamarin.Forms.Platform.Android;
using static Android.Resource;

[assembly: ExportRenderer(typeof(Renvedor.MobileApplicationV3.Models.Objects.UI.CustomEntry), typeof(Renvedor.MobileApplicationV3.Droid.Models.Objects.Renderer.CustomEntryRendererAndroid))]

namespace Renvedor.MobileApplicationV3.Droid.Models.Objects.Renderer
{
    public class CustomEntryRendererAndroid : MaterialEntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control can still be null here, so the stroke widths are only changed once a native
            // view exists.
            if (Control != null)
            {
                // Both widths are zeroed so the border stays hidden whether or not the field has
                // focus.
                Control.BoxStrokeWidth = 0;

                Control.BoxStrokeWidthFocused = 0;
            }
        }

        public CustomEntryRendererAndroid(Android.Content.Context context) : base(context)
        {
        }
    }
}
