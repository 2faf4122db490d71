// Stands in for the TorvozoEthernet app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedTorvozoEthernet : SimulatedApp
    {
        public SimulatedTorvozoEthernet() : base("156EF677-B2BF-47A2-BB18-81455695A742", "TorvozoEthernet", "1.0.0", 0x0003) { }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
