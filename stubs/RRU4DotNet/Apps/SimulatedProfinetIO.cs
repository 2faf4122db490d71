// Stands in for the ProfinetIO app on the reader device (a program of the device, which cannot be had).
namespace RRU4DotNet
{
    public class SimulatedProfinetIO : SimulatedLicensedApp
    {
        public SimulatedProfinetIO() : base("D93F7187-7A5B-47D1-AA1D-9B68E10445AF", "ProfinetIO", "1.0.0", 0x0006) { }

        /// <summary>The program sends ProfinetIO only the licence commands.</summary>
        public override tResultFlag Answer(ushort command, byte[] data, out byte[] answer) => AnswerLicense(command, out answer);
    }
}
