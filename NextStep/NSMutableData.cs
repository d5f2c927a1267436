using System;
using System.Text;

namespace NextStep {
    /// <summary>
    /// NSData that can grow. The TLV methods build licence-server requests; each field is
    ///   tag (1 byte) | length (4 bytes, big-endian) | value (length bytes)
    /// with strings as UTF-8, ints as 4 bytes big-endian and data as is. appendTLVEnd writes
    /// the end marker: tag 0 with length 0.
    /// </summary>
    public class NSMutableData : NSData {
        public NSMutableData() { }
        public NSMutableData(NSData d) : base((byte[])d.bytes().Clone()) { }

        public static NSMutableData dataWithCapacity(int n) => new NSMutableData();

        public void appendBytes(byte[] b, int len) {
            int old = _bytes.Length;
            Array.Resize(ref _bytes, old + len);
            Array.Copy(b, 0, _bytes, old, len);
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        void appendTLV(int tag, byte[] value) {
            appendBytes(new[] { (byte)tag }, 1);
            appendBytes(BigEndian(value.Length), 4);
            appendBytes(value, value.Length);
        }

        public void appendTLVString(NSString s, int tag) { appendTLV(tag, Encoding.UTF8.GetBytes(s?.winString ?? "")); }
        public void appendTLVData(NSData d, int tag) { appendTLV(tag, d?.bytes() ?? new byte[0]); }
        public void appendTLVInt(int v, int tag) { appendTLV(tag, BigEndian(v)); }
        public void appendTLVEnd() { appendTLV(0, new byte[0]); }
    }
}
