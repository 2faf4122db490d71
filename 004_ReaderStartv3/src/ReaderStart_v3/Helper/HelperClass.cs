/*
 * Small static helpers: a CRC-16 over a stream, and conversions between DateTime and whole seconds
 * since the Unix epoch.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Helper
{
    public static class HelperClass
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// CRC-16 (CCITT, polynomial 0x1021, start value 0xFFFF) of a stream from its current position to its end
        /// </summary>
        public static async Task<ushort> CRC16(Stream stream, int bufferSize = 4096)
        {
            // With this start value and polynomial, the nine ASCII bytes "123456789" give 0x29B1,
            // and an empty stream gives 0xFFFF unchanged.
            ushort crc = 0xFFFF;
            byte[] buffer = new byte[bufferSize];
            int read;
            // Reads until ReadAsync returns 0, so the stream is consumed from its current position
            // to its end.
            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
            {
                for (int i = 0; i < read; i++)
                {
                    // Each byte is fed in at the top of the register, then shifted out most
                    // significant bit first over eight steps.
                    crc ^= (ushort)(buffer[i] << 8);
                    for (int bit = 0; bit < 8; bit++)
                        crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Local and unspecified times are turned into UTC first; the int cast drops fractional
        /// seconds.
        /// </summary>
        public static int GetTimeInSecondsSince1970(DateTime dateTime) => (int)(dateTime.ToUniversalTime() - _epoch).TotalSeconds;

        /// <summary>
        /// Returns a UTC DateTime; 0 gives the epoch itself.
        /// </summary>
        public static DateTime GetDateTimeSince1970(long seconds) => _epoch.AddSeconds(seconds);
    }
}
