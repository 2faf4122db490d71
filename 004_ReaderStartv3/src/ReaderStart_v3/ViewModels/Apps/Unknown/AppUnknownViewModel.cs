using MahApps.Metro.IconPacks;
using Microsoft.Xaml.Behaviors;
using ReaderStartV3.Caliburn;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Windows;

namespace ReaderStartV3.ViewModels.Apps.Unknown
{
    /// <summary>
    /// NonShared makes MEF create a new instance for every import or request, so instances never
    /// share state.
    /// </summary>
    [Export(typeof(AppUnknownViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class AppUnknownViewModel : Classes.AppClass
    {
#pragma warning disable IDE0052 // Nicht gelesene private Member entfernen
        public AppUnknownViewModel()
        {
        }
#pragma warning restore IDE0052 // Nicht gelesene private Member entfernen
    }
}
