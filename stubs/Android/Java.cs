// Stand-in for the Java side of Mono.Android: Java.Lang.Object/Class/RuntimeException, Java.Util.UUID (real) and Locale, Java.IO.File.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Mono.Android keeps a JNI reference here; this stub keeps a fixed non-zero value instead,
        /// which Dispose sets to zero.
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
            long H(int i) => long.Parse(p[i], NumberStyles.HexNumber);
            return new UUID((H(0) << 32) | (H(1) << 16) | H(2), (H(3) << 48) | H(4));
        }

        public override string ToString()
        {
            string D(long v, int digits) => (v & ((1L << (digits * 4)) - 1) | (1L << (digits * 4))).ToString("x").Substring(1);
            return $"{D(MostSignificantBits >> 32, 8)}-{D(MostSignificantBits >> 16, 4)}-{D(MostSignificantBits, 4)}-{D(LeastSignificantBits >> 48, 4)}-{D(LeastSignificantBits, 12)}";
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
