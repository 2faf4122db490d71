// Stands in for the SJ5511 app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedSJ5511 : SimulatedApp
    {
        public SimulatedSJ5511() : base("BB329CD6-B256-4C32-AD43-7484F2FBAE3D", "SJ5511", "1.0.0", 0x0100) { }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
