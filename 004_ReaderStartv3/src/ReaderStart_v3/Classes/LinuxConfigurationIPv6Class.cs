/*
 * Holds an IPv6 interface setting for XML serialization and data binding. The address and gateway
 * are serialized as strings. Each string setter parses its text into an IPAddress and sets a
 * matching error flag. A flag is true only when DHCP is off and the text is null or unparseable.
 * Toggling DHCP repeats both checks, so the flags follow the mode.
 */
using System.Net;
using System.Xml.Serialization;

using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
	public class LinuxConfigurationIPv6Class : PropertyChangedBase
	{
		/// <summary>
		/// The constructor copies DHCP from here. Because this is a mutable static field, changing
		/// it affects every instance created afterwards.
		/// </summary>
		internal static class Default
		{
			public static bool DHCP = false;
		}

		private bool _dhcp = false;
		public bool DHCP
		{
			get { return _dhcp; }

			set
			{
				if (_dhcp != value)
				{
					_dhcp = value;

					IPAddress address = null, gateway = null;
					// With DHCP on, the flag is forced false, and IPAddress is set to whatever
					// TryParse produced. That is null when the string is null or invalid.
					IPAddressHasError = ((_ipAddressAsString == null) || (!IPAddress.TryParse(_ipAddressAsString, out address))) && (!_dhcp) ? true : false;
					if (!IPAddressHasError)
					{
						IPAddress = address;
					}
					GatewayHasError = ((_gatewayAsString == null) || (!IPAddress.TryParse(_gatewayAsString, out gateway))) && (!_dhcp) ? true : false;
					if (!GatewayHasError)
					{
						Gateway = gateway;
					}

					NotifyOfPropertyChange(() => DHCP);
				}
			}
		}

		private string _ipAddressAsString = null;
		[XmlIgnore]
		public IPAddress IPAddress { get; private set; } = null;
		[XmlElement("IPv6Address")]
		public string IPAddressAsString
		{
			get { return _ipAddressAsString; }

			set
			{
				if (_ipAddressAsString != value)
				{
					IPAddress IPAddress = null;

					_ipAddressAsString = value;

					// When parsing fails with DHCP off, the flag becomes true, but IPAddress keeps
					// its earlier value.
					IPAddressHasError = ((_ipAddressAsString == null) || (!IPAddress.TryParse(_ipAddressAsString, out IPAddress))) && (!_dhcp) ? true : false;
					if (!IPAddressHasError)
					{
						this.IPAddress = IPAddress;
					}

					NotifyOfPropertyChange(() => IPAddressAsString);
				}
			}
		}

		private bool _ipAddressHasError = false;
		[XmlIgnore]
		public bool IPAddressHasError
		{
			get { return _ipAddressHasError; }
			private set
			{
				if (_ipAddressHasError != value)
				{
					_ipAddressHasError = value;
					NotifyOfPropertyChange(() => IPAddressHasError);
				}
			}
		}

		private byte _subnetPrefixLength = 0;
		public byte? SubnetPrefixLength
		{
			get { return _subnetPrefixLength; }

			set
			{
				// A null assignment is stored as 0, so the getter never returns null.
				byte valueTemp = value ?? 0;

				if (_subnetPrefixLength != valueTemp)
				{
					_subnetPrefixLength = valueTemp;
					NotifyOfPropertyChange(() => SubnetPrefixLength);
				}
			}
		}

		private string _gatewayAsString = null;
		[XmlIgnore]
		public IPAddress Gateway { get; private set; } = null;
		[XmlElement("IPv6Gateway")]
		public string GatewayAsString
		{
			get { return _gatewayAsString; }

			set
			{
				if (_gatewayAsString != value)
				{
					IPAddress gateway = null;

					_gatewayAsString = value;

					GatewayHasError = ((_gatewayAsString == null) || (!IPAddress.TryParse(_gatewayAsString, out gateway))) && (!_dhcp) ? true : false;
					if (!GatewayHasError)
					{
						Gateway = gateway;
					}

					NotifyOfPropertyChange(() => GatewayAsString);
				}
			}
		}

		private bool _gatewayHasError = false;
		[XmlIgnore]
		public bool GatewayHasError
		{
			get { return _gatewayHasError; }
			private set
			{
				if (_gatewayHasError != value)
				{
					_gatewayHasError = value;
					NotifyOfPropertyChange(() => GatewayHasError);
				}
			}
		}

		public LinuxConfigurationIPv6Class()
		{
			// Default.DHCP is false, which matches the field, so the setter body does not run.
			// Both error flags therefore start false even though the strings are null.
			DHCP = Default.DHCP;
		}
	}
}
