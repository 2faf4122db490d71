/*
 * Lists the four Gen2 sessions as shared instances, with keys equal to their member names and list
 * index equal to the session number.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    /// <summary>Session field of the Gen2 Query command.</summary>
    public class SessionClass
    {
        public enum EnumSession : byte
        {
            S0 = 0,
            S1 = 1,
            S2 = 2,
            S3 = 3
        }

        public string Key { get; }
        public EnumSession Value { get; }

        /// <summary>
        /// Key is passed in rather than derived from value, so the constructor does not tie the two
        /// together, and any other instance built with it stays outside Sessions.
        /// </summary>
        public SessionClass(EnumSession value, string key)
        {
            Key = key;
            Value = value;
        }

        public static SessionClass S0 { get; } = new SessionClass(EnumSession.S0, "S0");

        public static SessionClass S1 { get; } = new SessionClass(EnumSession.S1, "S1");

        public static SessionClass S2 { get; } = new SessionClass(EnumSession.S2, "S2");

        public static SessionClass S3 { get; } = new SessionClass(EnumSession.S3, "S3");

        public static List<SessionClass> Sessions { get; } = new List<SessionClass>
        {
            S0,
            S1,
            S2,
            S3
        };
    }
}
