// Stand-in for Xamarin.Forms.Core: Application, Device, DependencyService, MessagingCenter, Command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    // Where work for the UI thread goes; the platform part points it at the device's UI thread.
    static class UiThread
    {
        static SynchronizationContext _context;
        static int _threadId = -1;
        internal static Action<Action, int> Delayed = (a, ms) => Task.Delay(ms).ContinueWith(_ => Post(a));
        public static void Attach(SynchronizationContext context, int threadId) { _context = context; _threadId = threadId; }
        public static bool IsMain => _threadId < 0 || Thread.CurrentThread.ManagedThreadId == _threadId;
        public static void Post(Action action)
        {
            if (_context != null) _context.Post(_ => action(), null);
            else if (SynchronizationContext.Current != null) SynchronizationContext.Current.Post(_ => action(), null);
            else action();
        }
    }

    public class Application : Element, IResourcesProvider
    {
        Page _mainPage;
        ResourceDictionary _resources;
        internal readonly List<Page> _modals = new List<Page>();
        internal readonly List<Page> _popups = new List<Page>();
        internal bool _started;
        IList<Page> _visible = new List<Page>();

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                if (_mainPage != null) RemoveKid(_mainPage);
                _mainPage = value;
                AddKid(value);
                OnPropertyChanged();
                UpdateVisible();
            }
        }

        public bool IsResourcesCreated => _resources != null;
        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set { _resources = value; OnPropertyChanged(); }
        }

        public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform => new PlatformConfig<T, Application>(this);

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        public void SendStart() { _started = true; OnStart(); UpdateVisible(); }
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();

        // The pages the user sees, from the main page down to the innermost one, then modal pages and popups.
        internal IEnumerable<Page> VisibleChain()
        {
            foreach (var p in Chain(_mainPage)) yield return p;
            foreach (var m in _modals) foreach (var p in Chain(m)) yield return p;
            foreach (var p in _popups) yield return p;
        }

        internal static IEnumerable<Page> Chain(Page p)
        {
            while (p != null)
            {
                yield return p;
                if (p is FlyoutPage f && f.IsPresented && f.Flyout != null) yield return f.Flyout;
                p = p.ShownChild;
            }
        }

        // Sends Disappearing/Appearing to the pages that left or entered the screen.
        internal void UpdateVisible()
        {
            if (!_started) return;
            var now = VisibleChain().ToList();
            var old = _visible;
            _visible = now;
            foreach (var p in old.Reverse()) if (!now.Contains(p)) p.SendDisappearing();
            foreach (var p in now) if (!old.Contains(p)) p.SendAppearing();
        }

        internal static void Refresh() => Current?.UpdateVisible();

        // A modal page or popup coming onto the screen or leaving it.
        internal void Open(List<Page> layer, Page page) { layer.Add(page); AddKid(page); UpdateVisible(); }
        internal bool Close(List<Page> layer, Page page)
        {
            if (!layer.Remove(page)) return false;
            RemoveKid(page);
            UpdateVisible();
            return true;
        }
    }

    public static class Device
    {
        public const string iOS = "iOS", Android = "Android";
        /// <summary>
        /// Fixed to Android in this stub whatever the host is; Xamarin.Forms reports the platform
        /// it actually runs on.
        /// </summary>
        public static string RuntimePlatform => Android;
        /// <summary>
        /// With no context attached and none current, the action runs at once on the calling
        /// thread; Xamarin.Forms queues it for the UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        /// <summary>
        /// Fixed sizes per NamedSize that ignore targetElementType; in Xamarin.Forms the platform
        /// picks the size, so it varies by device and element type.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        static bool _scanned;

        /// <summary>
        /// Each T gets one cached instance, and there is no DependencyFetchTarget argument, so the
        /// NewInstance fetch that Xamarin.Forms offers does not exist here.
        /// </summary>
        public static T Get<T>() where T : class
        {
            lock (_types)
            {
                if (!_scanned) Scan();
                if (_instances.TryGetValue(typeof(T), out var o)) return (T)o;
                var impl = _types.TryGetValue(typeof(T), out var t) ? t
                    : _types.Values.FirstOrDefault(x => typeof(T).IsAssignableFrom(x));
                if (impl == null) return null;
                var inst = (T)Activator.CreateInstance(impl, true);
                _instances[typeof(T)] = inst;
                return inst;
            }
        }

        // [assembly: Dependency(typeof(X))] in the loaded assemblies registers X, as the platform does at start.
        static void Scan()
        {
            _scanned = true;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var d in a.GetCustomAttributes<DependencyAttribute>())
                    foreach (var i in d.Implementor.GetInterfaces().Append(d.Implementor))
                        if (!_types.ContainsKey(i)) _types[i] = d.Implementor;
        }
    }

    public class MessagingCenter
    {
        static readonly List<(string Message, Type Sender, WeakReference Subscriber, Delegate Callback)> _subs = new List<(string, Type, WeakReference, Delegate)>();

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            List<(string Message, Type Sender, WeakReference Subscriber, Delegate Callback)> list;
            lock (_subs) list = _subs.Where(s => s.Message == message && s.Sender.IsInstanceOfType(sender) && s.Subscriber.IsAlive).ToList();
            foreach (var s in list) s.Callback.DynamicInvoke(sender);
        }

        /// <summary>
        /// source is ignored, so any sender that is a TSender reaches the callback, where
        /// Xamarin.Forms delivers only from that source; there is also no Unsubscribe.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        { lock (_subs) _subs.Add((message, typeof(TSender), new WeakReference(subscriber), callback)); }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Always true, and CanExecuteChanged is never raised; Xamarin.Forms' Command also takes a
        /// canExecute delegate and has ChangeCanExecute to raise that event.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute(parameter);
    }

    static class CommandRunner
    {
        // A control runs its command only when the command can execute.
        internal static void Run(this ICommand command, object parameter) { if (command?.CanExecute(parameter) == true) command.Execute(parameter); }
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Cast(o))) { }
        static T Cast(object o) => o == null ? default : o is T t ? t : (T)TypeConv.To(o, typeof(T));
    }
}
