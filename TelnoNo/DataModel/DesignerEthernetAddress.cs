/*
 * Reads the hardware address of the first Ethernet interface found and returns it in several
 * forms: a colon-separated uppercase hex string, the raw bytes parsed back from that string, an
 * MD5 digest of the string, and that digest in Base64. Every other form is derived from
 * GetFormattedEthernetMACAddress, so all of them follow the same adapter choice.
 */
using System;

using NextStep;
using NextStep.Definitions;
using static NextStep.Constants_NS;
using static NextStep.Constants_DI;
using static NextStep.Methods_NS;

using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace TelnoNo.DataModel
{
    public class DesignerEthernetAddress : NSObject
    {
        /// <summary>
        /// Returns null when no Ethernet interface exists. Each colon-separated pair is parsed as
        /// base-16, so "0A:FF:10" becomes the three bytes 0x0A, 0xFF, 0x10.
        /// </summary>
        public static NSData GetEthernetMACAddress()
        {
            NSData resultingData = null;
            string macAddressFormatted = (string)GetFormattedEthernetMACAddress();

            if (macAddressFormatted != null)
            {
                string[] stringArray = macAddressFormatted.Split(new Char[] { ':' });
                byte[] bytes = new byte[stringArray.Length];
                for (int i = 0; i < bytes.Length; ++i)
                    bytes[i] = Convert.ToByte(stringArray[i], 16);
                resultingData = new NSData(bytes);
            }
            return resultingData;
        }

        public static NSString GetFormattedEthernetMACAddress()
        {
            string macAddress = null;
            // WMI (win32_networkadapter) does not exist on Mono. Takes the first Ethernet adapter
            // and writes its address as WMI's MACAddress does, "00:1A:2B:3C:4D:5E", so with several
            // cards the result depends on enumeration order.
            foreach (var adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                // Wireless, loopback and other interface types are skipped; null is returned if
                // none of type Ethernet is found.
                if (adapter.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Ethernet) continue;
                macAddress = string.Join(":", Array.ConvertAll(adapter.GetPhysicalAddress().GetAddressBytes(), b => b.ToString("X2")));
                break;
            }
            return (NSString)macAddress;
        }

        /// <summary>
        /// The 16-byte digest is taken over the UTF-8 text form, not the raw bytes, so letter case
        /// and colons affect the result; it is null without an Ethernet interface.
        /// </summary>
        public static NSData GetDigestedFormattedEthernetMACAddress()
        {
            var mdSalt = new MD5CryptoServiceProvider();
            string macAddress = (string)GetFormattedEthernetMACAddress();
            NSData resultingData = null;
            if (macAddress != null)
            {
                // Convert the input string to a byte array and compute the hash.
                byte[] data = mdSalt.ComputeHash(Encoding.UTF8.GetBytes(macAddress));
                resultingData = new NSData(data);
            }
            return resultingData;
        }

        public static NSData GetBase64EncodedDigestedFormatterEthernetMACAddress()
        {
            // Encodes the digest bytes from GetDigestedFormattedEthernetMACAddress as Base64.
            return Base64.convertDataToBase64(GetDigestedFormattedEthernetMACAddress());
        }
    }
}
