/*
 * Provides two standalone helpers. One reads the link timestamp from a PE executable header. The
 * other resolves an IPv4 address to a MAC address by first pinging the host and then sending an
 * ARP request through the Windows IP Helper API. The network helper never throws to its caller and
 * returns a success flag with either the MAC or a reason.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ToolsLibrary
{
    public static class Tools
    {
        #region Methods

        /// <summary>
        /// Only the first 2048 bytes are read. The PE header offset is taken from 0x3C, and the
        /// header's TimeDateStamp sits 8 bytes past it, so a header offset of 0x80 reads the stamp
        /// at 0x88. Headers lying beyond the buffer make BitConverter throw.
        /// </summary>
        public static DateTime RetrieveLinkerTimestamp(string filePath)
        {
            var b = new byte[2048];
            using (var s = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                s.Read(b, 0, b.Length);
            }
            var i = BitConverter.ToInt32(b, BitConverter.ToInt32(b, 0x3C) + 8);
            // The stamp counts seconds since 1970-01-01, and the result is then shifted to the
            // local time zone.
            var d = new DateTime(1970, 1, 1).AddSeconds(i);
            return TimeZone.CurrentTimeZone.ToLocalTime(d);
        }

        #endregion

        #region NetworkMethods

        /// <summary>
        /// Each failed check returns false with a short reason. On success, the six MAC bytes
        /// become uppercase hex without separators, for example 00 1A 2B 3C 4D 5E gives
        /// "001A2B3C4D5E".
        /// </summary>
        public static async Task<(bool OK , string ResultString)> GetMACAddressFromARP(string ipAddress)
        {
            bool ok = false;
            string resultString;
            try
            {
                if (!IPAddress.TryParse(ipAddress, out IPAddress ip))
                {
                    resultString = "No valid IP";
                    return (ok, resultString);
                }  

                if (!await IsHostAccessible(ipAddress))
                {
                    resultString = "Host not accessible";
                    return (ok, resultString);
                }

                byte[] macAddr = new byte[6];
                uint macAddrLen = (uint)macAddr.Length;

                bool arpFailed = await Task.Run(() =>
                {
                    // A non-zero return means failure. The address bytes are packed into an int in
                    // their in-memory order, and a source address of 0 lets the system choose the
                    // interface.
                    return NativeMethods.SendARP(BitConverter.ToInt32(ip.GetAddressBytes(), 0), 0, macAddr, ref macAddrLen) != 0;
                });

                if (arpFailed)
                {
                    resultString = "SendARP failed";
                    return (ok, resultString);
                }

                resultString = string.Join(null, System.Linq.Enumerable.Select(macAddr, (c => c.ToString("X2"))));
                ok = true;
            }
            catch (Exception ex)
            {
                resultString = ex.Message;
            }
            return (ok, resultString);
        }

        static async Task<bool> IsHostAccessible(string hostNameOrAddress)
        {
            // The ping times out after 1000 ms, and only a Success status counts as reachable.
            PingReply reply = await new Ping().SendPingAsync(hostNameOrAddress, 1000);
            return reply?.Status == IPStatus.Success;
        }

        static class NativeMethods
        {
            [DllImport("Iphlpapi.dll", EntryPoint = "SendARP", ExactSpelling = true)]
            public static extern int SendARP(int destIP, int srcIP, byte[] pMacAddr, ref uint phyAddrLen);
        }
        #endregion
    }
}
