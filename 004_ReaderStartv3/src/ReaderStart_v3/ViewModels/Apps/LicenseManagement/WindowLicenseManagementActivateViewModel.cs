using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using ReaderStartV3.Caliburn;
using ReaderStartV3LicenseManagement;

namespace ReaderStartV3.ViewModels.Apps.LicenseManagement
{
    /// <summary>
    /// Shows the app's hardware key and sends the licence key the user enters to the app, which accepts or refuses it
    /// </summary>
    [Export(typeof(WindowLicenseManagementActivateViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowLicenseManagementActivateViewModel : DialogViewModel
    {
        public ILicenseManagement LicenseManagementViewModel { get; set; }

        public string Title => Properties.Resources.ActivateKey;

        public async Task SetLicenseKey()
        {
            await LicenseManagementViewModel.SetLicenseKey();
            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            await LicenseManagementViewModel.GetHardwareKey();
        }
    }
}
