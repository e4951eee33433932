// Stand-in for Xamarin.Forms.Core: bindable properties with real storage and change notification, the element tree.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal ValidateValueDelegate Validate;
        internal CreateDefaultValueDelegate Creator;

        /// <summary>
        /// Takes no coerceValue or propertyChanging delegates, which Xamarin.Forms' Create accepts,
        /// so values are never coerced here.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null) defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode, Validate = validateValue, Changed = propertyChanged, Creator = defaultValueCreator };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, defaultValueCreator);

        public override string ToString() => PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        internal readonly Dictionary<BindableProperty, BindingBase> _bindings = new Dictionary<BindableProperty, BindingBase>();
        internal readonly Dictionary<BindableProperty, string> _dynamic = new Dictionary<BindableProperty, string>();
        internal readonly HashSet<BindableProperty> _styled = new HashSet<BindableProperty>();
        bool _contextSet;
        internal object _inheritedContext;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject),
            propertyChanged: (b, o, n) => b.ContextChanged());

        // Shorthand for the stand-in's own properties.
        internal static BindableProperty BP<T>(string name, object def = null, BindingMode mode = BindingMode.OneWay, BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(BindableObject), def, mode, propertyChanged: changed);

        /// <summary>
        /// There is no PropertyChanging event here; Xamarin.Forms' BindableObject raises
        /// PropertyChanging before a value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            if (_values.TryGetValue(property, out var v)) return v;
            if (property.Creator == null) return property.DefaultValue;
            return _values[property] = property.Creator(this);
        }

        public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value)
        {
            if (property == BindingContextProperty) _contextSet = true;
            if (_bindings.TryGetValue(property, out var b) && b.EffectiveMode(property) is BindingMode m && (m == BindingMode.OneWay || m == BindingMode.OneTime)) RemoveBinding(property);
            _dynamic.Remove(property);
            _styled.Remove(property);
            SetCore(property, value, false);
        }

        internal void SetCore(BindableProperty property, object value, bool fromBinding)
        {
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
            {
                if (!TypeConv.TryTo(value, property.ReturnType, null, out var c))
                    throw new ArgumentException($"Value of type {value.GetType()} is an invalid value for {property.PropertyName} ({property.ReturnType})");
                value = c;
            }
            else if (value == null && property.ReturnType.IsValueType && Nullable.GetUnderlyingType(property.ReturnType) == null) value = property.DefaultValue;
            if (property.Validate != null && !property.Validate(this, value)) throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            var old = GetValue(property);
            bool same = Equals(old, value);
            _values[property] = value;
            if (!same) OnPropertyChanged(property.PropertyName);
            if (!fromBinding && _bindings.TryGetValue(property, out var b)) b.ToSource();
            if (!same) property.Changed?.Invoke(this, old, value);
        }

        public void ClearValue(BindableProperty property)
        {
            if (!_values.ContainsKey(property)) return;
            var old = _values[property];
            _values.Remove(property);
            _styled.Remove(property);
            var now = GetValue(property);
            if (!Equals(old, now))
            {
                property.Changed?.Invoke(this, old, now);
                OnPropertyChanged(property.PropertyName);
            }
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            if (targetProperty == BindingContextProperty) _contextSet = true;
            _dynamic.Remove(targetProperty);
            var b = binding.Clone();
            _bindings[targetProperty] = b;
            b.Apply(this, targetProperty);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (_bindings.TryGetValue(property, out var b)) { _bindings.Remove(property); b.Unapply(); }
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            RemoveBinding(property);
            _dynamic[property] = key;
            ResolveDynamic();
        }

        internal void ResolveDynamic()
        {
            foreach (var kv in _dynamic.ToArray())
                if (ResourceLookup.TryFind(this, kv.Value, out var v)) SetCore(kv.Key, v, true);
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable._inheritedContext = value;
            if (bindable._bindings.TryGetValue(BindingContextProperty, out var b)) b.Apply(bindable, BindingContextProperty);
            else if (!bindable._contextSet) bindable.SetCore(BindingContextProperty, value, true);
        }

        void ContextChanged()
        {
            foreach (var kv in _bindings.ToArray())
                if (kv.Key != BindingContextProperty) kv.Value.Apply(this, kv.Key);
            OnBindingContextChanged();
        }

        internal void ReapplyRelativeBindings()
        {
            foreach (var kv in _bindings.ToArray())
                if (kv.Value.DependsOnTree) kv.Value.Apply(this, kv.Key);
        }

        protected virtual void OnBindingContextChanged() { }
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class Element : BindableObject
    {
        Element _parent;
        internal readonly List<Element> _kids = new List<Element>();
        internal INameScope _nameScope;

        public static readonly BindableProperty AutomationIdProperty = BP<string>(nameof(AutomationId));
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string StyleId { get; set; }
        public Guid Id { get; } = Guid.NewGuid();
        public IList<Effect> Effects { get; } = new List<Effect>();

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }


        protected virtual void OnParentSet()
        {
            SetInheritedBindingContext(this, _parent?.BindingContext);
            foreach (var k in Descendants().Prepend(this)) { k.ResolveDynamic(); k.ReapplyRelativeBindings(); }
        }

        internal IEnumerable<Element> Descendants()
        {
            foreach (var k in _kids.ToArray())
            {
                yield return k;
                foreach (var d in k.Descendants()) yield return d;
            }
        }

        internal IReadOnlyList<Element> LogicalChildrenInternal => _kids;

        internal void AddKid(Element e)
        {
            if (e == null || _kids.Contains(e)) return;
            _kids.Add(e);
            e.Parent = this;
        }

        internal void RemoveKid(Element e)
        {
            if (e == null || !_kids.Remove(e)) return;
            if (e.Parent == this) e.Parent = null;
        }

        // For a property whose value is a child element: the old value leaves the tree, the new one joins it.
        internal static void Adopt(BindableObject b, object o, object n)
        {
            if (!(b is Element e)) return;
            e.RemoveKid(o as Element);
            e.AddKid(n as Element);
        }


        protected override void OnBindingContextChanged()
        {
            foreach (var k in _kids.ToArray()) SetInheritedBindingContext(k, BindingContext);
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Returns null when no element up the parent chain has a name scope, where Xamarin.Forms
        /// throws InvalidOperationException.
        /// </summary>
        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e._parent)
                if (e._nameScope != null) return e._nameScope.FindByName(name);
            return null;
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => element.FindByName(name) is T t ? t : default;
    }

    // Effects are kept on their element; no platform effect acts on them here.
    public abstract class Effect { }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XmlnsDefinitionAttribute : Attribute
    {
        public XmlnsDefinitionAttribute(string xmlNamespace, string clrNamespace) { XmlNamespace = xmlNamespace; ClrNamespace = clrNamespace; }
        public string XmlNamespace { get; }
        public string ClrNamespace { get; }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        internal NameScope Outer;
        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : Outer?.FindByName(name);
        /// <summary>
        /// A repeated name silently replaces the earlier entry; Xamarin.Forms' NameScope throws
        /// ArgumentException for a name that is already registered.
        /// </summary>
        public void RegisterName(string name, object scopedElement) => _names[name] = scopedElement;
        public static void SetNameScope(BindableObject bindable, INameScope value) { if (bindable is Element e) e._nameScope = value; }
    }

    public interface IDataTemplate { Func<object> LoadTemplate { get; set; } }
}
