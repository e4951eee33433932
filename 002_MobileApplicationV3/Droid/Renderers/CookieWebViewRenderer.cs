/*
 * Android renderer for CookieWebView that reports page loads back to the shared control. It swaps
 * in its own web view client, which calls OnNavigating when a page starts loading and OnNavigated
 * when it finishes, each with the page URL.
 */
using Android.Content;
using Android.Graphics;
using Renvedor.MobileApplicationV3.Droid.Renderers;
using Renvedor.MobileApplicationV3.Models.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CookieWebView), typeof(CookieWebViewRenderer))]
namespace Renvedor.MobileApplicationV3.Droid.Renderers
{
    public class CookieWebViewRenderer : WebViewRenderer
    {
        public CookieWebViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Forms calls this while building the native view, so every page load of this renderer
        /// goes through the client below.
        /// </summary>
        protected override FormsWebViewClient GetWebViewClient()
        {
            return new CookieWebViewClient(this);
        }

        private class CookieWebViewClient : FormsWebViewClient
        {
            private readonly CookieWebViewRenderer _renderer;

            public CookieWebViewClient(CookieWebViewRenderer renderer) : base(renderer)
            {
                _renderer = renderer;
            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
            {
                // The base call runs first so the standard Forms handling is done before the
                // control's own event fires.
                base.OnPageStarted(view, url, favicon);
                ((CookieWebView)_renderer.Element).OnNavigating(new CookieNavigationEventArgs { Url = url });
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                // The cast holds because this renderer is exported only for CookieWebView.
                base.OnPageFinished(view, url);
                ((CookieWebView)_renderer.Element).OnNavigated(new CookieNavigatedEventArgs { Url = url });
            }
        }
    }
}
