/*
 * Maps a tag error code from the reader library to a localized message from the resource strings.
 * Each listed code has its own text, several of them shared with the result flag translator, and
 * any other value falls back to the enum name followed by its value as a two-digit hex byte.
 * Callers use it as an extension method on tTagErrorCode.
 */
using RRU4DotNet;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Helper
{
    public static class TranslateTagErrorCode
    {
        public static string Translate(this tTagErrorCode tagErrorCode)
        {
            string resultString;

            switch (tagErrorCode)
            {
                // AccessDenied, NoError and NonSpecific are the same resource strings used for
                // result flags.
                case tTagErrorCode.ACCESS_DENIED:
                    resultString = Resources.AccessDenied;
                    break;
                case tTagErrorCode.ERROR_INSUFFICIENT_POWER:
                    resultString = Resources.InsufficientPower;
                    break;
                case tTagErrorCode.ERROR_MEMORY_LOCKED:
                    resultString = Resources.MemoryLocked;
                    break;
                case tTagErrorCode.ERROR_MEMORY_OVERRUN:
                    resultString = Resources.MemoryOverrun;
                    break;
                // HEF_TAGDETECTED is shown with the NoAnswer text rather than a text named after
                // the member.
                case tTagErrorCode.HEF_TAGDETECTED:
                    resultString = Resources.NoAnswer;
                    break;
                case tTagErrorCode.NOERROR:
                    resultString = Resources.NoError;
                    break;
                case tTagErrorCode.NONSPECIFIC:
                    resultString = Resources.NonSpecific;
                    break;
                case tTagErrorCode.OTHER:
                    resultString = Resources.Other;
                    break;
                case tTagErrorCode.UNSPECIFIED:
                    resultString = Resources.Unspecified;
                    break;
                case tTagErrorCode.VERIFY_FAILED:
                    resultString = Resources.VerifyFailed;
                    break;
                case tTagErrorCode.ERROR_NOT_SUPPORTED:
                    resultString = Resources.NotSupported;
                    break;
                case tTagErrorCode.ERROR_INSUFFICIENT_PRIVILEGES:
                    resultString = Resources.InsufficientPrivileges;
                    break;
                case tTagErrorCode.ERROR_CRYPTO_SUITE_ERROR:
                    resultString = Resources.CryptoSuiteError;
                    break;
                case tTagErrorCode.ERROR_COMMAND_IS_NOT_ENCAPSULATED:
                    resultString = Resources.CommandNotEncapsulated;
                    break;
                case tTagErrorCode.ERROR_RESPONSE_BUFFER_OVERFLOW:
                    resultString = Resources.ResponseBufferOverflow;
                    break;
                case tTagErrorCode.ERROR_SECURITY_TIMEOUT:
                    resultString = Resources.SecurityTimeout;
                    break;
                default:
                    // Example: an unlisted code named W with byte value 18 gives "W (0x12)"; new
                    // library codes show up this way until a case is added.
                    resultString = string.Format(@"{0} (0x{1:X2})", tagErrorCode, (byte)tagErrorCode);
                    break;
            }

            return resultString;
        }
    }
}
