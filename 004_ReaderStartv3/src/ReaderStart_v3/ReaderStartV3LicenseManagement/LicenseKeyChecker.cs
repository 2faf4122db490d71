using System;
using ReaderStartV3.Properties;

namespace ReaderStartV3LicenseManagement
{
    /// <summary>
    /// Reads an app's licence text for display. The app on the reader enforces its licence; nothing here grants anything.
    /// A licence file is text with sections "[Config&lt;Name]" ... "[Config&gt;Name]" holding "key=value" lines.
    /// </summary>
    public static class LicenseKeyChecker
    {
        public enum LicenseKeyString
        {
            Ok,
            LicenseExpiredOrInvalid
        }

        /// <summary>
        /// Number of tags used under an old licence key; nothing in the program reads it from the reader, so it stays 0
        /// </summary>
        public static int UsedCountTags { get; set; }

        /// <summary>
        /// None for no text, LicenseFile for a text with configuration sections, LicenseKey for a single-line key, else Unknown
        /// </summary>
        public static LicenseKeyType CheckLicenseKeyType(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
                return LicenseKeyType.None;
            if (licenseKey.Contains("[Config<"))
                return LicenseKeyType.LicenseFile;
            return licenseKey.Trim().IndexOfAny(new[] { '\r', '\n', '=', '[' }) < 0 ? LicenseKeyType.LicenseKey : LicenseKeyType.Unknown;
        }

        /// <summary>
        /// The licence file's lines as the app sent them (the reader delivers the text readable; the hardware key binding
        /// is checked by the app on the reader)
        /// </summary>
        public static string DecodeLicenseKeyRaw(string licenseKey, string hardwareKey)
        {
            return licenseKey ?? string.Empty;
        }

        /// <summary>
        /// Ok when the licence file's validity (kLicenseValidUntil in [Config Infos] and kLicenseKeyValidUntil in
        /// [Config License/Reader/Key]) holds: 0 is unlimited, 1 is valid, otherwise the …Utc date is parsed and DateTime.Now
        /// after it means expired; a missing or unreadable value is invalid
        /// </summary>
        public static LicenseKeyString LicenseKeyDisplayString(string licenseKey, string hardwareKey)
        {
            if (CheckLicenseKeyType(licenseKey) != LicenseKeyType.LicenseFile)
                return LicenseKeyString.LicenseExpiredOrInvalid;

            return IsValid(licenseKey, "[Config<Infos]", "[Config>Infos]", "kLicenseValidUntil")
                   && IsValid(licenseKey, "[Config<License/Reader/Key]", "[Config>License/Reader/Key]", "kLicenseKeyValidUntil")
                ? LicenseKeyString.Ok
                : LicenseKeyString.LicenseExpiredOrInvalid;
        }

        private static bool IsValid(string licenseKey, string start, string end, string key)
        {
            if (!int.TryParse(licenseKey.GetMedData(start, end, key), out var validUntil))
                return false;
            if (validUntil == 0 || validUntil == 1)
                return true;
            return DateTime.TryParse(licenseKey.GetMedData(start, end, key + "Utc"), out var validUntilDate) && !(DateTime.Now > validUntilDate);
        }

        /// <summary>
        /// The value of "key=value" in the section between the lines start and end; null when the section or key is missing
        /// </summary>
        public static string GetMedData(this string text, string start, string end, string key)
        {
            var startIndex = text?.IndexOf(start, StringComparison.Ordinal) ?? -1;
            if (startIndex < 0)
                return null;
            startIndex += start.Length;
            var endIndex = text.IndexOf(end, startIndex, StringComparison.Ordinal);
            if (endIndex < 0)
                return null;

            foreach (var line in text.Substring(startIndex, endIndex - startIndex).Split('\r', '\n'))
            {
                var equal = line.IndexOf('=');
                if (equal > 0 && line.Substring(0, equal).Trim() == key)
                    return line.Substring(equal + 1).Trim();
            }
            return null;
        }

        public static string Translate(this LicenseKeyString licenseKeyString)
        {
            return licenseKeyString == LicenseKeyString.Ok ? Resources.OK : Resources.WrongLicenseKey;
        }

        public static string Translate(this LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.Unknown:
                    return Resources.Unknown;
                case LicenseType.NoLicense:
                    return Resources.NoLicense;
                default:
                    return licenseType.ToString();
            }
        }
    }
}
