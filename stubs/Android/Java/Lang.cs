// Stand-in for the Java.Lang / Java.Util bindings of Mono.Android: plain .NET objects, no JVM behind them.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        static long _next;
        /// <summary>
        /// Handle is only a number from a shared counter in this stub, one per object, not a JNI
        /// reference to a Java peer as in Mono.Android.
        /// </summary>
        public Object() { Handle = new IntPtr(System.Threading.Interlocked.Increment(ref _next)); }
        public IntPtr Handle { get; }
        public Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// Disposing releases nothing in this stub and Handle keeps its value, unlike Mono.Android,
        /// which frees the Java reference and leaves Handle zero.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class Class : Object
    {
        readonly Type _type;
        internal Class(Type type) { _type = type; }
        /// <summary>The Java callable wrapper's simple name: nested .NET types join their outer types with '_'.</summary>
        public string SimpleName => _type.DeclaringType == null ? _type.Name : new Class(_type.DeclaringType).SimpleName + "_" + _type.Name;
    }

    public sealed class Boolean : Object
    {
        readonly bool _value;
        public Boolean(bool value) { _value = value; }
        public bool BooleanValue() => _value;
        public override string ToString() => _value ? "true" : "false";
    }

    public interface ICharSequence : IJavaObject { }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public static class JavaSystem
    {
        /// <summary>On a phone the process ends; here the device reports it (Android.Host.Device.Exited).</summary>
        public static void Exit(int status) => Android.Host.Device.Exit(status);
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly System.Globalization.CultureInfo _culture;
        Locale(System.Globalization.CultureInfo culture) { _culture = culture; }
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture);
        public override string ToString() => _culture.Name.Length == 0 ? "en_US" : _culture.Name.Replace('-', '_');
    }
}
