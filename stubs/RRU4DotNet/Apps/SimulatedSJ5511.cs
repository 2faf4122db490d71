// Stands in for the SJ5511 app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedSJ5511 : SimulatedLicensedApp
    {
        public SimulatedSJ5511() : base("BB329CD6-B256-4C32-AD43-7484F2FBAE3D", "SJ5511", "1.0.0", 0x0100) { }

        /// <summary>The program sends SJ5511 only the licence commands.</summary>
        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer) => AnswerLicense(command, out answer);
    }
}
