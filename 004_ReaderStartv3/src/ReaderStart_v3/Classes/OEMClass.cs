using System;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
	// Common
	public abstract class OEMClass : PropertyChangedBase
	{
		/// <summary>
		/// This is static, so unlike the other branding members it cannot be overridden by a
		/// derived class.
		/// </summary>
		public static string OEMCompany
		{
			get
			{
				return "BRILAVEL Solutions GmbH";
			}
		}

		public virtual Uri OEMURL
		{
			get
			{
				// A new Uri instance is built on every read.
				return new Uri("https://www.brilavel-solutions.example");
			}
		}

		public virtual string OEMCopyright
		{
			get
			{
				return "© BRILAVEL Solutions GmbH";
			}
		}

		public virtual bool ShowTabConnect_GroupBoxUSB
		{
			get;
			set;
		} = true;

		public virtual bool ShowTabConnect_GroupBoxEthernet
		{
			get;
			set;
		} = true;

		public virtual bool ShowTabConnect_ButtonConnectCOMContextMenu
		{
			get
			{
				// This element is hidden by default, so a derived class must override the property
				// to show the context menu.
				return false;
			}
		}

		public virtual bool ShowTabExpertSettings1_ComboBoxCurrentParameterSet
		{
			get;
			set;
		} = true;

		public virtual bool ShowTabExpertSettings1_GroupBoxPortMultiplexConfiguration
		{
			get;
			set;
		} = true;

		public virtual bool ShowTabExpertSettings1_ComboBoxCommunicationStandard
		{
			get;
			set;
		} = true;

		public virtual bool ShowTabExpertSettings1_GroupBoxSelectionParameters
		{
			get;
			set;
		} = true;

		public virtual bool ShowTabExpertSettings1_AvailableChannels
		{
			get;
			set;
		} = true;

		public virtual bool ShowTabAuthenticate
		{
			get
			{
				return true;
			}
		}

		public virtual bool ShowTabRSSILEDBar
		{
			get
			{
				return true;
			}
		}

		public virtual bool ShowTabLED_HighEndLED
		{
			get
			{
				return true;
			}
		}

		public virtual bool ShowTabEVSANEX
		{
			get
			{
				return true;
			}
		}

		public virtual bool ShowTabHSM
		{
			get
			{
				return true;
			}
		}

		public virtual bool ShowWindowLicenseKey_ButtonLoadLicenseFromFile
		{
			get;
			set;
		} = true;

		public virtual bool ShowMainWindow_MenuItemFTP
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This is a get-only auto-property with no initializer, so it is false unless a derived
		/// class overrides it.
		/// </summary>
		public virtual bool ShowMainWindow_MenuItemCheckForUpdates
		{
			get;
		}

		// Expert Settings 1

		public virtual bool EnableExpertSettings1_CableLoss
		{
			get;
			set;
		} = true;

		public virtual bool EnableExpertSettings1_AntennaType
		{
			get;
			set;
		} = true;

		public virtual bool EnableExpertSettings1_AntennaGain
		{
			get;
			set;
		} = true;
	}
}
