/*
 * Dialog view model for adding, editing or deleting one WiFi access point entry of a Linux module
 * configuration. SetDependencies must run first: it stores the configuration, attaches validation
 * to the access point's property changes and checks every property once. SSID and password
 * validation set error flags, which drive CanOK, and OK and Cancel close the dialog with true or
 * false. Expanding the scan panel starts a background scan that sends an XML request to the
 * module, parses the returned access points into a list sorted by SSID, and lets the user copy a
 * chosen SSID into the edited entry.
 */
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Contracts.ViewModel;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ToolsLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Xml;
using Effects;
using MahApps.Metro.IconPacks;
using ReaderStartV3.Properties;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// NonShared gives each import a fresh instance, so scan results and error flags from one
    /// opening do not carry into the next.
    /// </summary>
    [Export(typeof(WindowAddEditAccessPointViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowAddEditAccessPointViewModel : DialogViewModel<bool>
	{
		#region Private fields
		private readonly ApplicationSettings _applicationSettings;
		private bool _isBusy;
		private LinuxConfigurationClass _linuxModuleConfiguration;
		private LinuxConfigurationWiFiAccessPointClass _accessPoint;
		private string _addEditDeleteButtonText;
		private bool _isExpanded;
		private bool _scanInProcess;
		private List<LinuxConfigurationWiFiAccessPointClass> _scanAccessPoints;
		private LinuxConfigurationWiFiAccessPointClass _scanAccessPoint;
		/// <summary>
		/// Starts true so OK stays disabled until SetDependencies has validated the SSID.
		/// </summary>
		private bool _ssidHasError = true;
		private bool _passwordHasError;
		private GlowBehavior.GlowState _refreshAccessPointsGlowState;
		#endregion

		#region Event handlers
		public string Title { get; set; }

		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				if (_isBusy != value)
				{
					_isBusy = value;
					NotifyOfPropertyChange();
				}
			}
		}

		public LinuxConfigurationWiFiAccessPointClass AccessPoint
		{
			get => _accessPoint;
			set
			{
				// The handler is removed from the old object before the new one is attached, so
				// edits to a replaced access point no longer trigger validation.
				if (_accessPoint != null)
					_accessPoint.PropertyChanged -= AccessPointOnPropertyChanged;
				_accessPoint = value;
				if (_accessPoint != null)
					_accessPoint.PropertyChanged += AccessPointOnPropertyChanged;
				NotifyOfPropertyChange();
			}
		}

		public string AddEditDeleteButtonText
		{
			get => _addEditDeleteButtonText;
			set
			{
				if (_addEditDeleteButtonText != value)
				{
					_addEditDeleteButtonText = value;
					NotifyOfPropertyChange();
				}
			}
		}

		/// <summary>
		/// Has no change notification; SetDependencies sets it before validating because
		/// CheckProperty reads it, and while it is false (Delete mode) both error flags stay false.
		/// </summary>
		public bool IsEnabled { get; set; }

		public bool IsExpanded
		{
			get => _isExpanded;
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;
					if (_isExpanded)
					{
						// A scan already in progress is not started again; the scan runs on the
						// thread pool, so the property setters inside it run off the calling
						// thread.
						if (!_scanInProcess)
							Task.Run(async () =>
							{
								IsBusy = true;
								await RefreshAccessPointsTask();
								IsBusy = false;
							});
					}
					else
					{
						// Collapsing clears the results and the selection, which also disables
						// ApplyScanAccessPoint.
						ScanAccessPoints = null;
						ScanAccessPoint = null;
					}
					NotifyOfPropertyChange();
				}
			}
		}

		public bool ScanInProcess
		{
			get => _scanInProcess;
			set
			{
				if (_scanInProcess != value)
				{
					_scanInProcess = value;
					NotifyOfPropertyChange();
					// CanRefreshAccessPoints is derived from this flag, so the view has to be told
					// it changed too.
					NotifyOfPropertyChange(() => CanRefreshAccessPoints);
				}
			}
		}

		public List<LinuxConfigurationWiFiAccessPointClass> ScanAccessPoints
		{
			get => _scanAccessPoints;
			set
			{
				_scanAccessPoints = value;
				NotifyOfPropertyChange();
			}
		}

		public LinuxConfigurationWiFiAccessPointClass ScanAccessPoint
		{
			get => _scanAccessPoint;
			set
			{
				_scanAccessPoint = value;
				NotifyOfPropertyChange();
				NotifyOfPropertyChange(() => CanApplyScanAccessPoint);
			}
		}

		public bool SSIDHasError
		{
			get => _ssidHasError;
			set
			{
				if (_ssidHasError != value)
				{
					_ssidHasError = value;
					NotifyOfPropertyChange();
					// CanOK is derived from both error flags, so it is re-announced whenever
					// either changes.
					NotifyOfPropertyChange(() => CanOK);
				}
			}
		}

		public bool PasswordHasError
		{
			get => _passwordHasError;
			set
			{
				if (_passwordHasError != value)
				{
					_passwordHasError = value;
					NotifyOfPropertyChange();
					NotifyOfPropertyChange(() => CanOK);
				}
			}
		}

		/// <summary>
		/// Indicates the state of the simulated LED in the top right corner of the control.
		/// </summary>
		public GlowBehavior.GlowState RefreshAccessPointsGlowState
		{
			get => _refreshAccessPointsGlowState;
			set
			{
				_refreshAccessPointsGlowState = value;
				NotifyOfPropertyChange();
			}
		}
		#endregion

		#region Constructors
		[ImportingConstructor]
		public WindowAddEditAccessPointViewModel(ApplicationSettings applicationSettings)
		{
			_applicationSettings = applicationSettings;
		}
		#endregion

		#region Service functions
		/// <summary>
		/// The access point must not be null, because its properties are enumerated right away. The
		/// enum name serves as the resource key, so Delete looks up the resource named "Delete" for
		/// both title and button text.
		/// </summary>
		public void SetDependencies(LinuxConfigurationClass linuxModuleConfiguration, LinuxConfigurationWiFiAccessPointClass accessPoint, EnumAddEditDelete addEditDelete)
		{
			_linuxModuleConfiguration = linuxModuleConfiguration;
			AccessPoint = accessPoint;
			IsEnabled = addEditDelete != EnumAddEditDelete.Delete;
			foreach (var propertyInfo in AccessPoint.GetType().GetProperties())
				CheckProperty(propertyInfo.Name);

			Title = Resources.ResourceManager.GetString(addEditDelete.ToString());
			AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString());
		}

		public bool CanOK
		{
			get
			{
				return !_ssidHasError && !_passwordHasError;
			}
		}

		public void OK()
		{
			TryClose(true);
		}

		public void Cancel()
		{
			TryClose(false);
		}

		public bool CanApplyScanAccessPoint
		{
			get
			{
				return _scanAccessPoint != null;
			}
		}

		/// <summary>
		/// Needs a selected scan entry; CanApplyScanAccessPoint makes sure of that for the button.
		/// </summary>
		public void ApplyScanAccessPoint()
		{
			_accessPoint.SSID = _scanAccessPoint.SSID;
			IsExpanded = false;
		}

		public bool CanRefreshAccessPoints
		{
			get
			{
				return !_scanInProcess;
			}
		}

		public async void RefreshAccessPoints()
		{
			IsBusy = true;
			await RefreshAccessPointsTask();
			IsBusy = false;
		}

		private async Task RefreshAccessPointsTask()
		{
			var scanAccessPoints = new List<LinuxConfigurationWiFiAccessPointClass>();
			// Setting this before the request disables refresh and keeps IsExpanded from starting
			// a parallel scan.
			ScanInProcess = true;

			// Builds <RRU4Configuration><Network><Interface Scan="True"
			// ScanTime="10000"/></Network></RRU4Configuration>, with the configured interface name
			// used as the element name.
			var configuration = new MemoryStream();
			using (var writer = XmlWriter.Create(configuration, App.XmlWriterSettingsReader))
			{
				await writer.WriteStartElementAsync(null, "RRU4Configuration", null);
				await writer.WriteStartElementAsync(null, "Network", null);
				await writer.WriteStartElementAsync(null, _linuxModuleConfiguration.Interface, null);
				await writer.WriteAttributeStringAsync(null, "Scan", null, true.ToString());
				await writer.WriteAttributeStringAsync(null, "ScanTime", null, "10000");
				await writer.WriteEndElementAsync();
				await writer.WriteEndElementAsync();
				await writer.WriteEndElementAsync();
				await writer.FlushAsync();
			}

			await configuration.FlushAsync();

			// The timeout adds the 10000 ms scan time to the command timeout, so the call waits
			// longer than the scan it requests.
			var result = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetInterfaceStatus, configuration.ToArray(), -1,
				10000 + _applicationSettings.CommandTimeout);
			configuration.Close();

			// All four conditions must hold; otherwise the list ends up empty and the glow shows
			// Warning.
			if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR && !result.Timeout && result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR && result.ResultData != null)
			{
				using (var memoryStream = new MemoryStream(result.ResultData))
				{
					try
					{
						var xmlDocument = new XmlDocument();
						xmlDocument.Load(memoryStream);
						// Every step is null-conditional, so a missing level gives an empty list
						// without an exception.
						var xmlNodeAccessPoints = xmlDocument.SelectSingleNode("RRU4Configuration")?.SelectSingleNode("Network")?.SelectSingleNode(_linuxModuleConfiguration.Interface)?.SelectSingleNode("AccessPoints");
						if (xmlNodeAccessPoints != null)
							foreach (XmlNode xmlAccessPoint in xmlNodeAccessPoints)
							{
								var ssid = xmlAccessPoint.SelectSingleNode("SSID")?.InnerText;
								var mac = xmlAccessPoint.SelectSingleNode("MAC")?.InnerText;
								// A missing or unparsable child leaves false or 0, and the entry
								// is still added.
								bool.TryParse(xmlAccessPoint.SelectSingleNode("Encrypted")?.InnerText, out var encrypted);
								int.TryParse(xmlAccessPoint.SelectSingleNode("Quality")?.InnerText, out var quality);
								int.TryParse(xmlAccessPoint.SelectSingleNode("Channel")?.InnerText, out var channel);
								int.TryParse(xmlAccessPoint.SelectSingleNode("Frequency")?.InnerText, out var frequency);

								scanAccessPoints.Add(new LinuxConfigurationWiFiAccessPointClass
								{
									SSID = ssid,
									MAC = mac,
									Encrypted = encrypted,
									Quality = quality,
									Channel = channel,
									Frequency = frequency
								});
							}
					}
					catch
					{
						// Entries parsed before the exception stay in the list.
						RefreshAccessPointsGlowState = GlowBehavior.GlowState.Warning;
					}
				}
			}
			else
			{
				RefreshAccessPointsGlowState = GlowBehavior.GlowState.Warning;
			}

			// Both run whatever the outcome. The glow state is never set back to OK here, so a
			// Warning from an earlier scan remains.
			ScanInProcess = false;
			// Entries are sorted by SSID with the default string comparer, which places null SSIDs
			// first.
			ScanAccessPoints = scanAccessPoints.OrderBy(c => c.SSID).ToList();
		}
		private void AccessPointOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			CheckProperty(e.PropertyName);
		}

		private void CheckProperty(string propertyName)
		{
			switch (propertyName)
			{
				case nameof(LinuxConfigurationWiFiAccessPointClass.SSID):
					var ssidLength = 0;
					if (AccessPoint.SSID != null)
						ssidLength = Encoding.UTF8.GetBytes(AccessPoint.SSID).Length;
					// Length is counted in UTF-8 bytes and must be 1 to 32; for example, "Café"
					// counts as 5 bytes.
					SSIDHasError = IsEnabled && (ssidLength < 1 || ssidLength > 32);
					break;

				case nameof(LinuxConfigurationWiFiAccessPointClass.Password):
					// Checked only for clear-text passwords: null fails, empty passes, lengths 1
					// to 7 fail, 8 to 63 pass, and 64 or more fail.
					PasswordHasError = IsEnabled && AccessPoint.ClearTextPassword && (AccessPoint.Password == null ||
					                                                                  (AccessPoint.Password.Length > 0 && AccessPoint.Password.Length < 8) ||
					                                                                  AccessPoint.Password.Length > 63);
					break;
			}
		}

		/// <summary>
		/// Does the same as ApplyScanAccessPoint and likewise needs a selected scan entry.
		/// </summary>
		public void RowSelect()
		{
			_accessPoint.SSID = _scanAccessPoint.SSID;
			IsExpanded = false;
		}
		#endregion
	}
}
