/*
 * Routes each link the page follows back into the same WebView through LoadUrl.
 */
using Android.Content;
using Android.Graphics;
using Android.Webkit;

namespace Renvedor.Mobile.AL.Campground
{
  public class CampReserveWebViewClient : WebViewClient
  { 
    public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView wvView, string sUrl) 
    { 
      wvView.LoadUrl(sUrl); 

      return false; 
    } 
  } 
}
