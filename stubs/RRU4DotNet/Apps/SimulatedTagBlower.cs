// Stands in for the TagBlower app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedTagBlower : SimulatedApp
    {
        public SimulatedTagBlower() : base("786E42EE-3A8F-4FFE-BA2E-81866302BDC2", "TagBlower", "1.0.0", 0x0005) { }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
