// Part of the Android stand-in's device: builds views from the app's layout XML as LayoutInflater does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
	class Inflater
	{
		static readonly Dictionary<string, Type> Known = typeof(View).Assembly.GetTypes()
			.Where(t => t.IsPublic && typeof(View).IsAssignableFrom(t) && !t.IsAbstract)
			.GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.OrderBy(t => t.Namespace == "Android.Widget" ? 0 : 1).First());
		static readonly XNamespace A = ResourceTable.A;
		readonly Context _cContext;
		ResourceTable T => Device.Current.Table;
		internal Inflater(Context context) { _cContext = context; }

		internal View Inflate(int layout, ViewGroup root, bool attach)
		{
			View v;
			if ((layout >> 24) == 1) v = Framework(layout);
			else
			{
				var e = T.LoadXml("layout", layout).Root;
				if (e.Name.LocalName == "merge")
				{
					if (root == null || !attach) throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
					Children(e, root); return root;
				}
				v = Create(e, root);
			}
			if (root != null && attach) { root.AddView(v); return root; }
			return v;
		}

		// android.R.layout: the simple list, spinner and drop-down items are one text view (text1).
		View Framework(int layout)
		{
			return new TextView(_cContext) { Id = Android.Resource.Id.Text1 };
		}

		View Create(XElement e, ViewGroup parent)
		{
			var name = e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName;
			if (name == "fragment") return Fragment(e);
			var type = Resolve(name);
			View v;
			if (type == null) v = e.HasElements ? new FrameLayout(_cContext) : new View(_cContext);
			else
			{
				var attrs = new Attributes(e);
				var c2 = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
				v = (View)(c2 != null ? c2.Invoke(new object[] { _cContext, attrs }) : Activator.CreateInstance(type, _cContext));
			}
			if (type == null || type.Assembly == typeof(View).Assembly && !name.EndsWith(type.Name)) v.XmlName = name.Split('.').Last();
			Apply(e, v);
			if (v is ViewGroup g) Children(e, g);
			return v;
		}

		static readonly Dictionary<string, Type> Resolved = new Dictionary<string, Type>();
		static Type Resolve(string name)
		{
			if (!name.Contains('.')) return Known.TryGetValue(name, out var t) ? t : null;
			lock (Resolved)
			{
				if (Resolved.TryGetValue(name, out var r)) return r;
				r = new[] { Device.Current.App }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && !a.IsDynamic)
					.SelectMany(SafeTypes).FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(x));
				return Resolved[name] = r ?? (Known.TryGetValue(name.Split('.').Last(), out var k) ? k : null);
			}
		}
		static IEnumerable<Type> SafeTypes(Assembly a) { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); } }

		void Children(XElement e, ViewGroup parent)
		{
			foreach (var c in e.Elements())
			{
				var n = c.Name.LocalName;
				if (n == "requestFocus" || n == "tag") continue;
				if (n == "include")
				{
					var layout = T.ResolveRef((string)c.Attribute("layout"));
					var before = parent.ChildCount;
					var v = Inflate(layout, parent, true) == parent && parent.ChildCount > before ? parent.GetChildAt(parent.ChildCount - 1) : null;
					if (v != null && c.Attribute(A + "id") != null) v.Id = T.ResolveId((string)c.Attribute(A + "id"));
					if (v != null && c.Attribute(A + "visibility") != null) v.Visibility = Visibility((string)c.Attribute(A + "visibility"));
					if (v != null && c.Attribute(A + "layout_gravity") != null) v.LayoutGravity = Gravity(c);
					continue;
				}
				parent.AddView(Create(c, parent));
			}
		}

		// A <fragment> is created at once and added to the activity's fragment manager in a frame with its id.
		View Fragment(XElement e)
		{
			var cls = (string)e.Attribute(A + "name") ?? (string)e.Attribute("class");
			var type = SafeTypes(Device.Current.App).FirstOrDefault(t => string.Equals(t.FullName, cls, StringComparison.OrdinalIgnoreCase))
				?? throw new Android.Views.InflateException("Error inflating class fragment " + cls);
			var frame = new FrameLayout(_cContext); Apply(e, frame);
			var host = _cContext as FragmentActivity ?? (_cContext as ContextWrapper)?.BaseContext as FragmentActivity
				?? throw new Android.Views.InflateException("A <fragment> needs a FragmentActivity");
			host.SupportFragmentManager.AddInLayout((Fragment)Activator.CreateInstance(type, true), frame, (string)e.Attribute(A + "tag"));
			return frame;
		}

		void Apply(XElement e, View v)
		{
			string Attr(string n) => (string)e.Attribute(A + n);
			if (Attr("id") != null) v.Id = T.ResolveId(Attr("id"));
			if (Attr("visibility") != null) v.Visibility = Visibility(Attr("visibility"));
			if (Attr("enabled") == "false") v.Enabled = false;
			if (Attr("tag") != null) v.Tag = T.ResolveText(Attr("tag"));
			if (Attr("clickable") == "true") v.Clickable = true;
			if (Attr("layout_gravity") != null) v.LayoutGravity = Gravity(e);
			if (v is TextView tv)
			{
				if (Attr("text") != null) tv.Text = T.ResolveText(Attr("text"));
				if (Attr("hint") != null) tv.Hint = T.ResolveText(Attr("hint"));
				if (v is CompoundButton cb && Attr("checked") == "true") cb.Checked = true;
			}
			if (v is ImageView iv && (Attr("src") ?? (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == "srcCompat")) is string src)
			{
				int id = T.ResolveRef(src); if (id != 0) iv.SetImageResource(id);
			}
			if (v is RatingBar rb && Attr("rating") != null) rb.Rating = float.Parse(Attr("rating"), System.Globalization.CultureInfo.InvariantCulture);
			if (v is Android.Support.V7.Widget.Toolbar tb && (Attr("title") ?? (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == "title")) is string title) tb.Title = T.ResolveText(title);
			if (v is LinearLayout ll && Attr("orientation") == "vertical") ll.Orientation = Orientation.Vertical;
			if (Attr("entries") != null && T.ResolveArray(Attr("entries")) is string[] items)
			{
				if (v is AbsSpinner sp) sp.Adapter = new ArrayAdapter(_cContext, Android.Resource.Layout.SimpleSpinnerItem, 0, items);
				else if (v is AbsListView lv) lv.Adapter = new ArrayAdapter(_cContext, Android.Resource.Layout.SimpleListItem1, 0, items);
			}
		}

		static ViewStates Visibility(string value) => value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
		static GravityFlags Gravity(XElement e) => ((string)e.Attribute(A + "layout_gravity")).Split('|').Aggregate(GravityFlags.NoGravity, (f, g) => f | g switch
			{ "start" => GravityFlags.Start, "left" => GravityFlags.Left, "end" => GravityFlags.End, "right" => GravityFlags.Right, "center" => GravityFlags.Center, "top" => GravityFlags.Top, "bottom" => GravityFlags.Bottom, _ => 0 });

		class Attributes : Java.Lang.Object, IAttributeSet
		{
			readonly XElement _eElement; public Attributes(XElement e) { _eElement = e; }
			public string GetAttributeValue(string namespaceUri, string name) => (string)_eElement.Attribute(XName.Get(name, namespaceUri ?? ""));
			public int AttributeCount => _eElement.Attributes().Count();
		}
	}
}

namespace Android.Views
{
	public class InflateException : Java.Lang.Exception { public InflateException(string message) : base(message) { } }
}
