// Part of the Android stand-in's device: builds views from the app's layout XML as LayoutInflater does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
	// The apps' layouts name the stand-in's views (some by their full Java name) and set only the attributes Apply reads.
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
			// android.R.layout: the simple list, spinner and drop-down items are one text view (text1).
			var v = (layout >> 24) == 1 ? new TextView(_cContext) { Id = Android.Resource.Id.Text1 } : Create(T.LoadXml("layout", layout).Root);
			if (root != null && attach) { root.AddView(v); return root; }
			return v;
		}

		View Create(XElement e)
		{
			var name = e.Name.LocalName.Split('.').Last();
			View v;
			// A tag that matches no known view becomes a FrameLayout if it has children, or else a
			// plain View named after the tag, where Android's LayoutInflater throws an
			// InflateException.
			if (Known.TryGetValue(name, out var type)) v = (View)Activator.CreateInstance(type, _cContext);
			else { v = e.HasElements ? new FrameLayout(_cContext) : new View(_cContext); v.XmlName = name; }
			Apply(e, v);
			if (v is ViewGroup g) foreach (var c in e.Elements()) g.AddView(Create(c));
			return v;
		}

		void Apply(XElement e, View v)
		{
			string Attr(string n) => (string)e.Attribute(A + n);
			if (Attr("id") != null) v.Id = T.ResolveId(Attr("id"));
			if (Attr("visibility") != null) v.Visibility = Attr("visibility") == "gone" ? ViewStates.Gone : Attr("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if (Attr("layout_gravity") != null) v.LayoutGravity = Attr("layout_gravity").Split('|').Aggregate(GravityFlags.NoGravity, (f, g) => f | g switch
				{ "start" => GravityFlags.Start, "left" => GravityFlags.Left, "end" => GravityFlags.End, "right" => GravityFlags.Right, "center" => GravityFlags.Center, "top" => GravityFlags.Top, "bottom" => GravityFlags.Bottom, _ => 0 });
			if (v is TextView tv)
			{
				if (Attr("text") != null) tv.Text = T.ResolveText(Attr("text"));
				if (Attr("hint") != null) tv.Hint = T.ResolveText(Attr("hint"));
				if (v is CompoundButton cb && Attr("checked") == "true") cb.Checked = true;
			}
			if (T.ResolveRef(Attr("background")) is int bg && bg != 0) v.SetBackgroundResource(bg);
			if (v is ImageView iv && Attr("src") != null && T.ResolveRef(Attr("src")) is int id && id != 0) iv.SetImageResource(id);
			if (v is AbsSpinner sp && T.ResolveArray(Attr("entries")) is string[] items) sp.Adapter = new ArrayAdapter(_cContext, Android.Resource.Layout.SimpleSpinnerItem, 0, items);
		}
	}
}
