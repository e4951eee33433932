// Stand-in for Xamarin.Forms.Core styles, triggers, behaviors, visual states, resources, templates and OnPlatform/OnIdiom.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        // A style's value yields to a value set on the element itself.
        internal void ApplyStyle(BindableObject target)
        {
            if (Property == null || (target.IsSet(Property) && !target._styled.Contains(Property))) return;
            if (Value is BindingBase b) target.SetBinding(Property, b);
            else if (Value is DynamicResourceValue d) target.SetDynamicResource(Property, d.Key);
            else { target.SetCore(Property, Value, false); target._styled.Add(Property); }
        }
    }

    // {DynamicResource key} kept as a value (in setters) until it meets its element.
    sealed class DynamicResourceValue { public string Key; }

    // Values set by an active trigger or visual state, and what they replaced.
    sealed class SetterScope
    {
        readonly List<(BindableProperty P, bool Had, object Old, object Set)> _saved = new List<(BindableProperty, bool, object, object)>();
        public void Apply(BindableObject target, IEnumerable<Setter> setters)
        {
            foreach (var s in setters)
            {
                if (s.Property == null) continue;
                bool had = target.IsSet(s.Property);
                object old = target.GetValue(s.Property);
                var v = s.Value is DynamicResourceValue d ? (ResourceLookup.TryFind(target, d.Key, out var r) ? r : null) : s.Value;
                if (v is BindingBase b) target.SetBinding(s.Property, b); else target.SetCore(s.Property, v, false);
                _saved.Add((s.Property, had, old, v is BindingBase ? null : target.GetValue(s.Property)));
            }
        }
        // As in Xamarin.Forms, a value changed since the setter put its own (by another trigger, say) is not reset.
        public void Undo(BindableObject target)
        {
            foreach (var (p, had, old, set) in Enumerable.Reverse(_saved))
            {
                if (set != null && !Equals(target.GetValue(p), set)) continue;
                target.RemoveBinding(p);
                if (had) target.SetCore(p, old, false); else target.ClearValue(p);
            }
            _saved.Clear();
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        readonly ConditionalWeakTable<BindableObject, object> _applied = new ConditionalWeakTable<BindableObject, object>();
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            foreach (var s in Setters) s.ApplyStyle(target);
            _applied.AddOrUpdate(target, this);
        }

        internal void Unapply(BindableObject target)
        {
            if (!_applied.TryGetValue(target, out _)) return;
            _applied.Remove(target);
            foreach (var s in Setters)
                if (s.Property != null && target._styled.Contains(s.Property)) target.ClearValue(s.Property);
        }
    }

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    // A trigger watches each element it is attached to and applies its setters while its condition holds.
    public abstract class TriggerBase : BindableObject, IAttachedObject
    {
        readonly ConditionalWeakTable<BindableObject, SetterScope> _active = new ConditionalWeakTable<BindableObject, SetterScope>();
        internal TriggerBase(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        internal virtual IList<Setter> SetterList => new List<Setter>();
        internal abstract void Watch(BindableObject target, bool attach);
        internal abstract bool Holds(BindableObject target);

        public void AttachTo(BindableObject bindable) { Watch(bindable, true); Evaluate(bindable); }
        public void DetachFrom(BindableObject bindable)
        {
            Watch(bindable, false);
            if (_active.TryGetValue(bindable, out var s)) { s.Undo(bindable); _active.Remove(bindable); }
        }

        internal void Evaluate(BindableObject target)
        {
            bool on = Holds(target), was = _active.TryGetValue(target, out var scope);
            if (on == was) return;
            if (on)
            {
                scope = new SetterScope();
                _active.Add(target, scope);
                scope.Apply(target, SetterList);
            }
            else
            {
                _active.Remove(target);
                scope.Undo(target);
            }
        }

        internal static bool Matches(object actual, object expected)
        {
            if (Equals(actual, expected)) return true;
            if (actual == null) return false;
            return TypeConv.TryTo(expected, actual.GetType(), null, out var c) && Equals(actual, c);
        }

        // Watches a binding on an element through a hidden attached property of its own.
        internal static BindableProperty Hidden(Action<BindableObject> changed)
            => BindableProperty.CreateAttached("__watch", typeof(object), typeof(TriggerBase), null, propertyChanged: (b, o, n) => changed(b));
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Trigger : TriggerBase
    {
        readonly ConditionalWeakTable<BindableObject, System.ComponentModel.PropertyChangedEventHandler> _handlers = new ConditionalWeakTable<BindableObject, System.ComponentModel.PropertyChangedEventHandler>();
        public Trigger(Type targetType) : base(targetType) { }
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal override IList<Setter> SetterList => Setters;
        internal override bool Holds(BindableObject t) => Property != null && Matches(t.GetValue(Property), Value);
        internal override void Watch(BindableObject t, bool attach)
        {
            if (attach)
            {
                System.ComponentModel.PropertyChangedEventHandler h = (s, e) => { if (e.PropertyName == Property?.PropertyName) Evaluate(t); };
                _handlers.AddOrUpdate(t, h);
                t.PropertyChanged += h;
            }
            else if (_handlers.TryGetValue(t, out var h)) { t.PropertyChanged -= h; _handlers.Remove(t); }
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class DataTrigger : TriggerBase
    {
        readonly BindableProperty _watch;
        public DataTrigger(Type targetType) : base(targetType) { _watch = Hidden(Evaluate); }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal override IList<Setter> SetterList => Setters;
        internal override bool Holds(BindableObject t) => Matches(t.GetValue(_watch), Value);
        internal override void Watch(BindableObject t, bool attach) { if (attach && Binding != null) t.SetBinding(_watch, Binding); else t.RemoveBinding(_watch); }
    }

    public abstract class Condition
    {
        internal abstract void Watch(BindableObject target, Action<BindableObject> changed, bool attach);
        internal abstract bool Holds(BindableObject target);
    }

    public sealed class BindingCondition : Condition
    {
        BindableProperty _watch;
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
        internal override bool Holds(BindableObject t) => _watch != null && TriggerBase.Matches(t.GetValue(_watch), Value);
        internal override void Watch(BindableObject t, Action<BindableObject> changed, bool attach)
        {
            _watch = _watch ?? TriggerBase.Hidden(changed);
            if (attach && Binding != null) t.SetBinding(_watch, Binding); else t.RemoveBinding(_watch);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class MultiTrigger : TriggerBase
    {
        public MultiTrigger(Type targetType) : base(targetType) { }
        public IList<Condition> Conditions { get; } = new List<Condition>();
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal override IList<Setter> SetterList => Setters;
        internal override bool Holds(BindableObject t) => Conditions.All(c => c.Holds(t));
        internal override void Watch(BindableObject t, bool attach) { foreach (var c in Conditions) c.Watch(t, Evaluate, attach); }
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
        void IAttachedObject.AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        /// <summary>
        /// A bindable of the wrong type fails on the cast to T here with an InvalidCastException,
        /// while Xamarin.Forms checks the associated type and throws InvalidOperationException.
        /// </summary>
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty(nameof(States))]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    public class VisualStateGroupList : List<VisualStateGroup> { }

    public static class VisualStateManager
    {
        sealed class Current { public readonly Dictionary<VisualStateGroup, (VisualState State, SetterScope Scope)> Map = new Dictionary<VisualStateGroup, (VisualState, SetterScope)>(); }
        static readonly ConditionalWeakTable<VisualElement, Current> _current = new ConditionalWeakTable<VisualElement, Current>();

        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups", typeof(VisualStateGroupList), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => GoToState((VisualElement)b, ((VisualElement)b).IsEnabled ? CommonStates.Normal : CommonStates.Disabled),
            defaultValueCreator: b => new VisualStateGroupList());

        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement) => (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);

        public static bool GoToState(VisualElement visualElement, string name)
        {
            if (!visualElement.IsSet(VisualStateGroupsProperty)) return false;
            var cur = _current.GetOrCreateValue(visualElement);
            bool found = false;
            foreach (var g in GetVisualStateGroups(visualElement))
            {
                var st = g.States.FirstOrDefault(s => s.Name == name);
                if (st == null) continue;
                found = true;
                if (cur.Map.TryGetValue(g, out var was))
                {
                    if (was.State == st) continue;
                    was.Scope.Undo(visualElement);
                }
                var scope = new SetterScope();
                scope.Apply(visualElement, st.Setters);
                cur.Map[g] = (st, scope);
            }
            return found;
        }

        public class CommonStates
        {
            public const string Normal = "Normal", Disabled = "Disabled", Selected = "Selected";
        }
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _d = new Dictionary<string, object>();
        readonly List<ResourceDictionary> _merged = new List<ResourceDictionary>();

        public void Add(string key, object value) => _d[key] = value;
        public void Add(Style style) => Add(style.TargetType.FullName, style);
        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);
        public object this[string key] => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
        public bool TryGetValue(string key, out object value)
        {
            if (_d.TryGetValue(key, out value)) return true;
            foreach (var m in Enumerable.Reverse(_merged))
                if (m.TryGetValue(key, out value)) return true;
            return false;
        }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _d.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _d.GetEnumerator();
    }

    public class DataTemplate : Internals.IDataTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        public Func<object> LoadTemplate { get; set; }
        public object CreateContent() => LoadTemplate?.Invoke() ?? throw new InvalidOperationException("LoadTemplate should not be null");
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T> : IPlatformValue
    {
        T _android;
        bool _hasAndroid;
        public T Android { get => _android; set { _android = value; _hasAndroid = true; } }
        public IList<On> Platforms { get; } = new List<On>();
        /// <summary>
        /// Always resolves for Android: an explicit Android value comes first, then the first On
        /// entry that lists Android, and otherwise default(T). Xamarin.Forms picks by
        /// Device.RuntimePlatform and also has a Default value.
        /// </summary>
        public object Resolve()
        {
            if (_hasAndroid) return _android;
            var on = Platforms.FirstOrDefault(p => p.Platform.Contains(Device.Android));
            return on != null ? TypeConv.To(on.Value, typeof(T)) : default(T);
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; } = new List<string>();
        public object Value { get; set; }
    }

    public class ListStringTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => value.Split(',').Select(s => s.Trim()).ToList();
    }

    public class OnIdiom<T> : IPlatformValue
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        /// <summary>
        /// Always yields Phone, whatever the device; Xamarin.Forms picks the value for the current
        /// Device.Idiom, and Tablet is never used here.
        /// </summary>
        public object Resolve() => Phone;
    }
}
