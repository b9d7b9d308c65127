// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;

namespace Java.Interop
{
    public interface IJavaPeerable
    {
    }

    /// <summary>Marks a method that Java code calls by name.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable, Java.Interop.IJavaPeerable
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
        }

        public bool DoNotGenerateAcw { get; set; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public Exception Exception { get; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised with an exception that nothing caught on the UI thread; the stand-in's host raises it for none.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
    }

    public static class JNIEnv
    {
        static int nextClass;

        /// <summary>There is no Java VM here: each class name gets a handle of its own.</summary>
        public static IntPtr FindClass(string className)
        {
            return new IntPtr(System.Threading.Interlocked.Increment(ref nextClass));
        }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public virtual void Dispose()
        {
        }

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        /// <summary>The int an Integer holds; any other object throws, as a Java cast would.</summary>
        public static explicit operator int(Object value) => ((Integer)value).Value;

        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed class Integer : Object
    {
        public Integer(int value)
        {
            Value = value;
        }

        internal int Value { get; }

        public override string ToString() => Value.ToString();
    }

    public interface ICharSequence : Android.Runtime.IJavaObject
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? "";
        }

        public char CharAt(int index) => value[index];

        public int Length() => value.Length;

        public override string ToString() => value;
    }

    public static class Character
    {
        public static bool IsUpperCase(char ch) => char.IsUpper(ch);
    }

    /// <summary>The Java class of a managed type.</summary>
    public sealed class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        public static Class FromType(Type type) => new Class(type);
    }

    public class Throwable : Exception
    {
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string language;

        public Locale(string language)
        {
            this.language = language;
        }
    }
}
