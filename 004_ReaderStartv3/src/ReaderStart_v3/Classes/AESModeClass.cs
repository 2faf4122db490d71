/*
 * Pairs a display name with a tAESMode value. The constructor is private, so only the ECB and CBC
 * instances exist and can be compared by reference.
 */
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    public class AESModeClass
    {
        public string Key { get; }
        public tAESMode Value { get; }

        private AESModeClass(string key, tAESMode value)
        {
            Key = key;
            Value = value;
        }

        public static AESModeClass AESModeECB { get; } = new AESModeClass("ECB", (tAESMode)0);
        public static AESModeClass AESModeCBC { get; } = new AESModeClass("CBC", (tAESMode)1);
    }
}
