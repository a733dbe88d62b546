// Stand-in for the Java side of Mono.Android: Java.Lang.Object/Class/RuntimeException, Java.Util.UUID (real) and Locale, Java.IO.File.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Every object shares the fixed handle 1 until it is disposed, whereas Mono.Android holds
        /// a distinct JNI reference for each object.
        /// </summary>
        public IntPtr Handle { get; private set; } = new IntPtr(1);
        public Class Class => Class.FromType(GetType());
        public void Dispose() { Dispose(true); Handle = IntPtr.Zero; }
        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class Class : Object
    {
        public Type Type { get; private set; }
        public static Class FromType(Type type) => new Class { Type = type };
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        public UUID(long mostSigBits, long leastSigBits) { MostSignificantBits = mostSigBits; LeastSignificantBits = leastSigBits; }
        public long MostSignificantBits { get; }
        public long LeastSignificantBits { get; }

        public static UUID RandomUUID()
        {
            var b = Guid.NewGuid().ToByteArray();
            b[6] = (byte)((b[6] & 0x0f) | 0x40);
            b[8] = (byte)((b[8] & 0x3f) | 0x80);
            long Read(int at) { long v = 0; for (var i = at; i < at + 8; i++) v = (v << 8) | b[i]; return v; }
            return new UUID(Read(0), Read(8));
        }

        public static UUID FromString(string name)
        {
            var p = name.Split('-');
            if (p.Length != 5) throw new ArgumentException("Invalid UUID string: " + name);
            long HexField(int i) => long.Parse(p[i], NumberStyles.HexNumber);
            return new UUID((HexField(0) << 32) | (HexField(1) << 16) | HexField(2), (HexField(3) << 48) | HexField(4));
        }

        public override string ToString()
        {
            string HexDigits(long v, int digits) => (v & ((1L << (digits * 4)) - 1) | (1L << (digits * 4))).ToString("x").Substring(1);
            return $"{HexDigits(MostSignificantBits >> 32, 8)}-{HexDigits(MostSignificantBits >> 16, 4)}-{HexDigits(MostSignificantBits, 4)}-{HexDigits(LeastSignificantBits >> 48, 4)}-{HexDigits(LeastSignificantBits, 12)}";
        }
    }

    public sealed class Locale : Java.Lang.Object
    {
        string _name;
        public Locale(string language) { _name = language.ToLowerInvariant(); }
        public static Locale Default { get; set; } = new Locale("en") { _name = CultureInfo.CurrentUICulture.Name.Length > 0 ? CultureInfo.CurrentUICulture.Name.Replace('-', '_') : "en" };
        public override string ToString() => _name;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }
}
