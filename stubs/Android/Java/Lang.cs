// Stand-in for Java.Lang (Xamarin.Android's Java.Lang.Object and friends): plain managed objects on this host.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public interface ICharSequence : IEnumerable<char> { char CharAt(int index); int Length(); ICharSequence SubSequenceFormatted(int start, int end); string ToString(); }

    public partial class Object : IDisposable, IJavaObject
    {
        internal object Boxed;
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
        /// <summary>
        /// The handle is always IntPtr.Zero and the constructor ignores the one it is given,
        /// because there is no JNI peer here; in Xamarin.Android a live object carries its Java
        /// handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        public virtual bool Equals(Object obj) => Equals((object)obj);
        public override bool Equals(object obj)
        {
            if (Boxed == null) return ReferenceEquals(this, obj);
            if (obj is Object o) obj = o.Boxed ?? o;
            return Boxed.Equals(obj);
        }
        public override int GetHashCode() => Boxed?.GetHashCode() ?? base.GetHashCode();
        public override string ToString() => Boxed != null ? Convert.ToString(Boxed, System.Globalization.CultureInfo.InvariantCulture) : GetType().FullName;
        static Object Box(object v) => new Object { Boxed = v };
        public static implicit operator Object(int v) => Box(v);
        public static implicit operator Object(string v) => v == null ? null : new String(v);
        public static explicit operator int(Object v) => v?.Boxed == null ? 0 : Convert.ToInt32(v.Boxed);
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string s;
        public String(string value) { s = value ?? ""; Boxed = s; }
        public char CharAt(int index) => s[index];
        public int Length() => s.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(s.Substring(start, end - start));
        public override string ToString() => s;
        public IEnumerator<char> GetEnumerator() => s.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => s.GetEnumerator();
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public partial class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
    public partial class IllegalStateException : RuntimeException { public IllegalStateException(string message) : base(message) { } }

    public static partial class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Lang.Reflect { }

namespace Java.Lang
{
    public partial class IndexOutOfBoundsException : RuntimeException { public IndexOutOfBoundsException(string message) : base(message) { } }

    // Java's String.format as Android's Resources.getString(id, args) applies it: %s %d %f with optional n$ and precision.
    internal static class JavaFormat
    {
        public static string Format(string format, Object[] args)
        {
            int next = 0;
            // Only %s, %d, %f and %% with optional n$ and precision are replaced; width, flags and
            // other conversions such as %x or %n stay as literal text, unlike Java's
            // String.format.
            return System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?(\.\d+)?([sdf%])", m =>
            {
                if (m.Groups[3].Value == "%") return "%";
                var i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var a = args[i]?.Boxed ?? args[i]?.ToString();
                if (m.Groups[3].Value == "f") return System.Convert.ToDouble(a).ToString("F" + (m.Groups[2].Success ? m.Groups[2].Value.Substring(1) : "6"));
                return System.Convert.ToString(a);
            });
        }
    }
}
