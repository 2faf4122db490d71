using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.CompilerServices;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Contracts.ViewModel;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;
using RRU4DotNet;
using ToolsLibrary;

namespace ReaderStartV3.ViewModels
{
    [Export(typeof(WindowAboutViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowAboutViewModel : DialogViewModel
	{
		#region Private fields
		private static readonly Assembly _assembly = Assembly.GetExecutingAssembly();
		#endregion

		#region Event handlers
		public OEMSettings OEMSettings { get; }
		#endregion

		#region Properties
		public static string AssemblyVersionAsString
		{
			get
			{
				var version = _assembly.GetName().Version;
#if NETFRAMEWORK // System.Deployment (ClickOnce) is absent on .NET, where the application is never network deployed
				return System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed
					? $"{version.Major}.{version.Minor:D2}.{version.Build:D2}.{version.Revision} (ClickOnce {System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.Major}.{System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.Minor:D2}.{System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.Build:D2}.{System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.Revision})"
					: $"{version.Major}.{version.Minor:D2}.{version.Build:D2}.{version.Revision}";
#else
				return $"{version.Major}.{version.Minor:D2}.{version.Build:D2}.{version.Revision}";
#endif
			}
		}

		public static string DLLVersionAsString
		{
			get
			{
				ushort iMajor = 0;
				ushort iMinor = 0;
				ushort iBuild = 0;
				uint iRevision = 0;
				CRRU4.GetLibraryVersion(ref iMajor, ref iMinor, ref iBuild, ref iRevision);
				return $"{iMajor}.{iMinor:D2}.{iBuild:D2}.{iRevision}";
			}
		}

		public static string AssemblyBuildDateAsString => _buildDate.ToString(Resources.Culture);
		private static readonly DateTime _buildDate = Tools.RetrieveLinkerTimestamp(_assembly.Location);

		#region Licenses
		public static Tuple<string, string> LicenseInnoSetup { get; } = new Tuple<string, string>("Inno Setup", Resources.fileLicenseInnoSetup);
		public static Tuple<string, string> LicenseCaliburnMicro { get; } = new Tuple<string, string>("Caliburn.Micro", Resources.fileLicenseCaliburnMicro);
		public static Tuple<string, string> LicenseControlzEx { get; } = new Tuple<string, string>("ControlzEx", Resources.fileLicenseControlzEx);
		public static Tuple<string, string> LicenseMahAppsMetro { get; } = new Tuple<string, string>("MahApps.Metro", Resources.fileLicenseMahAppsMetro);
		public static Tuple<string, string> LicenseMahAppsMetroIconPacks { get; } = new Tuple<string, string>("MahApps.Metro.IconPacks", Resources.fileLicenseMahAppsMetroIconPacks);
		public static Tuple<string, string> LicenseNLog { get; } = new Tuple<string, string>("NLog", Resources.fileLicenseNLog);
		#endregion
		#endregion

		#region Constructors
		[ImportingConstructor]
		private WindowAboutViewModel(OEMSettings oemSettings)
		{
			OEMSettings = oemSettings;
		}
		#endregion

		#region Service functions
		public void CloseDialog() => TryClose();
		#endregion
	}
}
