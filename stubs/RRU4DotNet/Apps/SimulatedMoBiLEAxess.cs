// Stands in for the MoBiLEAxess app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedMoBiLEAxess : SimulatedApp
    {
        public SimulatedMoBiLEAxess() : base("A58E5500-B1E0-4E1C-A0D7-D64A298AE992", "MoBiLEAxess", "1.0.0", 0x0009) { }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
