// Stand-in for Mono.Android's Java interop layer (Java.Lang, Java.Util.Regex, Android.Runtime).
using System;
using System.Collections.Generic;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		internal object Value;
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { }
		public override string ToString() => Value != null ? Value.ToString() : base.ToString();
		public override bool Equals(object o) => Value != null && o is Object j ? Equals(Value, j.Value) : base.Equals(o);
		public override int GetHashCode() => Value != null ? Value.GetHashCode() : base.GetHashCode();
		public static Object Wrap(object o) => o == null ? null : o as Object ?? new Object { Value = o };
		public static object Unwrap(Object o) => o == null ? null : o.Value ?? o;
		public static implicit operator Object(string s) => Wrap(s);
		public static implicit operator Object(int i) => Wrap(i);
	}

	public interface ICharSequence : IEnumerable<char> { int Length(); }

	public class String : Object, ICharSequence
	{
		public String(string s) { Value = s ?? ""; }
		public int Length() => ((string)Value).Length;
		public IEnumerator<char> GetEnumerator() => ((string)Value).GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public interface IRunnable { void Run(); }

	public class Thread : Object, IRunnable
	{
		readonly Action _aAction;
		public Thread(Action action) { _aAction = action; }
		public void Run() => _aAction?.Invoke();
		/// <summary>
		/// The thread is a background thread that does not keep the process running. In Java a new
		/// thread started from the main thread is not a daemon by default.
		/// </summary>
		public void Start() => new System.Threading.Thread(Run) { IsBackground = true }.Start();
	}

	public class Class : Object
	{
		public static Class FromType(Type type) => new Class { Value = type.FullName };
	}

	public static class JavaSystem
	{
		/// <summary>
		/// The status is ignored. When there is no current device nothing happens, unlike Java's
		/// System.exit, which ends the process.
		/// </summary>
		public static void Exit(int status) => AndroidHost.Device.Current?.Exit();
	}

	public class Exception : System.Exception { public Exception(string message) : base(message) { } }
	public class IllegalArgumentException : Exception { public IllegalArgumentException(string message) : base(message) { } }
	public class IllegalStateException : Exception { public IllegalStateException(string message) : base(message) { } }
}

namespace Java.Util.Regex
{
	public class Pattern : Java.Lang.Object
	{
		readonly System.Text.RegularExpressions.Regex _rWhole;
		Pattern(string pattern) { _rWhole = new System.Text.RegularExpressions.Regex(@"\A(?:" + pattern + @")\z"); }
		public static Pattern Compile(string pattern) => new Pattern(pattern);
		public Matcher Matcher(string input) => new Matcher(_rWhole, input ?? "");
	}

	public class Matcher : Java.Lang.Object
	{
		readonly System.Text.RegularExpressions.Regex _rWhole; readonly string _sInput;
		internal Matcher(System.Text.RegularExpressions.Regex whole, string s) { _rWhole = whole; _sInput = s; }
		public bool Matches() => _rWhole.IsMatch(_sInput);
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0 }

	public static class ResourceIdManager
	{
		/// <summary>
		/// The body is empty, so resource ids are never updated here.
		/// </summary>
		public static void UpdateIdValues() { }
	}
}

// Namespaces the apps import without using a type of them.
namespace Java.Net { public class URL : Java.Lang.Object { } }
namespace Java.Text { public class SimpleDateFormat : Java.Lang.Object { } }
namespace Android.Media { public class RingtoneManager : Java.Lang.Object { } }
namespace Android.Preferences { public class PreferenceManager : Java.Lang.Object { } }
namespace Android.Annotation { public sealed class TargetApiAttribute : System.Attribute { } }
