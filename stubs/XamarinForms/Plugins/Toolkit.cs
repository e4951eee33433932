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
        readonly Action<Exception> _onException;
        readonly bool _multiple;
        int _running;

        protected BaseAsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute, Action<Exception> onException, bool allowsMultipleExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _onException = onException;
            _multiple = allowsMultipleExecutions;
        }

        public event EventHandler CanExecuteChanged;
        public bool IsExecuting => _running > 0;
        public bool CanExecute(object parameter) => (_multiple || _running == 0) && (_canExecute == null || _canExecute(parameter));
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected async Task Run(T parameter)
        {
            _running++;
            try { await _execute(parameter); }
            finally { _running--; }
        }

        // Execute starts the work and lets it run; an error goes to onException, else it is thrown on the UI thread as in the toolkit.
        async void ICommand.Execute(object parameter)
        {
            try { await Run(parameter == null ? default : parameter is T t ? t : (T)Convert.ChangeType(parameter, typeof(T), CultureInfo.InvariantCulture)); }
            catch (Exception e) when (_onException != null) { _onException(e); }
        }
    }

    public class AsyncCommand : BaseAsyncCommand<object>, IAsyncCommand
    {
        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
            : base(o => execute(), canExecute, onException, allowsMultipleExecutions) { }
        public AsyncCommand(Func<Task> execute, Func<bool> canExecute, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
            : base(o => execute(), o => canExecute(), onException, allowsMultipleExecutions) { }
        public Task ExecuteAsync() => Run(null);
    }

    public class AsyncCommand<T> : BaseAsyncCommand<T>, IAsyncCommand<T>
    {
        public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
            : base(execute, canExecute, onException, allowsMultipleExecutions) { }
        public AsyncCommand(Func<T, Task> execute, Func<bool> canExecute, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
            : base(execute, o => canExecute(), onException, allowsMultipleExecutions) { }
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
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));
        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }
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

        protected virtual void OnTriggerHandled(object sender = null, object eventArgs = null)
        {
            var parameter = CommandParameter ?? EventArgsConverter?.Convert(eventArgs, typeof(object), null, null);
            if (Command?.CanExecute(parameter) == true) Command.Execute(parameter);
        }
        void OnTriggerHandled(object sender, EventArgs e) => OnTriggerHandled(sender, (object)e);
    }

    // Runs the command once the text has stopped changing for the time threshold.
    public class UserStoppedTypingBehavior : BaseBehavior<InputView>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UserStoppedTypingBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(UserStoppedTypingBehavior));
        public static readonly BindableProperty StoppedTypingTimeThresholdProperty = BindableProperty.Create(nameof(StoppedTypingTimeThreshold), typeof(int), typeof(UserStoppedTypingBehavior), 1000);
        public static readonly BindableProperty MinimumLengthThresholdProperty = BindableProperty.Create(nameof(MinimumLengthThreshold), typeof(int), typeof(UserStoppedTypingBehavior), 0);
        public static readonly BindableProperty ShouldDismissKeyboardAutomaticallyProperty = BindableProperty.Create(nameof(ShouldDismissKeyboardAutomatically), typeof(bool), typeof(UserStoppedTypingBehavior), false);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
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
                var p = CommandParameter ?? e.NewTextValue;
                if (Command?.CanExecute(p) == true) Command.Execute(p);
            }, StoppedTypingTimeThreshold);
        }
    }

    public class SetFocusOnEntryCompletedBehavior : BaseBehavior<VisualElement>
    {
        public static readonly BindableProperty NextElementProperty = BindableProperty.CreateAttached("NextElement", typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior), null,
            propertyChanged: (b, o, n) => { if (b is Entry entry && n is VisualElement next) entry.Completed += (s, e) => next.Focus(); });
        public static VisualElement GetNextElement(BindableObject view) => (VisualElement)view.GetValue(NextElementProperty);
        public static void SetNextElement(BindableObject view, VisualElement value) => view.SetValue(NextElementProperty, value);
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    public abstract class ValueConverterExtension : BindableObject { }

    public class InvertedBoolConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : throw new ArgumentException("Value is not a valid boolean", nameof(value));
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }

    public class IntToBoolConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is int i ? i != 0 : throw new ArgumentException("Value is not a valid integer", nameof(value));
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? (b ? 1 : 0) : throw new ArgumentException("Value is not a valid boolean", nameof(value));
    }

    public class IsNotNullOrEmptyConverter : ValueConverterExtension, IValueConverter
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
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.CreateAttached("CurrentState", typeof(LayoutState), typeof(StateLayout), LayoutState.None);
        public static LayoutState GetCurrentState(BindableObject b) => (LayoutState)b.GetValue(CurrentStateProperty);
        public static void SetCurrentState(BindableObject b, LayoutState value) => b.SetValue(CurrentStateProperty, value);
    }

    // A header that shows or hides its content when tapped.
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => { var e = (Expander)b; e.RemoveKid((Element)o); e.AddKid((Element)n); });
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Expander));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Expander));
        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public uint AnimationLength { get; set; } = 250;
        public event EventHandler Tapped;
        public void SendTapped()
        {
            IsExpanded = !IsExpanded;
            Tapped?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class SafeFireAndForgetExtensions
    {
        public static async void SafeFireAndForget(this Task task, Action<Exception> onException = null, bool continueOnCapturedContext = false)
        {
            try { await task.ConfigureAwait(continueOnCapturedContext); }
            catch (Exception e) when (onException != null) { onException(e); }
        }
    }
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

namespace Xamarin.CommunityToolkit
{
    // The toolkit's root namespace, imported by the app.
    public static class ToolkitInfo { }
}
