using System;
using System.Text;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// Base64 encoding of data, giving the ASCII text as data.
    /// </summary>
    public class Base64
    {
        /// <summary>
        /// Null (no data, e.g. no Ethernet adapter found) gives null.
        /// </summary>
        public static NSData convertDataToBase64(NSData data)
        {
            return data == null ? null : new NSData(Encoding.ASCII.GetBytes(Convert.ToBase64String(data.bytes())));
        }
    }
}
