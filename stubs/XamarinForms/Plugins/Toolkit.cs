// Stand-in for Xamarin.CommunityToolkit: async commands, behaviors, converters, Expander and StateLayout.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();
        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand<in T> : ICommand
    {
        Task ExecuteAsync(T parameter);
        void RaiseCanExecuteChanged();
    }

    public abstract class BaseAsyncCommand<T> : ICommand
    {
        readonly Func<T, Task> _execute;
        readonly Func<object, bool> _canExecute;
        readonly bool _multiple;
        int _running;

        protected BaseAsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute, bool allowsMultipleExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _multiple = allowsMultipleExecutions;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => (_multiple || _running == 0) && (_canExecute == null || _canExecute(parameter));
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// ICommand.Execute below turns a null parameter into default(T), even for a value type,
        /// and passes any other type through Convert.ChangeType. The toolkit instead throws
        /// InvalidCommandParameterException for a null value-type parameter or a parameter of the
        /// wrong type.
        /// </summary>
        protected async Task Run(T parameter)
        {
            // The count changes without raising CanExecuteChanged. With allowsMultipleExecutions
            // false, a bound control therefore stays enabled during a run until
            // RaiseCanExecuteChanged is called. In that case the toolkit raises the event itself
            // when a run starts and when the last one ends.
            _running++;
            try { await _execute(parameter); }
            finally { _running--; }
        }

        // Execute starts the work and lets it run; an error is thrown on the UI thread as in the toolkit.
        async void ICommand.Execute(object parameter)
            => await Run(parameter == null ? default : parameter is T t ? t : (T)Convert.ChangeType(parameter, typeof(T), CultureInfo.InvariantCulture));
    }

    public class AsyncCommand : BaseAsyncCommand<object>, IAsyncCommand
    {
        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, bool allowsMultipleExecutions = true)
            : base(o => execute(), canExecute, allowsMultipleExecutions) { }
        public Task ExecuteAsync() => Run(null);
    }

    public class AsyncCommand<T> : BaseAsyncCommand<T>, IAsyncCommand<T>
    {
        public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null, bool allowsMultipleExecutions = true)
            : base(execute, canExecute, allowsMultipleExecutions) { }
        public Task ExecuteAsync(T parameter) => Run(parameter);
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    // The toolkit's behaviors take the binding context of the view they are attached to.
    public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
    {
        protected TView View { get; private set; }
        protected override void OnAttachedTo(TView bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable;
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
        }
        protected override void OnDetachingFrom(TView bindable)
        {
            RemoveBinding(BindingContextProperty);
            View = null;
            base.OnDetachingFrom(bindable);
        }
    }

    public class EventToCommandBehavior : BaseBehavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        Delegate _handler;
        System.Reflection.EventInfo _event;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _event = bindable.GetType().GetEvent(EventName) ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: Couldn't resolve the event.", nameof(EventName));
            Action<object, EventArgs> fire = OnTriggerHandled;
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, fire.Target, fire.Method);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        void OnTriggerHandled(object sender, EventArgs e)
        {
            Command.Run(CommandParameter);
        }
    }

    // Runs the command once the text has stopped changing for the time threshold.
    public class UserStoppedTypingBehavior : BaseBehavior<InputView>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UserStoppedTypingBehavior));
        public static readonly BindableProperty StoppedTypingTimeThresholdProperty = BindableProperty.Create(nameof(StoppedTypingTimeThreshold), typeof(int), typeof(UserStoppedTypingBehavior), 1000);
        public static readonly BindableProperty MinimumLengthThresholdProperty = BindableProperty.Create(nameof(MinimumLengthThreshold), typeof(int), typeof(UserStoppedTypingBehavior), 0);
        public static readonly BindableProperty ShouldDismissKeyboardAutomaticallyProperty = BindableProperty.Create(nameof(ShouldDismissKeyboardAutomatically), typeof(bool), typeof(UserStoppedTypingBehavior), false);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public int StoppedTypingTimeThreshold { get => (int)GetValue(StoppedTypingTimeThresholdProperty); set => SetValue(StoppedTypingTimeThresholdProperty, value); }
        public int MinimumLengthThreshold { get => (int)GetValue(MinimumLengthThresholdProperty); set => SetValue(MinimumLengthThresholdProperty, value); }
        public bool ShouldDismissKeyboardAutomatically { get => (bool)GetValue(ShouldDismissKeyboardAutomaticallyProperty); set => SetValue(ShouldDismissKeyboardAutomaticallyProperty, value); }
        int _typed;

        protected override void OnAttachedTo(InputView bindable) { base.OnAttachedTo(bindable); bindable.TextChanged += OnTextChanged; }
        protected override void OnDetachingFrom(InputView bindable) { bindable.TextChanged -= OnTextChanged; base.OnDetachingFrom(bindable); }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var mine = ++_typed;
            UiThread.Delayed(() =>
            {
                if (mine != _typed || (e.NewTextValue?.Length ?? 0) < MinimumLengthThreshold) return;
                if (ShouldDismissKeyboardAutomatically) View?.Unfocus();
                Command.Run(e.NewTextValue);
            }, StoppedTypingTimeThreshold);
        }
    }

    public class SetFocusOnEntryCompletedBehavior : BaseBehavior<VisualElement>
    {
        /// <summary>
        /// Each new value adds one more Completed handler, and no handler is ever removed. An Entry
        /// whose NextElement changes therefore focuses every element it was ever given, in turn.
        /// The toolkit keeps one handler that reads the current NextElement.
        /// </summary>
        public static readonly BindableProperty NextElementProperty = BindableProperty.CreateAttached("NextElement", typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior), null,
            propertyChanged: (b, o, n) => { if (b is Entry entry && n is VisualElement next) entry.Completed += (s, e) => next.Focus(); });
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : throw new ArgumentException("Value is not a valid boolean", nameof(value));
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }

    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is int i ? i != 0 : throw new ArgumentException("Value is not a valid integer", nameof(value));
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? (b ? 1 : 0) : throw new ArgumentException("Value is not a valid boolean", nameof(value));
    }

    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string s ? !string.IsNullOrWhiteSpace(s) : value != null;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum LayoutState { None, Loading, Saving, Success, Error, Empty, Custom }

    public class StateLayout
    {
        /// <summary>
        /// Only the attached property is kept, so setting a state changes nothing on screen. The
        /// toolkit swaps the layout's children for the matching state view.
        /// </summary>
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.CreateAttached("CurrentState", typeof(LayoutState), typeof(StateLayout), LayoutState.None);
    }

    // A header that shows or hides its content when tapped.
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: Adopt);
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay);
        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        internal void SendTapped() => IsExpanded = !IsExpanded;
    }
}

// Namespaces the app imports without using a member of them.
namespace Xamarin.CommunityToolkit.Extensions
{
    public static class SafeFireAndForgetExtensions { }
}

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ViewExtensions { }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class ToastOptions { }
}

namespace Xamarin.CommunityToolkit.UI.Views.TabView
{
    public enum TabViewItemAnimation { }
}
