using System;
using System.Linq;
using System.Text;

namespace NextStep {
    /// <summary>
    /// A byte buffer. bytes() hands out the buffer itself. The TLVConvert* methods read the
    /// value part of one TLV field (layout: see NSMutableData).
    /// </summary>
    public class NSData : NSObject {
        protected byte[] _bytes;

        public NSData() { _bytes = new byte[0]; }
        public NSData(byte[] bytes) { _bytes = bytes; }

        public static NSData data() => new NSData();
        public static NSData dataWithBytes(byte[] b, int len) => new NSData(b.Take(len).ToArray());
        public static NSData dataWithBytesNoCopy(byte[] b, int len, bool free) => len == b.Length ? new NSData(b) : dataWithBytes(b, len);

        public int length() => _bytes.Length;
        public byte[] bytes() => _bytes;

        /// <summary>The bytes as UTF-8 text, without trailing NULs.</summary>
        public NSString TLVConvertToString() => new NSString(Encoding.UTF8.GetString(_bytes).TrimEnd('\0'));

        /// <summary>The bytes as a big-endian integer (4 bytes as appendTLVInt writes them).</summary>
        public int TLVConvertToInt() => _bytes.Take(4).Aggregate(0, (v, b) => (v << 8) | b);

        /// <summary>A hex dump for logs: "0a 1b 2c".</summary>
        public NSString FormatForSerialization() => new NSString(BitConverter.ToString(_bytes).Replace('-', ' '));

        /// <summary>Old-style property-list text: &lt;hex&gt;.</summary>
        public override NSString description() {
            var sb = new StringBuilder();
            NSString.AppendPlist(sb, this, "");
            return new NSString(sb.ToString());
        }

        public override bool isEqual(NSObject obj) => obj is NSData d && d._bytes.SequenceEqual(_bytes);
        public override uint hash() => (uint)_bytes.Length;
        public override int GetHashCode() => _bytes.Length;
    }
}
