/*
 * Pairs each log delay mode with a display text looked up from the resources by the enum member's
 * name, and exposes the two fixed instances and a list of them for binding.
 */
using System;
using System.Collections.Generic;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    public class AccessManagerLogDelayModeClass
    {
        public String Key { get; }
        public EnumLogDelayMode Value { get; }

        private AccessManagerLogDelayModeClass(EnumLogDelayMode value)
        {
            // ResourceManager.GetString returns null when no resource has this name, which leaves
            // Key null.
            Key = Resources.ResourceManager.GetString(value.ToString(), Resources.Culture);
            Value = value;
        }

        public static AccessManagerLogDelayModeClass LogDelayModeEveryTime { get; } = new AccessManagerLogDelayModeClass(EnumLogDelayMode.LogDelayModeEveryTime);
        public static AccessManagerLogDelayModeClass LogDelayModeAfterTime { get; } = new AccessManagerLogDelayModeClass(EnumLogDelayMode.LogDelayModeAfterTime);


        /// <summary>
        /// Static initializers run in textual order, so this list must stay below the two instances
        /// it holds.
        /// </summary>
        public static List<AccessManagerLogDelayModeClass> LogDelayModes { get; } = new List<AccessManagerLogDelayModeClass>()
            {
                LogDelayModeEveryTime,
                LogDelayModeAfterTime,
            };

        public enum EnumLogDelayMode
        {
            LogDelayModeEveryTime = 0,
            LogDelayModeAfterTime = 1
        }
    }
}
