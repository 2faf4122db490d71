using System;
using System.IO;

namespace ReaderStartV3.Globals
{
    internal static class GlobalStrings
    {
        internal static class Paths
        {
            /// <summary>
            /// Folder of the user's files (settings, logs, action lists)
            /// </summary>
            public static string Root { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "ReaderStart v3");

            /// <summary>
            /// The user's settings file
            /// </summary>
            public static string ApplicationSettings { get; } = Path.Combine(Root, "ApplicationSettings.xml");
        }
    }
}
