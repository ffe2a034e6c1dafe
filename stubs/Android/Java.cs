// Stands in for Mono.Android's Java.Lang / Java.Util / Android.Runtime bindings: plain .NET objects, no JVM.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        /// <summary>
        /// In this stub the handle and ownership are ignored and no Java peer exists. In
        /// Mono.Android this constructor binds the object to an existing Java instance.
        /// </summary>
        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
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
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private static Locale s_Default;
        private readonly string m_Language;
        private readonly string m_Country;

        public Locale(string language, string country) { m_Language = language; m_Country = country; }

        // The phone's locale: set by the device, else the process UI culture (en_US when that is the invariant one).
        public static Locale Default
        {
            get => s_Default ?? FromCulture(CultureInfo.CurrentUICulture.Name == "" ? new CultureInfo("en-US") : CultureInfo.CurrentUICulture);
            set => s_Default = value;
        }

        private static Locale FromCulture(CultureInfo culture)
        {
            var parts = culture.Name.Split('-');
            return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
        }

        // Java's toString: language_COUNTRY, e.g. "de_CH".
        public override string ToString() => m_Country == "" ? m_Language : m_Language + "_" + m_Country;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
