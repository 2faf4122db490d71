// Stands in for the AccessManager app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedAccessManager : SimulatedApp
    {
        public SimulatedAccessManager() : base("EC5BD95F-1296-4F94-957F-897219748C9C", "AccessManager", "1.0.0", 0x0002) { }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
