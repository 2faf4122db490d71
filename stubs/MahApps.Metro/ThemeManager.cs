// Stands in for MahApps.Metro.ThemeManager (MahApps.Metro 1.x, not served here): registers accent resource dictionaries by name.
using System;
using System.Collections.Generic;
using System.Windows;

namespace MahApps.Metro
{
    public static class ThemeManager
    {
        private static readonly Dictionary<string, ResourceDictionary> Accents = new Dictionary<string, ResourceDictionary>();

        /// <summary>Loads the accent's resource dictionary and registers it under the name (a name already registered is kept).</summary>
        public static void AddAccent(string name, Uri resourceAddress)
        {
            if (!Accents.ContainsKey(name))
                Accents.Add(name, new ResourceDictionary { Source = resourceAddress });
        }
    }
}
