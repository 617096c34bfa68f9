/*
 * Resolves an IPv4 address to a MAC address through the Windows ARP call and prints it as six hex
 * pairs. getRemoteMAC returns the MAC packed into a 64-bit integer with its first byte lowest, and
 * formatMac reverses that order when printing.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace minelio.eshop.launcher
{
    public class MacResolver
    {
        // The DLLImport for converting the IPv4 address.
        [DllImport("Ws2_32.dll", ExactSpelling = true)]
        private static extern int inet_addr(string ip);

        // The DLLImport for sending the ARP packet and resolving the MAC.
        [DllImport("Iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int dest, int host, ref Int64 mac, ref Int32 length);

        // Try to resolve the MAC address of the gateway.
        public static Int64 getRemoteMAC(string remoteIP)
        {
            // This runs outside the try, so a failure here reaches the caller instead of becoming
            // 0.
            int intAddress = inet_addr(remoteIP);
            try
            {
                Int64 macAddr = 0;
                Int32 macAddrLen = 6;

                // The call that sends the ARP packet to the host.
                SendARP(intAddress, 0, ref macAddr, ref macAddrLen);

                // When SendARP fills nothing, macAddr keeps its 0, which formatMac turns into the
                // all-zero string.
                return macAddr;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Pads the hex digits to 12 and writes the pairs from last to first. For example,
        /// 0x5544332211 becomes "005544332211" and prints as "11:22:33:44:55:00", with lowercase
        /// letters. Zero or less returns a fixed dashed string that ignores separator.
        /// </summary>
        public static string formatMac(Int64 mac, char separator)
        {
            if (mac <= 0)
            {
                return "00-00-00-00-00-00";
            }
            else
            {
                // Format in hex
                char[] hexMac = Convert.ToString(mac, 16).PadLeft(12, '0').ToCharArray();

                StringBuilder sb = new StringBuilder(17);

                if (hexMac.Length < 12)
                    return "00-00-00-00-00-00";

                sb.Append(hexMac[10]);
                sb.Append(hexMac[11]);
                sb.Append(separator);

                sb.Append(hexMac[8]);
                sb.Append(hexMac[9]);
                sb.Append(separator);

                sb.Append(hexMac[6]);
                sb.Append(hexMac[7]);
                sb.Append(separator);

                sb.Append(hexMac[4]);
                sb.Append(hexMac[5]);
                sb.Append(separator);

                sb.Append(hexMac[2]);
                sb.Append(hexMac[3]);
                sb.Append(separator);

                sb.Append(hexMac[0]);
                sb.Append(hexMac[1]);

                return sb.ToString();
            }
        }

    }

    
}
