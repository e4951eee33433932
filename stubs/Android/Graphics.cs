// Stand-in for Mono.Android's Android.Graphics (+ .Drawables) and Android.Webkit: bitmaps keep size, source and drawn text; a web view keeps the URL or page loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidHost;

namespace Android.Graphics
{
	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }
	[Flags] public enum PaintFlags { AntiAlias = 1 }

	public struct Color
	{
		readonly int _iArgb;
		public Color(int argb) { _iArgb = argb; }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { _iArgb = (a << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255); }
		public static explicit operator int(Color c) => c._iArgb;
		// The apps pass #RRGGBB or #AARRGGBB.
		public static Color ParseColor(string colorString)
		{
			var s = colorString ?? "";
			// Only #RRGGBB and #AARRGGBB are accepted here, and anything else throws
			// ArgumentException; Android's parseColor also takes color names such as red or gray.
			if (!s.StartsWith("#") || s.Length != 7 && s.Length != 9) throw new ArgumentException("Unknown color");
			var v = Convert.ToUInt32(s.Substring(1), 16);
			return new Color(unchecked((int)(s.Length == 7 ? v | 0xff000000 : v)));
		}
		public static Color Black => new Color(unchecked((int)0xff000000)); public static Color White => new Color(-1);
		public static Color Red => new Color(255, 0, 0); public static Color Green => new Color(0, 255, 0); public static Color Transparent => new Color(0);
		public override string ToString() => "#" + ((uint)_iArgb).ToString("x8");
	}

	public class Rect : Java.Lang.Object
	{
		public int Left, Top, Right, Bottom;
		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
	}

	public class Typeface : Java.Lang.Object { }

	public class Paint : Java.Lang.Object
	{
		public Paint() { }
		/// <summary>
		/// The flags are ignored in this stub.
		/// </summary>
		public Paint(PaintFlags flags) { }
		public Color Color { get; set; }
		public float TextSize { get; set; } = 12;
		public void SetStyle(Style style) { }
		/// <summary>
		/// The bounds here are an estimate of 0.55 × TextSize per character, with typeface and
		/// glyphs ignored, whereas Android measures the text; with a text size of 20 and five
		/// characters the box is 55 wide and 20 high.
		/// </summary>
		public void GetTextBounds(string text, int start, int end, Rect bounds) { bounds.Left = 0; bounds.Top = (int)-TextSize; bounds.Right = (int)((end - start) * TextSize * 0.55f); bounds.Bottom = 0; }
		public sealed class Style : Java.Lang.Object { Style() { } public static readonly Style Fill = new Style(), Stroke = new Style(), FillAndStroke = new Style(); }
	}

	// A bitmap keeps its size, where it came from and the text drawn on it; Compress writes them so DecodeFile reads them back.
	public class Bitmap : Java.Lang.Object
	{
		const string Magic = "ANDROIDHOST-BITMAP";
		internal string Source; internal readonly List<string> Texts = new List<string>();
		internal Bitmap(int width, int height, string source) { Width = width; Height = height; Source = source; }
		public int Width { get; }
		public int Height { get; }
		public Bitmap Copy(Config config, bool isMutable) => Scaled(Width, Height);
		internal Bitmap Scaled(int width, int height) { var b = new Bitmap(width, height, Source); b.Texts.AddRange(Texts); return b; }
		public void Recycle() { }
		/// <summary>
		/// Compress writes a text record of the magic, the size, the source and the drawn texts
		/// instead of PNG or JPEG data, and it ignores format and quality.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var bytes = Encoding.UTF8.GetBytes(string.Join("\n", new[] { Magic, Width + "x" + Height, Source ?? "" }.Concat(Texts)));
			stream.Write(bytes, 0, bytes.Length); return true;
		}
		public override string ToString() => "bitmap " + Width + "x" + Height + (Source != null ? " " + Source : "") + string.Concat(Texts.Select(t => " \"" + t + "\""));

		internal static Bitmap Read(byte[] data, string source)
		{
			var head = Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, Magic.Length));
			if (head == Magic)
			{
				var lines = Encoding.UTF8.GetString(data).Split('\n');
				var wh = lines[1].Split('x');
				var b = new Bitmap(int.Parse(wh[0]), int.Parse(wh[1]), lines[2] == "" ? null : lines[2]);
				b.Texts.AddRange(lines.Skip(3)); return b;
			}
			int w = 1, h = 1;
			// Only width and height are read, from a PNG header or a JPEG frame marker; no pixels
			// are decoded, and any other data gives a 1x1 bitmap.
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P') { w = Be(data, 16); h = Be(data, 20); }
			else if (data.Length > 4 && data[0] == 0xff && data[1] == 0xd8)
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xff) break;
					int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xc0 && marker <= 0xc2) { h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8]; break; }
					i += 2 + len;
				}
			return new Bitmap(w, h, source);
		}
		static int Be(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

		public sealed class Config : Java.Lang.Object { Config() { } public static readonly Config Argb8888 = new Config(); }
		public sealed class CompressFormat : Java.Lang.Object { CompressFormat() { } public static readonly CompressFormat Jpeg = new CompressFormat(), Png = new CompressFormat(); }
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds, InPurgeable;
			public int InSampleSize, OutWidth, OutHeight;
		}
		static Bitmap Decode(byte[] data, string source, Options o)
		{
			if (data == null) return null;
			var b = Bitmap.Read(data, source);
			int s = o != null && o.InSampleSize > 1 ? o.InSampleSize : 1;
			// Android rounds InSampleSize down to a power of two, but this stub divides by the
			// value as given, so 3 turns a 300-wide image into 100 wide rather than 150.
			if (s > 1) b = b.Scaled(Math.Max(1, b.Width / s), Math.Max(1, b.Height / s));
			if (o != null) { o.OutWidth = b.Width; o.OutHeight = b.Height; if (o.InJustDecodeBounds) return null; }
			return b;
		}
		public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), Path.GetFileName(pathName), opts) : null;
		public static Bitmap DecodeResource(Resources res, int id)
		{
			using var s = Device.Current.Table.OpenFile(id);
			if (s == null) return null;
			var m = new MemoryStream(); s.CopyTo(m);
			return Decode(m.ToArray(), "@drawable/" + Device.Current.Table.NameOf(id), null);
		}
	}

	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap _bBitmap;
		public Canvas(Bitmap bitmap) { _bBitmap = bitmap; }
		public int Save() => 1;
		/// <summary>
		/// Drawing only records the text on the bitmap; position and paint are ignored.
		/// </summary>
		public void DrawText(string text, float x, float y, Paint paint) => _bBitmap?.Texts.Add(text);
	}

}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		internal string Name;
		public int Alpha { get; set; } = 255;
		public void SetAlpha(int alpha) => Alpha = alpha;
		public void SetCallback(ICallback cb) { }
		public interface ICallback { }
		public override string ToString() => Name ?? GetType().Name;

		// A drawable resource: <animation-list> XML becomes an AnimationDrawable, anything else keeps its name.
		internal static Drawable FromResource(int id)
		{
			var t = Device.Current.Table;
			Drawable d = t.TryLoadXml(id)?.Root?.Name.LocalName == "animation-list" ? new AnimationDrawable() : new Drawable();
			d.Name = "@drawable/" + t.NameOf(id); return d;
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; Name = bitmap?.ToString(); }
		public BitmapDrawable(Resources res, Bitmap bitmap) : this(bitmap) { }
		public Bitmap Bitmap { get; }
	}

	public class LayerDrawable : Drawable
	{
		public LayerDrawable(Drawable[] layers) { Name = "layers(" + string.Join(", ", layers.Select(l => l?.ToString())) + ")"; }
	}

	public class AnimationDrawable : Drawable
	{
		public void Start() { }
	}

}

