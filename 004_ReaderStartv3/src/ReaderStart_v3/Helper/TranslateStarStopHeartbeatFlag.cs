/*
 * Maps the start, stop and heartbeat flag to a localized word, with the enum name and hex byte for
 * any other value.
 */
using RRU4DotNet;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Helper
{
    public static class TranslateStarStopHeartbeatFlag
    {
        public static string Translate(this tStartStopHeartbeatFlag startStopHeartbeatFlag)
        {
            string resultString;

            switch (startStopHeartbeatFlag)
            {
                case tStartStopHeartbeatFlag.HEARTBEAT:
                    resultString = Resources.Heartbeat;
                    break;
                case tStartStopHeartbeatFlag.START:
                    resultString = Resources.Start;
                    break;
                case tStartStopHeartbeatFlag.STOP:
                    resultString = Resources.Stop;
                    break;
                default:
                    // Example: an unlisted value named Z with byte value 3 gives "Z (0x03)".
                    resultString = string.Format(@"{0} (0x{1:X2})", startStopHeartbeatFlag, (byte)startStopHeartbeatFlag);
                    break;
            }

            return resultString;
        }
    }
}
