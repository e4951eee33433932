// Part of the Android stand-in's device: the app's resources (Resource class ids, res/ values, layouts, menus, drawables, assets) read from the app assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace AndroidHost
{
	public class ResourceTable
	{
		public static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
		// The kinds of resource the apps use (values: strings and string arrays).
		static readonly Dictionary<string, string> Kinds = new Dictionary<string, string> {
			{ "Layout", "layout" }, { "Id", "id" }, { "String", "string" }, { "Drawable", "drawable" }, { "Array", "array" }, { "Menu", "menu" } };
		readonly Assembly _aApp;
		readonly Dictionary<int, (string Kind, string Name)> _dById = new Dictionary<int, (string, string)>();
		readonly Dictionary<(string Kind, string Name), int> _dByName = new Dictionary<(string, string), int>();
		readonly Dictionary<string, string> _dStrings = new Dictionary<string, string>();
		readonly Dictionary<string, string[]> _dArrays = new Dictionary<string, string[]>();
		readonly Dictionary<(string Dir, string Name), string> _dFiles = new Dictionary<(string, string), string>();
		readonly Dictionary<string, XDocument> _dXml = new Dictionary<string, XDocument>();
		readonly string[] _aAssets;

		internal ResourceTable(Assembly app, bool largeScreen)
		{
			_aApp = app;
			foreach (var t in new[] { typeof(Android.Resource) }.Concat(app.GetTypes().Where(t => t.Name == "Resource" && !t.IsNested)))
				foreach (var n in t.GetNestedTypes())
				{
					if (!Kinds.TryGetValue(n.Name, out var kind)) continue;
					foreach (var f in n.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					{
						// Framework names are made by putting an underscore only before a capital
						// that follows a lowercase letter or digit, so Text1 gives android:text1
						// but SimpleListItem1 gives android:simple_list_item1, where Android's own
						// name is simple_list_item_1.
						var name = t == typeof(Android.Resource) ? "android:" + Regex.Replace(f.Name, "([a-z0-9])([A-Z])", "$1_$2").ToLowerInvariant() : f.Name;
						int id = (int)(f.IsLiteral ? f.GetRawConstantValue() : f.GetValue(null));
						_dById[id] = (kind, name); _dByName[(kind, name)] = id;
					}
				}
			var names = app.GetManifestResourceNames();
			if (names.Contains("AndroidManifest.xml")) Manifest = Load("AndroidManifest.xml");
			_aAssets = names.Where(n => n.StartsWith("assets/")).Select(n => n.Substring(7)).ToArray();
			// Default folders (layout/, values/) win over qualified ones (layout-land/, values-fr/); on a large screen the -large layouts and drawables win over both.
			int Rank(string dir) => largeScreen && dir.Split('-').Contains("large") ? 0 : dir.Contains('-') ? 2 : 1;
			foreach (var r in names.Where(n => n.StartsWith("res/")).OrderBy(n => Rank(n.Split('/')[1])).ThenBy(n => n, StringComparer.Ordinal))
			{
				var parts = r.Split('/'); if (parts.Length != 3) continue;
				var dir = parts[1].Split('-')[0]; var file = parts[2]; var name = file.Substring(0, file.IndexOf('.') < 0 ? file.Length : file.IndexOf('.'));
				if (dir == "values") { LoadValues(r, parts[1] == "values"); continue; }
				if (!_dFiles.ContainsKey((dir, name))) _dFiles[(dir, name)] = r;
			}
		}

		void LoadValues(string resource, bool isDefault)
		{
			XDocument doc; try { doc = Load(resource); } catch { return; }
			foreach (var e in doc.Root.Elements())
			{
				var name = ((string)e.Attribute("name"))?.Replace('.', '_'); if (name == null) continue;
				var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
				if (kind == "string-array" || kind == "array" || kind == "integer-array") { if (isDefault || !_dArrays.ContainsKey(name)) _dArrays[name] = e.Elements("item").Select(i => Text(i)).ToArray(); }
				else if (kind == "string" && (isDefault || !_dStrings.ContainsKey(name))) _dStrings[name] = Text(e);
			}
		}

		// Android's rules for string values: quotes keep spaces, otherwise runs of white space become one; backslash escapes.
		static string Text(XElement e)
		{
			var s = e.Value; bool quoted = s.Length > 1 && s.Trim().StartsWith("\"") && s.Trim().EndsWith("\"");
			s = quoted ? s.Trim().Substring(1, s.Trim().Length - 2) : Regex.Replace(s, @"\s+", " ").Trim();
			return Regex.Replace(s, @"\\(u[0-9a-fA-F]{4}|.)", m => m.Groups[1].Value[0] switch
			{
				'n' => "\n", 't' => "\t", 'u' => ((char)Convert.ToInt32(m.Groups[1].Value.Substring(1), 16)).ToString(), _ => m.Groups[1].Value
			});
		}

		XDocument Load(string resource)
		{
			lock (_dXml)
			{
				if (_dXml.TryGetValue(resource, out var d)) return d;
				using var s = _aApp.GetManifestResourceStream(resource);
				return _dXml[resource] = XDocument.Load(s);
			}
		}

		public string NameOf(int id) => _dById.TryGetValue(id, out var e) ? e.Name : "0x" + id.ToString("x");
		public string IdName(int id) => id == 0 || id == -1 ? null : NameOf(id);
		public int Find(string kind, string name) => _dByName.TryGetValue((kind, name), out var id) ? id : 0;
		public string GetString(int id) => _dById.TryGetValue(id, out var e) && _dStrings.TryGetValue(e.Name, out var v) ? Resolve(v) : null;
		public string[] GetArray(int id) => _dById.TryGetValue(id, out var e) ? Array(e.Name) : null;
		string[] Array(string name) => _dArrays.TryGetValue(name, out var a) ? a.Select(Resolve).ToArray() : null;

		// "@string/x", "@android:string/x" or plain text.
		public string ResolveText(string value)
		{
			if (value == null || !value.StartsWith("@") || !value.Contains('/')) return value == null ? null : Regex.Replace(value, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
			var kind = value.Substring(1, value.IndexOf('/') - 1).Replace("android:", ""); var name = value.Substring(value.IndexOf('/') + 1);
			return kind == "string" && _dStrings.TryGetValue(name.Replace('.', '_'), out var v) ? Resolve(v) : value;
		}
		string Resolve(string v) => v != null && v.StartsWith("@string/") ? ResolveText(v) : v;
		public string[] ResolveArray(string value) => value != null && value.StartsWith("@") ? Array(value.Substring(value.IndexOf('/') + 1)) : null;
		// "@+id/x", "@id/x" or "@android:id/x"; -1 (no id) when the app has none of that name.
		public int ResolveId(string value) => ResolveRef(value) is int id && id != 0 ? id : -1;
		public int ResolveRef(string value)
		{
			var m = Regex.Match(value ?? "", @"^@\+?(android:)?(\w+)/(.+)$");
			return m.Success ? Find(m.Groups[2].Value, m.Groups[1].Value + m.Groups[3].Value.Replace('.', '_')) : 0;
		}

		string FileOf(int id) => _dById.TryGetValue(id, out var e) && _dFiles.TryGetValue((e.Kind, e.Name), out var r) ? r : null;
		public XDocument LoadXml(string kind, int id)
		{
			var r = FileOf(id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + (_dById.ContainsKey(id) ? " (" + kind + "/" + NameOf(id) + ")" : "") + " has no file in the app's res/" + kind);
			return Load(r);
		}
		public XDocument TryLoadXml(int id) { var r = FileOf(id); return r != null && r.EndsWith(".xml") ? Load(r) : null; }
		public Stream OpenFile(int id) { var r = FileOf(id); return r == null ? null : _aApp.GetManifestResourceStream(r); }
		public Stream OpenAsset(string path) { path = path.TrimStart('/'); return _aAssets.Contains(path) ? _aApp.GetManifestResourceStream("assets/" + path) : null; }
		public string[] ListAssets(string path)
		{
			var p = path.Trim('/'); p = p.Length == 0 ? "" : p + "/";
			return _aAssets.Where(a => a.StartsWith(p)).Select(a => a.Substring(p.Length).Split('/')[0]).Distinct().ToArray();
		}
		public XDocument Manifest { get; }
	}
}