namespace Android.Webkit
{
	public class WebView : ViewGroup
	{
		readonly List<string> _lHistory = new List<string>(); WebViewClient _wvcClient = new WebViewClient();
		public WebView(Context context) : base(context) { }
		public string Url { get; private set; }
		public WebSettings Settings { get; } = new WebSettings();
		public void SetWebViewClient(WebViewClient client) => _wvcClient = client ?? new WebViewClient();
		string _sPage;
		public void LoadUrl(string url)
		{
			if (Url != null) _lHistory.Add(Url);
			// Nothing is fetched, and the client's OnPageStarted and OnPageFinished are never
			// called, unlike Android's WebView.
			Url = url; _sPage = null;
		}
		// A page given as data shows its text, each image as its address.
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			LoadUrl(baseUrl ?? "about:blank");
			var text = Regex.Replace(data ?? "", @"<img[^>]*?src\s*=\s*[""']([^""']*)[""'][^>]*>", " $1 ");
			_sPage = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(text, "<[^>]*>", " "), @"\s+", " ")).Trim();
		}
		// A link the user follows inside the page: the client may take it over, else the page loads.
		internal void Navigate(string url) { if (!_wvcClient.ShouldOverrideUrlLoading(this, url)) LoadUrl(url); }
		public bool CanGoBack() => _lHistory.Count > 0;
		public void GoBack() { if (!CanGoBack()) return; Url = _lHistory[^1]; _sPage = null; _lHistory.RemoveAt(_lHistory.Count - 1); }
		/// <summary>
		/// Only the current URL is saved, not the back and forward list that Android's WebView
		/// keeps.
		/// </summary>
		public Java.Lang.Object SaveState(Bundle outState) { outState.PutString("webview.url", Url); return null; }
		public Java.Lang.Object RestoreState(Bundle inState) { Url = inState?.GetString("webview.url") ?? Url; return null; }
		internal override string ScreenText => _sPage ?? Url;
		internal override bool ShowsLine => true;
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
		public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool LoadWithOverviewMode { get; set; }
		public bool UseWideViewPort { get; set; }
		public bool DomStorageEnabled { get; set; }
		public bool LoadsImagesAutomatically { get; set; } = true;
		public ZoomDensity DefaultZoom { get; set; }
		public void SetSupportZoom(bool support) { }
		public sealed class ZoomDensity : Java.Lang.Object { ZoomDensity() { } public static readonly ZoomDensity Far = new ZoomDensity(), Medium = new ZoomDensity(), Close = new ZoomDensity(); }
	}

	public class CookieManager : Java.Lang.Object
	{
		public static CookieManager Instance { get; } = new CookieManager();
		public void SetAcceptCookie(bool accept) { }
		public void Flush() { }
		/// <summary>
		/// The callback is never called here, whereas Android reports the result to it.
		/// </summary>
		public void RemoveAllCookies(Android.Webkit.IValueCallback callback) { }
	}

	public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }

	public class CookieSyncManager : Java.Lang.Object
	{
		/// <summary>
		/// Instance stays null until CreateInstance runs, whereas Android's getInstance throws
		/// IllegalStateException in that case.
		/// </summary>
		public static CookieSyncManager Instance { get; private set; }
		public static CookieSyncManager CreateInstance(Context context) => Instance ??= new CookieSyncManager();
		public void StartSync() { }
		public void StopSync() { }
	}
}
