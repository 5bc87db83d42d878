// Stand-in for the Java.Lang / Java.Util bindings of Mono.Android: plain .NET objects, no JVM behind them.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object() { Handle = new IntPtr(System.Threading.Interlocked.Increment(ref _next)); }
        public Object(IntPtr handle, JniHandleOwnership transfer) : this() { }
        static long _next;
        public IntPtr Handle { get; private set; }
        public Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        public virtual string ToString2() => ToString();
    }

    public class Class : Object
    {
        readonly Type _type;
        public Class(Type type) { _type = type; }
        public string Name => _type.FullName;
        public string SimpleName => _type.Name;
    }

    public sealed class Boolean : Object
    {
        readonly bool _value;
        public Boolean(bool value) { _value = value; }
        public bool BooleanValue() => _value;
        public static implicit operator Boolean(bool value) => new Boolean(value);
        public override string ToString() => _value ? "true" : "false";
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public interface IRunnable : IJavaObject { void Run(); }

    public sealed class Runnable : Object, IRunnable
    {
        readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public void Run() => _action();
    }

    public static class JavaSystem
    {
        public static void Exit(int status) => Android.Host.Device.Exit(status);
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly System.Globalization.CultureInfo _culture;
        Locale(System.Globalization.CultureInfo culture) { _culture = culture; }
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture);
        public string Language => _culture.TwoLetterISOLanguageName;
        public string Country => _culture.Name.Contains('-') ? _culture.Name.Substring(_culture.Name.LastIndexOf('-') + 1) : "";
        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}

namespace Java.Lang
{
    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public interface ICharSequence : Android.Runtime.IJavaObject { }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
    }
}

namespace Java.Lang
{
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }
}
