// Stand-in for Xamarin.Forms.Xaml: reads a page's embedded XAML at run time and builds the elements it describes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

[assembly: Xamarin.Forms.XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Xamarin.Forms")]
[assembly: Xamarin.Forms.XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Xamarin.Forms.Shapes")]
[assembly: Xamarin.Forms.XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: Xamarin.Forms.XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
[assembly: Xamarin.Forms.XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: Xamarin.Forms.XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Compile = 2 }

    // XAML is read at run time here, whatever the option.
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    // Written by the build for each XAML file: which embedded resource holds the XAML of which class.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        /// <summary>
        /// The path argument is dropped, so there is no Path property as there is in Xamarin.Forms.
        /// </summary>
        public XamlResourceIdAttribute(string resourceId, string path, Type type) { ResourceId = resourceId; Type = type; }
        public string ResourceId { get; }
        public Type Type { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, IXmlLineInfo info = null, Exception innerException = null)
            : base(info != null && info.HasLineInfo() ? $"Position {info.LineNumber}:{info.LinePosition}. {message}" : message, innerException) { }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, XamlLoader.ReadResource(callingType));
            return view;
        }
    }

    sealed class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml", Design = "http://xamarin.com/schemas/2014/forms/design", Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        static readonly Dictionary<(string, string), Type> _types = new Dictionary<(string, string), Type>();
        static ILookup<string, string> _xmlns;

        readonly object _root;
        readonly List<object> _stack;
        readonly NameScope _scope;
        readonly List<Action> _fixups = new List<Action>();
        readonly HashSet<string> _ignorable;

        XamlLoader(object root, List<object> stack, NameScope scope, HashSet<string> ignorable) { _root = root; _stack = stack; _scope = scope; _ignorable = ignorable; }

        internal static string ReadResource(Type type)
        {
            var asm = type.Assembly;
            var id = asm.GetCustomAttributes<XamlResourceIdAttribute>().FirstOrDefault(a => a.Type == type)?.ResourceId
                ?? asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + type.Name + ".xaml") || n.EndsWith("/" + type.Name + ".xaml"))
                ?? throw new XamlParseException($"No embedded XAML found for {type.FullName}");
            using (var r = new StreamReader(asm.GetManifestResourceStream(id))) return r.ReadToEnd();
        }

        internal static void Load(object root, string xaml)
        {
            var doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            var ign = new HashSet<string> { Design, Mc };
            var mcIgn = doc.Root.Attribute(XName.Get("Ignorable", Mc))?.Value;
            if (mcIgn != null)
                foreach (var p in mcIgn.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    ign.Add(doc.Root.GetNamespaceOfPrefix(p)?.NamespaceName ?? p);
            var scope = new NameScope();
            if (root is Element e) e._nameScope = scope;
            var l = new XamlLoader(root, new List<object>(), scope, ign);
            l.Build(doc.Root, root);
            l.RunFixups();
        }

        void RunFixups()
        {
            foreach (var f in _fixups.ToList()) f();
            _fixups.Clear();
        }

        static XamlParseException Error(string message, XObject at, Exception inner = null) => new XamlParseException(message, at, inner);

        #region Types
        Type ResolveType(string ns, string local, XObject at)
        {
            lock (_types)
            {
                if (_types.TryGetValue((ns, local), out var t)) return t;
                t = FindType(ns, local, _root.GetType().Assembly);
                if (t == null) throw Error($"Type {local} not found in xmlns {ns}", at);
                return _types[(ns, local)] = t;
            }
        }

        static Type FindType(string ns, string local, Assembly first)
        {
            IEnumerable<string> clrs;
            // Only x:String, x:Double and x:Boolean resolve as element types. x:Int32, x:Array,
            // x:Null and the other x: types that Xamarin.Forms XAML accepts give null here, and
            // ResolveType turns that into a "Type ... not found" error.
            if (ns == X) return local == "String" ? typeof(string) : local == "Double" ? typeof(double) : local == "Boolean" ? typeof(bool) : null;
            if (ns.StartsWith("clr-namespace:")) clrs = new[] { ns.Substring(ns.IndexOf(':') + 1).Split(';')[0] };
            else
            {
                if (_xmlns == null)
                    _xmlns = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<XmlnsDefinitionAttribute>()).ToLookup(a => a.XmlNamespace, a => a.ClrNamespace);
                clrs = _xmlns[ns];
            }
            var asms = new[] { first, typeof(XamlLoader).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct().ToList();
            foreach (var clr in clrs)
                foreach (var a in asms)
                {
                    var t = a.GetType(clr + "." + local) ?? a.GetType(clr + "." + local + "Extension");
                    if (t != null) return t;
                }
            return null;
        }

        // "prefix:Name" in an attribute value, resolved with the namespaces in scope at that element.
        Type ResolveTypeName(string name, XElement at)
        {
            var i = name.IndexOf(':');
            var ns = i < 0 ? at.GetDefaultNamespace() : at.GetNamespaceOfPrefix(name.Substring(0, i));
            if (ns == null) throw Error($"Undeclared xmlns prefix in {name}", at);
            return ResolveType(ns.NamespaceName, i < 0 ? name : name.Substring(i + 1), at);
        }
        #endregion

        #region Elements
        object Build(XElement el, object instance = null)
        {
            var typeArgs = el.Attribute(XName.Get("TypeArguments", X))?.Value?.Split(',').Select(a => ResolveTypeName(a.Trim(), el)).ToArray();
            var type = ResolveType(el.Name.NamespaceName, el.Name.LocalName + (typeArgs != null ? "`" + typeArgs.Length : ""), el);
            if (typeArgs != null) type = type.MakeGenericType(typeArgs);
            var attrs = el.Attributes().Where(a => !a.IsNamespaceDeclaration && !_ignorable.Contains(a.Name.NamespaceName)).ToList();

            var text = string.Concat(el.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (instance == null && !el.HasElements && (text.Length > 0 || type.IsPrimitive || type == typeof(string)) && ContentProperty(type) == null)
            {
                try { return TypeConv.FromString(text, type, null); }
                catch (Exception ex) { throw Error($"Cannot convert \"{text}\" into {type.Name}", el, ex); }
            }

            if (instance == null) instance = Create(type, attrs, el);
            _stack.Add(instance);
            try
            {
                var name = el.Attribute(XName.Get("Name", X))?.Value;
                if (name != null)
                {
                    _scope.RegisterName(name, instance);
                    if (instance is Element e && e.StyleId == null) e.StyleId = name;
                    if (instance is VisualState vs) vs.Name = name;
                    if (instance is VisualStateGroup vg) vg.Name = name;
                }
                if (instance is DataTemplate template)
                {
                    var content = el.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains("."));
                    if (content != null) template.LoadTemplate = TemplateLoader(content);
                    return instance;
                }
                foreach (var a in attrs.OrderBy(a => a.Name.LocalName == "Value" ? 1 : 0))
                {
                    if (a.Name.NamespaceName == X) continue;
                    var member = a.Name.NamespaceName.Length == 0 ? a.Name.LocalName : a.Name.NamespaceName + "|" + a.Name.LocalName;
                    SetMember(instance, member, a.Value, el);
                }
                foreach (var c in el.Elements())
                {
                    if (_ignorable.Contains(c.Name.NamespaceName)) continue;
                    if (c.Name.LocalName.Contains('.')) PropertyElement(instance, c);
                    else AddContent(instance, Build(c), c);
                }
                if (text.Length > 0)
                {
                    var cp = ContentProperty(instance.GetType());
                    if (cp == null) throw Error($"{type.Name} has no content property for its text", el);
                    SetMember(instance, cp, text, el);
                }
                if (instance is Setter st && st.Value is string sv && st.Property != null)
                    st.Value = TypeConv.FromString(sv, st.Property.ReturnType, ClrTwin(TargetTypeInScope(), st.Property.PropertyName));
                if (instance is Trigger tr && tr.Value is string tv && tr.Property != null) tr.Value = TypeConv.FromString(tv, tr.Property.ReturnType, null);
            }
            finally { _stack.RemoveAt(_stack.Count - 1); }
            return instance;
        }

        // Types without a parameterless constructor take their constructor arguments from attributes of the same name (Style TargetType, DataTrigger TargetType...).
        object Create(Type type, List<XAttribute> attrs, XElement el)
        {
            // x:Arguments and x:FactoryMethod are not read. An x:Arguments child is built like any
            // element and fails as an unknown x: type, and x:FactoryMethod is skipped with the
            // other x: attributes. Xamarin.Forms XAML passes these to a constructor or to a static
            // factory method.
            if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var ps = ctor.GetParameters();
                var found = ps.Select(p => attrs.FirstOrDefault(a => a.Name.NamespaceName.Length == 0 && string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                if (found.Any(f => f == null)) continue;
                var args = ps.Select((p, i) => Convert(found[i].Value, p.ParameterType, null, el)).ToArray();
                foreach (var f in found) attrs.Remove(f);
                return ctor.Invoke(args);
            }
            throw Error($"No constructor for {type.Name}", el);
        }

        Func<object> TemplateLoader(XElement content)
        {
            var stack = _stack.ToList();
            return () =>
            {
                var scope = new NameScope { Outer = _scope };
                var l = new XamlLoader(_root, stack.ToList(), scope, _ignorable);
                var o = l.Build(content);
                if (o is Element e) e._nameScope = scope;
                l.RunFixups();
                return o;
            };
        }

        void PropertyElement(object instance, XElement pe)
        {
            var dot = pe.Name.LocalName.IndexOf('.');
            var prop = pe.Name.LocalName.Substring(dot + 1);
            var owner = ResolveType(pe.Name.NamespaceName, pe.Name.LocalName.Substring(0, dot), pe);
            var member = owner.IsInstanceOfType(instance) && (TypeConv.Prop(instance.GetType(), prop) != null || FindBP(instance.GetType(), prop) != null)
                ? prop : pe.Name.NamespaceName + "|" + pe.Name.LocalName;
            var kids = pe.Elements().Where(c => !_ignorable.Contains(c.Name.NamespaceName)).ToList();
            if (kids.Count == 0)
            {
                var text = pe.Value.Trim();
                if (text.Length > 0) SetMember(instance, member, text, pe);
                return;
            }
            foreach (var k in kids) Assign(instance, member, Build(k), k, kids.Count == 1);
        }

        void AddContent(object parent, object child, XElement at)
        {
            if (IsCollection(parent)) AddTo(parent, child, at);
            else Assign(parent, ContentProperty(parent.GetType()) ?? throw Error($"{parent.GetType().Name} has no content property", at), child, at, false);
        }

        // A collection property takes the value as one more item, unless the value is a whole collection of that type.
        void Assign(object target, string member, object value, XElement at, bool only)
        {
            var current = GetMember(target, member, at);
            if (current != null && IsCollection(current) && !(only && IsCollection(value) && MemberType(Split(target, member, at)).IsInstanceOfType(value))) AddTo(current, value, at);
            else SetValue(target, member, value, at);
        }

        static bool IsCollection(object o) => o is IEnumerable && !(o is string) && (o is IList || o is IDictionary || o is ResourceDictionary || o.GetType().GetMethods().Any(m => m.Name == "Add" && m.GetParameters().Length == 1));

        static string ContentProperty(Type t) => t.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        void AddTo(object collection, object item, XElement at)
        {
            var key = at.Attribute(XName.Get("Key", X))?.Value;
            switch (collection)
            {
                case ResourceDictionary rd:
                    if (key != null) rd.Add(key, item);
                    else if (item is Style s) rd.Add(s);
                    else if (item is ResourceDictionary m) rd.Add(m);
                    else throw Error("Resources need an x:Key", at);
                    return;
                case IDictionary d: d.Add(key, item); return;
                case IList l: l.Add(item); return;
            }
            var add = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(item))
                ?? throw Error($"Cannot add {item?.GetType().Name} to {collection.GetType().Name}", at);
            add.Invoke(collection, new[] { item });
        }
        #endregion

        #region Members
        // A member is "Name", or "xmlns|Owner.Name" for attached or qualified properties.
        (Type Owner, string Name) Split(object target, string member, XObject at)
        {
            var bar = member.IndexOf('|');
            if (bar < 0)
            {
                var dot = member.IndexOf('.');
                if (dot < 0) return (target.GetType(), member);
                var el = at as XElement ?? at.Parent;
                return (ResolveType(el.GetDefaultNamespace().NamespaceName, member.Substring(0, dot), at), member.Substring(dot + 1));
            }
            var q = member.Substring(bar + 1);
            var d = q.IndexOf('.');
            return (ResolveType(member.Substring(0, bar), q.Substring(0, d), at), q.Substring(d + 1));
        }

        static BindableProperty FindBP(Type t, string name)
        {
            for (var x = t; x != null; x = x.BaseType)
                if (x.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) is BindableProperty bp) return bp;
            return null;
        }

        static PropertyInfo ClrTwin(Type t, string name) => t == null ? null : TypeConv.Prop(t, name);

        object GetMember(object target, string member, XObject at)
        {
            var (owner, name) = Split(target, member, at);
            if (owner.IsInstanceOfType(target) && TypeConv.Prop(owner, name) is PropertyInfo p && p.CanRead) return p.GetValue(target);
            return target is BindableObject bo && FindBP(owner, name) is BindableProperty bp ? bo.GetValue(bp) : null;
        }

        static Type MemberType((Type Owner, string Name) m) => TypeConv.Prop(m.Owner, m.Name)?.PropertyType ?? FindBP(m.Owner, m.Name)?.ReturnType ?? typeof(object);

        void SetMember(object target, string member, string raw, XElement el)
        {
            if (raw.StartsWith("{") && raw.Contains("x:Reference") && !_deferring)
            {
                _fixups.Add(() => { _deferring = true; try { SetMember(target, member, raw, el); } finally { _deferring = false; } });
                return;
            }
            var m = Split(target, member, el);
            var t = MemberType(m);
            if (raw.StartsWith("{"))
            {
                SetValue(target, member, Evaluate(Markup.Parse(raw, el), el, t, ClrTwin(m.Owner, m.Name)), el);
                return;
            }
            // A name given for an element-typed property (CarouselView.IndicatorView) refers to that x:Name.
            if (typeof(Element).IsAssignableFrom(t) && !t.IsDefined(typeof(TypeConverterAttribute), true) && Regex.IsMatch(raw, @"^\w+$"))
            {
                _fixups.Add(() => SetValue(target, member, _scope.FindByName(raw) ?? throw Error($"Can not find the object referenced by `{raw}`", el), el));
                return;
            }
            SetValue(target, member, raw, el);
        }
        bool _deferring;

        void SetValue(object target, string member, object value, XElement el)
        {
            var (owner, name) = Split(target, member, el);
            var clr = owner.IsInstanceOfType(target) ? TypeConv.Prop(owner, name) : null;
            var bp = FindBP(owner, name);
            try
            {
                if (bp != null && target is BindableObject bo)
                {
                    if (value is BindingBase b) bo.SetBinding(bp, b);
                    else if (value is DynamicResourceValue d) bo.SetDynamicResource(bp, d.Key);
                    else bo.SetValue(bp, Convert(value, bp.ReturnType, clr ?? ClrTwin(owner, name), el));
                    return;
                }
                if (clr != null && clr.CanWrite)
                {
                    if (target is Setter && name == "Value" || clr.PropertyType == typeof(object)) { clr.SetValue(target, value); return; }
                    clr.SetValue(target, Convert(value, clr.PropertyType, clr, el));
                    return;
                }
                var ev = owner.GetEvent(name);
                if (ev != null && value is string handler) { Wire(target, ev, handler, el); return; }
            }
            catch (XamlParseException) { throw; }
            catch (Exception ex) { throw Error($"Cannot set {name} on {target.GetType().Name}: {(ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message}", el, ex); }
            throw Error($"No property, bindable property, or event found for '{name}' on {target.GetType().Name}", el);
        }

        void Wire(object target, EventInfo ev, string handler, XElement el)
        {
            for (var t = _root.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == handler))
                {
                    var d = m.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, m, false) : Delegate.CreateDelegate(ev.EventHandlerType, _root, m, false);
                    if (d != null) { ev.AddEventHandler(target, d); return; }
                }
            throw Error($"No method {handler} with correct signature found on type {_root.GetType()}", el);
        }

        object Convert(object value, Type type, MemberInfo member, XElement el)
        {
            if (value is string s)
            {
                if (type == typeof(Type)) return ResolveTypeName(s, el);
                if (type == typeof(BindableProperty)) return ResolveProperty(s, el);
                if (type == typeof(string) || type == typeof(object)) return s;
                return TypeConv.FromString(s, Nullable.GetUnderlyingType(type) ?? type, member);
            }
            return TypeConv.To(value, type, member);
        }

        // The type a Setter/Trigger property name refers to: the nearest style, trigger or element being built.
        Type TargetTypeInScope()
        {
            for (int i = _stack.Count - 1; i >= 0; i--)
                switch (_stack[i])
                {
                    case Style s: return s.TargetType;
                    case TriggerBase t: return t.TargetType;
                    case VisualElement e: return e.GetType();
                }
            return null;
        }

        BindableProperty ResolveProperty(string name, XElement el)
        {
            var dot = name.LastIndexOf('.');
            var owner = dot < 0 ? TargetTypeInScope() : ResolveTypeName(name.Substring(0, dot), el);
            return FindBP(owner ?? typeof(VisualElement), dot < 0 ? name : name.Substring(dot + 1))
                ?? throw Error($"Cannot resolve property \"{name}\" on {owner?.Name}", el);
        }
        #endregion

        #region Markup extensions
        object Evaluate(Markup m, XElement el, Type target, MemberInfo member)
        {
            object Arg(string key) => m.Props.TryGetValue(key, out var v) ? (v is Markup n ? Evaluate(n, el, typeof(object), null) : v) : null;
            string Str(string key, bool positional = false) => (positional ? m.Positional : null) ?? Arg(key) as string;
            var name = m.Name.Contains(':') ? m.Name.Substring(m.Name.IndexOf(':') + 1) : m.Name;
            // Extensions are matched by local name only, with any prefix dropped, and only the
            // cases listed are known. {x:Null}, {x:Array}, {TemplateBinding}, {AppThemeBinding}
            // and any app class implementing IMarkupExtension end in the error below, whereas
            // Xamarin.Forms XAML creates the extension and calls its ProvideValue.
            switch (name)
            {
                case "Binding":
                    // Only Path, Converter, StringFormat, Source, Mode and FallbackValue are read.
                    // ConverterParameter, TargetNullValue and UpdateSourceEventName are dropped,
                    // though Xamarin.Forms sets them on the Binding.
                    var b = new Binding(Str("Path", true) ?? ".", converter: Arg("Converter") as IValueConverter, stringFormat: Str("StringFormat"), source: Arg("Source"));
                    if (Arg("Mode") is string mode) b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), mode);
                    b.FallbackValue = Arg("FallbackValue");
                    return b;
                case "StaticResource":
                    var key = Str("Key", true);
                    for (int i = _stack.Count - 1; i >= 0; i--)
                    {
                        if (_stack[i] is ResourceDictionary rd && rd.TryGetValue(key, out var v1)) return v1;
                        if (_stack[i] is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out var v2)) return v2;
                    }
                    if (Application.Current != null && Application.Current.IsResourcesCreated && Application.Current.Resources.TryGetValue(key, out var v3)) return v3;
                    throw Error($"StaticResource not found for key {key}", el);
                case "DynamicResource":
                    return new DynamicResourceValue { Key = Str("Key", true) };
                case "Static":
                    var member2 = Str("Member", true);
                    var dot = member2.LastIndexOf('.');
                    var st = ResolveTypeName(member2.Substring(0, dot), el);
                    var mn = member2.Substring(dot + 1);
                    var f = st.GetField(mn, BindingFlags.Public | BindingFlags.Static);
                    if (f != null) return f.GetValue(null);
                    var p = st.GetProperty(mn, BindingFlags.Public | BindingFlags.Static) ?? throw Error($"No static member {member2}", el);
                    return p.GetValue(null);
                case "Reference":
                    var rn = Str("Name", true);
                    return _scope.FindByName(rn) ?? throw Error($"Can not find the object referenced by `{rn}`", el);
                case "Type":
                    return ResolveTypeName(Str("TypeName", true), el);
                case "OnPlatform":
                case "OnIdiom":
                    // The value is picked as if the app always ran on an Android phone, with
                    // Default as the fallback. With neither key present, the result is null.
                    // Xamarin.Forms picks the key that matches the actual runtime platform and
                    // idiom.
                    var pick = m.Props.ContainsKey(name == "OnPlatform" ? "Android" : "Phone") ? (name == "OnPlatform" ? "Android" : "Phone") : "Default";
                    if (!m.Props.TryGetValue(pick, out var raw)) return null;
                    return raw is Markup nested ? Evaluate(nested, el, target, member) : Convert(raw, target, member, el);
                case "RelativeSource":
                    var at = Arg("AncestorType") as Type;
                    // Mode and AncestorLevel are not read, so the mode always follows from
                    // AncestorType and the first matching ancestor is used. {RelativeSource Self}
                    // or TemplatedParent gives a FindAncestorBindingContext source with no type.
                    // Xamarin.Forms honours Mode and AncestorLevel and derives the mode this way
                    // only when Mode is left out.
                    return new RelativeBindingSource(typeof(Element).IsAssignableFrom(at) ? RelativeBindingSourceMode.FindAncestor : RelativeBindingSourceMode.FindAncestorBindingContext, at);
                case "ConstraintExpression":
                    // Only Constant is read, so every constraint here is a constant, and 0 when
                    // Constant is absent. Xamarin.Forms also builds RelativeToParent and
                    // RelativeToView constraints from Type, Property, Factor and ElementName.
                    return Constraint.Constant(Arg("Constant") is string c ? double.Parse(c, CultureInfo.InvariantCulture) : 0);
            }
            throw Error($"Unknown markup extension {m.Name}", el);
        }

        sealed class Markup
        {
            public string Name;
            public string Positional;
            public readonly Dictionary<string, object> Props = new Dictionary<string, object>();

            public static Markup Parse(string s, XObject at)
            {
                int i = 0;
                var m = ParseAt(s, ref i);
                if (m == null) throw Error($"Bad markup extension {s}", at);
                return m;
            }

            static Markup ParseAt(string s, ref int i)
            {
                if (s[i] != '{') return null;
                i++;
                var m = new Markup();
                m.Name = Token(s, ref i, " }");
                while (i < s.Length && s[i] != '}')
                {
                    while (i < s.Length && (s[i] == ' ' || s[i] == ',')) i++;
                    if (i >= s.Length || s[i] == '}') break;
                    object value;
                    string key = null;
                    if (s[i] == '{') value = ParseAt(s, ref i);
                    else
                    {
                        var tok = Token(s, ref i, "=,}");
                        if (i < s.Length && s[i] == '=')
                        {
                            key = tok.Trim();
                            i++;
                            while (s[i] == ' ') i++;
                            value = s[i] == '{' ? (object)ParseAt(s, ref i) : Token(s, ref i, ",}");
                        }
                        else value = tok;
                    }
                    if (key == null) m.Positional = value as string ?? m.Positional; else m.Props[key] = value;
                }
                i++;
                return m;
            }

            // Reads up to a stop character; 'quoted' parts and \ escapes keep their commas and braces.
            static string Token(string s, ref int i, string stops)
            {
                var sb = new System.Text.StringBuilder();
                while (i < s.Length && s[i] == ' ') i++;
                while (i < s.Length && stops.IndexOf(s[i]) < 0)
                {
                    if (s[i] == '\'')
                    {
                        i++;
                        while (i < s.Length && s[i] != '\'') sb.Append(s[i++]);
                        i++;
                        continue;
                    }
                    if (s[i] == '\\' && i + 1 < s.Length) i++;
                    sb.Append(s[i++]);
                }
                return sb.ToString().Trim();
            }
        }
        #endregion
    }
}
