// Stand-in for the Java.* / Javax.* bindings of Mono.Android (no Android workload here): only the members MelneTix calls, and the stand-ins' builder helper.
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer) => Handle = handle;

        public IntPtr Handle { get; }

        /// <summary>
        /// Dispose does nothing here; Mono.Android's releases the object's Java reference.
        /// </summary>
        public void Dispose()
        {
        }

        internal static Object From(object value) => value == null ? null : value as Object ?? new Boxed(value);

        public static implicit operator Object(string value) => From(value);

        public static implicit operator Object(bool value) => From(value);

        public static implicit operator Object(int value) => From(value);
    }

    internal sealed class Boxed(object value) : Object
    {
        public object Value { get; } = value;

        public override string ToString() => Value is bool b ? (b ? "true" : "false") : Convert.ToString(Value, CultureInfo.InvariantCulture);
    }
}

namespace Java.IO
{
    public class File(string path) : Java.Lang.Object
    {
        public string Path { get; } = path;
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string CanonicalPath => System.IO.Path.GetFullPath(Path);

        public override string ToString() => Path;
    }
}

namespace Java.Util
{
    public class Timer : Java.Lang.Object
    {
    }
}



namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    public static class Extensions
    {
        /// <summary>
        /// Succeeds only when the managed object already is a T; Mono.Android's checks the Java
        /// object's class and can wrap it anew as T.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : Java.Lang.Object =>
            instance == null ? null : instance as T ?? throw new InvalidCastException($"{instance.GetType().FullName} is not a {typeof(T).FullName}.");
    }

    // The stand-ins' builders: each setter makes its change and gives back the builder for the next call.
    internal static class Fluent
    {
        internal static T With<T>(this T builder, Action change)
        {
            change();
            return builder;
        }
    }
}
