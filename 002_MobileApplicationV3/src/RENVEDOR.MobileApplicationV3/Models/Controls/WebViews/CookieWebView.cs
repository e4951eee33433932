/*
 * Extends WebView with an auth token that is stored as a cookie for the host of
 * AppSettings.CookieUrl. It also replaces the Navigated and Navigating events with versions whose
 * arguments carry the URL and, after navigation, the cookies. OnNavigated and OnNavigating are
 * public, so outside code raises them.
 */
using System;
using System.Net;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.Controls
{
    public delegate void WebViewNavigatedHandler(object sender, CookieNavigatedEventArgs e);
    public delegate void WebViewNavigatingHandler(object sender, CookieNavigationEventArgs e);
    public class CookieWebView : WebView
    {
        string _authToken;

        public string AuthToken
        {
            get { return _authToken; }
            // A non-empty token adds an Auth_Token cookie for path "/" that expires ten days from
            // local now. A null or empty token is stored but adds nothing and removes no earlier
            // cookie, and nothing is added while Cookies is null.
            set
            {
                _authToken = value;
                if (!String.IsNullOrEmpty(_authToken))
                {
                    var uri = new Uri(AppSettings.CookieUrl, UriKind.RelativeOrAbsolute);
                    var cookie = new Cookie()
                    {
                        Name = "Auth_Token",
                        Expires = DateTime.Now.AddDays(10),
                        Value = _authToken,
                        Domain = uri.Host,
                        Path = "/"
                    };
                    Cookies?.Add(cookie);
                }
            }
        }

        /// <summary>
        /// The new keyword hides the base events, so handlers attached through a WebView-typed
        /// reference go to the base events instead.
        /// </summary>
        public new event WebViewNavigatedHandler Navigated;
        public new event WebViewNavigatingHandler Navigating;

        public virtual void OnNavigated(CookieNavigatedEventArgs args)
        {
            WebViewNavigatedHandler handler = Navigated;
            if (handler != null)
            {
                handler(this, args);

                // Cookies are taken over only when a handler is attached, and only after it has
                // run. A non-empty collection replaces the whole container, so cookies absent from
                // it are dropped.
                if (args?.Cookies != null)
                {
                    var webUrl = new Uri(AppSettings.CookieUrl, UriKind.RelativeOrAbsolute);

                    var cookieContainer = new System.Net.CookieContainer();
                    cookieContainer.Add(webUrl, args.Cookies);

                    if (args.Cookies.Count > 0 && webUrl != null)
                    {
                        Cookies = cookieContainer;
                    }
                }
            }
        }

        public virtual void OnNavigating(CookieNavigationEventArgs args)
        {
            Navigating?.Invoke(this, args);
        }
    }

    public class CookieNavigationEventArgs : EventArgs
    {
        //
        // Summary:
        //     Gets the URL that is navigating.
        public string Url { get; set; }
    }
    public class CookieNavigatedEventArgs : CookieNavigationEventArgs
    {
        public CookieCollection Cookies { get; set; }

        public CookieNavigationMode NavigationMode { get; set; }
    }
}
