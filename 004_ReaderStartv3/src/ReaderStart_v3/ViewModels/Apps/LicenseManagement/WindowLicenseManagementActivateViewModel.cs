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

        private string _licenseKey;
        /// <summary>
        /// The key the user enters; the app's licence key takes it only on SetLicenseKey
        /// </summary>
        public string LicenseKey
        {
            get => _licenseKey;
            set
            {
                if (_licenseKey != value)
                {
                    _licenseKey = value;
                    NotifyOfPropertyChange(nameof(LicenseKey));
                }
            }
        }

        public async Task SetLicenseKey()
        {
            LicenseManagementViewModel.LicenseKey = LicenseKey;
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
            LicenseKey = LicenseManagementViewModel.LicenseKey;
            await LicenseManagementViewModel.GetHardwareKey();
        }
    }
}
