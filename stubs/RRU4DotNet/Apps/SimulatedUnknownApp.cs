// Stands in for an app on the reader device that the program does not know (listed as Unknown): it takes no requests.
namespace RRU4DotNet
{
    public class SimulatedUnknownApp : SimulatedApp
    {
        public SimulatedUnknownApp(string uuid, string name, string version) : base(uuid, name, version, 0) { }

        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer)
        {
            answer = System.Array.Empty<byte>();
            return tResultFlag.NONSPECIFIC;
        }
    }
}
