/*
 * Maps a reader error code to a localized message from the resource strings, falling back to the
 * enum name and its hex byte for any code without a message.
 */
using RRU4DotNet;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Helper
{
    public static class TranslateReaderErrorCode
    {
        #region Translate(this tReaderErrorCode readerErrorCode)
        /// <summary>
        /// Extension method, so callers write code.Translate(); NOERROR shares the NoError text
        /// with the other translators.
        /// </summary>
        public static string Translate(this tReaderErrorCode readerErrorCode)
        {
            string resultString;

            switch (readerErrorCode)
            {
                case tReaderErrorCode.COMMUNICATIONERROR:
                    resultString = Resources.CommunicationError;
                    break;
                case tReaderErrorCode.NOERROR:
                    resultString = Resources.NoError;
                    break;
                case tReaderErrorCode.NOMEMORY:
                    resultString = Resources.NoMemory;
                    break;
                case tReaderErrorCode.NOVALIDHANDLE:
                    resultString = Resources.NoValidHandle;
                    break;
                case tReaderErrorCode.NOTINITIALIZED:
                    resultString = Resources.NotInitialized;
                    break;
                case tReaderErrorCode.WRONGPARAMETERS:
                    resultString = Resources.WrongParameters;
                    break;
                default:
                    // Example: an unlisted value named X whose byte value is 10 gives "X (0x0A)";
                    // the byte cast keeps only the low byte for display.
                    resultString = string.Format(@"{0} (0x{1:X2})", readerErrorCode, (byte)readerErrorCode);
                    break;
            }

            return resultString;
        }
        #endregion
    }
}
