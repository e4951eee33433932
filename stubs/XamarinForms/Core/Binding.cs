// Stand-in for Xamarin.Forms.Core bindings: Binding, MultiBinding, RelativeSource, converters, type conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Only the two ancestor modes exist, with no AncestorLevel; Xamarin.Forms also has Self and
    /// TemplatedParent and can skip ancestors by level.
    /// </summary>
    public enum RelativeBindingSourceMode { FindAncestor, FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType) { Mode = mode; AncestorType = ancestorType; }
        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }

        internal bool TryResolve(BindableObject target, out object source)
        {
            source = null;
            for (var e = (target as Element)?.Parent; e != null; e = e.Parent)
            {
                object candidate = Mode == RelativeBindingSourceMode.FindAncestorBindingContext ? e.BindingContext : e;
                if (AncestorType.IsInstanceOfType(candidate)) { source = candidate; return true; }
            }
            return false;
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        /// <summary>
        /// There is no TargetNullValue here, so a null source value reaches the target as null or
        /// the value-type default, where Xamarin.Forms can substitute TargetNullValue.
        /// </summary>
        public object FallbackValue { get; set; }

        internal BindingMode EffectiveMode(BindableProperty p) => Mode == BindingMode.Default ? p.DefaultBindingMode : Mode;
        internal virtual bool DependsOnTree => false;
        internal abstract BindingBase Clone();
        internal abstract void Apply(BindableObject target, BindableProperty property);
        internal abstract void Unapply();
        internal virtual void ToSource() { }

        internal object Finish(object v, Type targetType)
            => StringFormat != null && (targetType == typeof(string) || targetType == typeof(object)) ? string.Format(StringFormat, v) : v;
    }

    [ContentProperty(nameof(Path))]
    public sealed class Binding : BindingBase
    {
        BindableObject _target;
        BindableProperty _property;
        PathWatcher _watcher;
        bool _pushing;

        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; } = ".";
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }

        internal override bool DependsOnTree => Source is RelativeBindingSource;

        internal override BindingBase Clone() => new Binding(Path, Mode, Converter, StringFormat, Source) { FallbackValue = FallbackValue };

        internal bool TryGetSource(BindableObject target, BindableProperty property, out object source)
        {
            if (Source is RelativeBindingSource r) return r.TryResolve(target, out source);
            source = Source ?? (property == BindableObject.BindingContextProperty ? target._inheritedContext : target.BindingContext);
            return true;
        }

        internal override void Apply(BindableObject target, BindableProperty property)
        {
            _watcher?.Detach();
            _target = target; _property = property;
            if (!TryGetSource(target, property, out var source)) return;
            var mode = EffectiveMode(property);
            _watcher = new PathWatcher(Path, mode == BindingMode.OneWay || mode == BindingMode.TwoWay ? ToTarget : (Action)null);
            _watcher.Evaluate(source);
            if (mode == BindingMode.OneWayToSource) ToSource(); else ToTarget();
        }

        void ToTarget()
        {
            if (_target == null || _pushing) return;
            object v;
            if (!_watcher.Ok) v = FallbackValue ?? _property.DefaultValue;
            else
            {
                v = _watcher.Value;
                // The converter always gets a null parameter, as this Binding has no
                // ConverterParameter property, unlike Xamarin.Forms' Binding.
                if (Converter != null) v = Converter.Convert(v, _property.ReturnType, null, CultureInfo.CurrentUICulture);
                v = Finish(v, _property.ReturnType);
            }
            if (TypeConv.TryTo(v, _property.ReturnType, null, out var c)) _target.SetCore(_property, c, true);
        }

        internal override void ToSource()
        {
            var mode = _target == null ? BindingMode.OneWay : EffectiveMode(_property);
            if ((mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) || _watcher == null || _pushing) return;
            _pushing = true;
            try
            {
                var v = _target.GetValue(_property);
                if (Converter != null) v = Converter.ConvertBack(v, _watcher.LastType ?? typeof(object), null, CultureInfo.CurrentUICulture);
                _watcher.SetLast(v);
            }
            finally { _pushing = false; }
        }

        internal override void Unapply() { _watcher?.Detach(); _watcher = null; _target = null; }
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        BindableObject _target;
        BindableProperty _property;
        readonly List<PathWatcher> _watchers = new List<PathWatcher>();

        public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();

        internal override bool DependsOnTree => true;
        internal override BindingBase Clone() => new MultiBinding { Bindings = Bindings, Mode = Mode, StringFormat = StringFormat, FallbackValue = FallbackValue };

        internal override void Apply(BindableObject target, BindableProperty property)
        {
            Unapply();
            _target = target; _property = property;
            foreach (Binding b in Bindings.OfType<Binding>())
            {
                var w = new PathWatcher(b.Path, ToTarget) { Owner = b };
                if (b.TryGetSource(target, property, out var src)) w.Evaluate(src);
                _watchers.Add(w);
            }
            ToTarget();
        }

        void ToTarget()
        {
            if (_target == null) return;
            var values = _watchers.Select(w =>
            {
                var b = (Binding)w.Owner;
                if (!w.Ok) return b.FallbackValue;
                var v = b.Converter != null ? b.Converter.Convert(w.Value, typeof(object), null, CultureInfo.CurrentUICulture) : w.Value;
                return b.Finish(v, typeof(object));
            }).ToArray();
            // Without StringFormat the first child value goes to the target; this stub has no
            // IMultiValueConverter Converter property and never writes back to the sources, which
            // Xamarin.Forms does for TwoWay through ConvertBack.
            object r = StringFormat != null ? string.Format(StringFormat, values) : values.FirstOrDefault();
            if (TypeConv.TryTo(r, _property.ReturnType, null, out var c)) _target.SetCore(_property, c, true);
        }

        internal override void Unapply() { foreach (var w in _watchers) w.Detach(); _watchers.Clear(); }
    }

    // Follows a dotted binding path (with [index] parts), listening to INotifyPropertyChanged on each step.
    sealed class PathWatcher
    {
        readonly string[] _parts;
        readonly Action _changed;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _source, _lastObject;
        string _lastPart;
        internal object Owner;
        public object Value { get; private set; }
        public bool Ok { get; private set; }
        public Type LastType { get; private set; }

        public PathWatcher(string path, Action changed)
        {
            _changed = changed;
            var p = (path ?? "").Trim();
            _parts = p == "" || p == "." ? new string[0]
                : p.Replace("[", ".[").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }

        public void Evaluate(object source)
        {
            Detach();
            _source = source;
            object cur = source;
            Ok = true;
            LastType = source?.GetType();
            for (int i = 0; i < _parts.Length; i++)
            {
                if (cur == null) { Ok = false; Value = null; return; }
                var part = _parts[i];
                if (_changed != null && cur is INotifyPropertyChanged npc)
                {
                    string name = part.StartsWith("[") ? "Item" : part;
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName.StartsWith(name + "[")) { Evaluate(_source); _changed(); }
                    };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                _lastObject = cur; _lastPart = part;
                if (!Step(cur, part, out cur, out var t)) { Ok = false; Value = null; return; }
                LastType = t;
            }
            Value = cur;
        }

        static bool Step(object obj, string part, out object result, out Type type)
        {
            result = null; type = typeof(object);
            if (part.StartsWith("["))
            {
                var key = part.Trim('[', ']');
                if (obj is IList list && int.TryParse(key, out var i)) { if (i >= list.Count) return false; result = list[i]; return true; }
                if (obj is IDictionary d) { if (!d.Contains(key)) return false; result = d[key]; return true; }
                var idx = obj.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
                if (idx == null) return false;
                var pt = idx.GetIndexParameters()[0].ParameterType;
                if (!TypeConv.TryTo(key, pt, null, out var k)) return false;
                try { result = idx.GetValue(obj, new[] { k }); type = idx.PropertyType; return true; } catch { return false; }
            }
            var prop = TypeConv.Prop(obj.GetType(), part);
            if (prop == null || !prop.CanRead) return false;
            type = prop.PropertyType;
            try { result = prop.GetValue(obj); return true; }
            catch (TargetInvocationException) { return false; }
        }

        public void SetLast(object value)
        {
            // A path ending in an index such as [0] is never written back here, whereas
            // Xamarin.Forms sets the value through the indexer.
            if (_parts.Length == 0 || _lastObject == null || _lastPart.StartsWith("[")) return;
            var prop = TypeConv.Prop(_lastObject.GetType(), _lastPart);
            if (prop == null || !prop.CanWrite) return;
            if (TypeConv.TryTo(value, prop.PropertyType, null, out var c) && !Equals(prop.GetValue(_lastObject), c)) prop.SetValue(_lastObject, c);
        }

        public void Detach()
        {
            foreach (var (n, h) in _subs) n.PropertyChanged -= h;
            _subs.Clear();
        }
    }

    static class ResourceLookup
    {
        public static bool TryFind(BindableObject from, string key, out object value)
        {
            for (var e = from as Element; e != null; e = e.Parent)
                if (e is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value);
        }
    }

    public interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Enum | AttributeTargets.Interface)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; }
        public string ConverterTypeName { get; }
    }

    public abstract class TypeConverter
    {
        public abstract object ConvertFromInvariantString(string value);
    }

    interface IPlatformValue { object Resolve(); }

    static class TypeConv
    {
        static readonly Dictionary<(Type, string), PropertyInfo> _props = new Dictionary<(Type, string), PropertyInfo>();

        public static PropertyInfo Prop(Type t, string name)
        {
            lock (_props)
            {
                if (_props.TryGetValue((t, name), out var p)) return p;
                for (var x = t; x != null && p == null; x = x.BaseType)
                    p = x.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p == null && t.IsInterface)
                    p = t.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(q => q != null);
                return _props[(t, name)] = p;
            }
        }

        public static object To(object value, Type t, MemberInfo member = null)
            => TryTo(value, t, member, out var r) ? r : throw new FormatException($"Cannot convert \"{value}\" into {t}");

        public static bool TryTo(object value, Type t, MemberInfo member, out object result)
        {
            result = value;
            if (value == null) { if (t.IsValueType && Nullable.GetUnderlyingType(t) == null) result = Activator.CreateInstance(t); return true; }
            if (t.IsInstanceOfType(value)) return true;
            if (value is IPlatformValue pv) return TryTo(pv.Resolve(), t, member, out result);
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u.IsInstanceOfType(value)) return true;
            try
            {
                if (value is string s) { result = FromString(s, u, member); return true; }
                if (u == typeof(string)) { result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString(); return true; }
                var op = Implicit(value.GetType(), u);
                if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
                if (u.IsEnum && value is IConvertible) { result = Enum.ToObject(u, value); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(u)) { result = Convert.ChangeType(value, u, CultureInfo.InvariantCulture); return true; }
            }
            catch (Exception) { }
            return false;
        }

        static MethodInfo Implicit(Type from, Type to)
            => to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        static string ConverterName(ICustomAttributeProvider p)
        {
            foreach (var a in p.GetCustomAttributes(true))
            {
                if (a is TypeConverterAttribute x) return x.ConverterTypeName;
                if (a is System.ComponentModel.TypeConverterAttribute y) return y.ConverterTypeName;
            }
            return null;
        }

        public static object FromString(string s, Type t, MemberInfo member)
        {
            var cname = (member != null ? ConverterName(member) : null) ?? ConverterName(t);
            if (cname != null)
            {
                var c = Activator.CreateInstance(Type.GetType(cname, true));
                if (c is TypeConverter xc) return xc.ConvertFromInvariantString(s);
                if (c is System.ComponentModel.TypeConverter sc) return sc.ConvertFromInvariantString(s);
            }
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool)) return bool.Parse(s.Trim());
            if ((t == typeof(double) || t == typeof(float)) && !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                return Convert.ChangeType(new FontSizeConverter().ConvertFromInvariantString(s), t, CultureInfo.InvariantCulture);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(Type)) return Type.GetType(s, true);
            var op = Implicit(typeof(string), t);
            if (op != null) return op.Invoke(null, new object[] { s });
            if (typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            throw new FormatException($"Cannot convert \"{s}\" into {t}");
        }
    }
}
