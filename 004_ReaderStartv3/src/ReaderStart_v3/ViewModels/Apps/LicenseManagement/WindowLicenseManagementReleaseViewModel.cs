/*
 * Dialog that asks the licence management in LicenseManagementViewModel for the release key as
 * soon as it is activated; the user can only close it. LicenseManagementViewModel must be set
 * before activation, because OnActivateAsync calls it straight away.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using ReaderStartV3.Caliburn;
using ReaderStartV3LicenseManagement;

namespace ReaderStartV3.ViewModels.Apps.LicenseManagement
{
    /// <summary>
    /// Releases the app's licence (the app answers a release key) and shows the release key
    /// </summary>
    [Export(typeof(WindowLicenseManagementReleaseViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowLicenseManagementReleaseViewModel : DialogViewModel
    {
        public ILicenseManagement LicenseManagementViewModel { get; set; }

        public string Title => Properties.Resources.ReleaseLicense;

        public void Close()
        {
            TryClose();
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // The request follows the base activation.
            await LicenseManagementViewModel.GetReleaseKey();
        }
    }
}
