using System.ComponentModel.Composition;

namespace ReaderStartV3.ViewModels.Apps.CrossTalk
{
    /// <summary>
    /// The CrossTalk app on the reader, as the app manager lists it (its view is enabled whatever the app's state: ForceEnableView)
    /// </summary>
    [Export(typeof(AppCrossTalkViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class AppCrossTalkViewModel : Classes.AppClass
    {
    }
}
