// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;

namespace Java.Interop
{
    public interface IJavaPeerable
    {
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable, Java.Interop.IJavaPeerable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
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
        public IntPtr Handle { get; protected set; }

        public virtual void Dispose()
        {
        }

        public static implicit operator Object(int value) => new Integer(value);
    }

    public sealed class Integer : Object
    {
        readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public override string ToString() => value.ToString();
    }

    public class Throwable : Exception
    {
    }
}
