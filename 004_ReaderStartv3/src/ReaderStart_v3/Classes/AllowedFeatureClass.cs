/*
 * Fixed catalogue of four optional features, each pairing a display description with a section
 * string, a key string and an enum value. The private constructor means the four static instances
 * are the only ones that exist, so callers compare them by reference or by Value.
 * AvailableAllowedFeatures gathers the same four instances in enum order so they can be listed or
 * looked up together.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes
{
    public class AllowedFeatureClass
    {
        #region Public Enumerations

        /// <summary>
        /// Each member has exactly one matching static instance below, so adding a member also
        /// needs a new instance and a new entry in AvailableAllowedFeatures.
        /// </summary>
        public enum EnumAllowedFeature
        {
            UpdateAllowed,
            DemoAllowed,
            SJ5511,
            DirectReadAndAuthenticateAllowed
        }

        #endregion Public Enumerations

        #region Private Constructors

        /// <summary>
        /// Private, so no instance can be built outside the static set and every holder of a
        /// feature shares one of the four objects.
        /// </summary>
        private AllowedFeatureClass(string description, string section, string key, EnumAllowedFeature value)
        {
            Description = description;
            Section = section;
            Key = key;
            Value = value;
        }

        #endregion Private Constructors

        #region Public Properties

        /// <summary>
        /// The first two descriptions come from localized resources and follow the UI language; the
        /// last two use fixed literal text.
        /// </summary>
        public static AllowedFeatureClass UpdateAlllowed { get; } = new AllowedFeatureClass(Properties.Resources.FirmwareUpdate,
                                                                                            "FirmwareUpdate",
                                                                                            "UpdateAllowed",
                                                                                            EnumAllowedFeature.UpdateAllowed);

        public static AllowedFeatureClass DemoAllowed { get; } = new AllowedFeatureClass(Properties.Resources.Demo,
                                                                                         "DemoVersion",
                                                                                         "DemoAllowed",
                                                                                         EnumAllowedFeature.DemoAllowed);

        public static AllowedFeatureClass SJ5511 { get; } = new AllowedFeatureClass("SJ5511",
                                                                                    "Features",
                                                                                    "SJ5511",
                                                                                    EnumAllowedFeature.SJ5511);

        public static AllowedFeatureClass DirectReadAndAuthenticateAllowed { get; } = new AllowedFeatureClass("DirectReadAndAuthenticate",
                                                                                                              "OEM",
                                                                                                              "DirectReadAndAuthenticateAllowed",
                                                                                                              EnumAllowedFeature.DirectReadAndAuthenticateAllowed);

        /// <summary>
        /// Static auto-property initializers run in textual order, so this list must stay below the
        /// four instances; moved above them, it would be filled with nulls.
        /// </summary>
        public static List<AllowedFeatureClass> AvailableAllowedFeatures { get; } = new List<AllowedFeatureClass>
        {
            UpdateAlllowed,
            DemoAllowed,
            SJ5511,
            DirectReadAndAuthenticateAllowed
        };

        public string Description { get; }

        /// <summary>
        /// Section and Key are plain strings passed to the constructor; this class never reads them
        /// itself.
        /// </summary>
        public string Section { get; }

        public string Key { get; }

        public EnumAllowedFeature Value { get; }

        #endregion Public Properties
    }
}
