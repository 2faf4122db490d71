/*
 * Maps a result flag reported by the reader library to a localized message from the resource
 * strings. Known flags each get their own text, while unknown values fall back to the enum name
 * followed by its value as a two-digit hex byte. Because it is an extension method, any
 * tResultFlag value can call Translate directly.
 */
using RRU4DotNet;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Helper
{
    public static class TranslateResultFlag
    {
        public static string Translate(this tResultFlag resultFlag)
        {
            string resultString;

            switch (resultFlag)
            {
                // Uses the same AccessDenied text as the tag error translator, so both sources
                // read alike in the UI.
                case tResultFlag.ACCESS_DENIED:
                    resultString = Resources.AccessDenied;
                    break;
                case tResultFlag.ANTENNAERROR:
                    resultString = Resources.AntennaError;
                    break;
                case tResultFlag.CRCERROR:
                    resultString = Resources.CRCError;
                    break;
                case tResultFlag.FIRMWARE_REJECTED:
                    resultString = Resources.FirmwareRejected;
                    break;
                case tResultFlag.MORETHANONETAGINFIELD:
                    resultString = Resources.MoreThanOneTagInField;
                    break;
                case tResultFlag.NOANTENNA:
                    resultString = Resources.NoAntenna;
                    break;
                case tResultFlag.NOCARRIER:
                    resultString = Resources.NoCarrier;
                    break;
                case tResultFlag.NODATA:
                    resultString = Resources.NoData;
                    break;
                // NOERROR shares the NoError resource with the reader and tag error translators.
                case tResultFlag.NOERROR:
                    resultString = Resources.NoError;
                    break;
                case tResultFlag.NOFREQUENCY:
                    resultString = Resources.NoFrequency;
                    break;
                case tResultFlag.NO_HANDLE:
                    resultString = Resources.NoHandle;
                    break;
                case tResultFlag.NOLICENSE:
                    resultString = Resources.NoLicense;
                    break;
                case tResultFlag.NONSPECIFIC:
                    resultString = Resources.NonSpecific;
                    break;
                case tResultFlag.NO_PROFILE:
                    resultString = Resources.NoProfile;
                    break;
                case tResultFlag.NOSTANDARD:
                    resultString = Resources.NoStandard;
                    break;
                case tResultFlag.NOTAG:
                    resultString = Resources.NoTag;
                    break;
                case tResultFlag.OUTOFRANGE:
                    resultString = Resources.OutOfRange;
                    break;
                // The resource key here is WrongCFM, not a name built from the enum member, so
                // renaming one side needs care.
                case tResultFlag.WRONG_CFM_RESPONSE:
                    resultString = Resources.WrongCFM;
                    break;
                case tResultFlag.WRONG_LICENSE_KEY:
                    resultString = Resources.WrongLicenseKey;
                    break;
                default:
                    // Example: an unlisted flag named Y with byte value 255 shows as "Y (0xFF)";
                    // flags added to the library later land here until a case is written for them.
                    resultString = string.Format(@"{0} (0x{1:X2})", resultFlag, (byte)resultFlag);
                    break;
            }

            return resultString;
        }
    }
}
