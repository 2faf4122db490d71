/*
 * Formats an EPC for display: a placeholder when its word length is zero, otherwise its text,
 * optionally delimited.
 */
using RRU4DotNet;

namespace ReaderStartV3.Helper
{
    public static class EPCToString
    {
        public static string FormatNullEPC(this CEPC epc, string delimiter)
        {
            return (epc.GetEPCWordLength() == 0 ? @"[ --- ]" : (delimiter == null ? epc.ToString() : epc.ToString(delimiter)));
        }
    }
}
