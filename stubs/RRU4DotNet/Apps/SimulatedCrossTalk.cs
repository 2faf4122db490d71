// Stands in for the CrossTalk app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedCrossTalk : SimulatedApp
    {
        public SimulatedCrossTalk() : base("E0D8AB77-1A0C-4605-AA46-22E538AE1451", "CrossTalk", "1.0.0", 0) { }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
