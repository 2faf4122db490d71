/*
 * Holds the status of a GSM module as bindable properties: mostly strings, plus a temperature, an
 * online flag and a one-byte quality value. The class derives from Caliburn.Micro's
 * PropertyChangedBase, so each setter raises a change notification for bound views. All setters
 * except ModuleTemperature compare the new value with the stored one first and stay silent when
 * they match. No property parses or checks its value; whatever the caller assigns is kept as
 * given.
 */
using System;
using System.Xml.Serialization;

using Caliburn.Micro;


namespace ReaderStartV3.Classes
{
	public class LinuxConfigurationGSMStatusClass : PropertyChangedBase
	{
		/// <summary>
		/// Backing fields start as null, 0 or false and keep those values until a caller assigns
		/// them.
		/// </summary>
		private string _status;

		public string Status
		{
			get { return _status; }
			set
			{
				// String inequality compares contents, so an equal string from a fresh read raises
				// no notification, and assigning null over null is also silent.
				if (_status != value)
				{
					_status = value;
					NotifyOfPropertyChange(nameof(Status));
				}
			}
		}

		private string _operator;

		public string Operator
		{
			get { return _operator; }
			set
			{
				if (_operator != value)
				{
					_operator = value;
					NotifyOfPropertyChange(nameof(Operator));
				}
			}
		}

		private string _firmwareVersion;

		public string FirmwareVersion
		{
			get { return _firmwareVersion; }
			set
			{
				if (_firmwareVersion != value)
				{
					_firmwareVersion = value;
					NotifyOfPropertyChange(nameof(FirmwareVersion));
				}
			}
		}

		private string _imei;

		public string IMEI
		{
			get { return _imei; }
			set
			{
				if (_imei != value)
				{
					_imei = value;
					NotifyOfPropertyChange(nameof(IMEI));
				}
			}
		}

		private string _phoneNumber;

		public string PhoneNumber
		{
			get { return _phoneNumber; }
			set
			{
				if (_phoneNumber != value)
				{
					_phoneNumber = value;
					NotifyOfPropertyChange(nameof(PhoneNumber));
				}
			}
		}

		private double _moduleTemperature;

		public double ModuleTemperature
		{
			get { return _moduleTemperature; }
			set
			{
				// There is no equality check here, so every assignment raises a notification, even
				// when the temperature is unchanged.
				_moduleTemperature = value;
				NotifyOfPropertyChange(nameof(ModuleTemperature));
			}
		}

		private bool _isOnline;

		public bool IsOnline
		{
			get { return _isOnline; }
			set
			{
				if (_isOnline != value)
				{
					_isOnline = value;
					NotifyOfPropertyChange(nameof(IsOnline));
				}
			}
		}

		private string _type;

		public string Type
		{
			get { return _type; }
			set
			{
				if (_type != value)
				{
					_type = value;
					NotifyOfPropertyChange(nameof(Type));
				}
			}
		}

		private string _channelNumber;

		public string ChannelNumber
		{
			get { return _channelNumber; }
			set
			{
				if (_channelNumber != value)
				{
					_channelNumber = value;
					NotifyOfPropertyChange(nameof(ChannelNumber));
				}
			}
		}

		private string _rssiRSCPRSRPLabel;

		/// <summary>
		/// The label and the value are separate properties, and setting one never touches the
		/// other.
		/// </summary>
		public string RSSIRSCPRSRPLabel
		{
			get { return _rssiRSCPRSRPLabel; }
			set
			{
				if (_rssiRSCPRSRPLabel != value)
				{
					_rssiRSCPRSRPLabel = value;
					NotifyOfPropertyChange(nameof(RSSIRSCPRSRPLabel));
				}
			}
		}

		private string _rssiRSCPRSRPValue;

		public string RSSIRSCPRSRPValue
		{
			get { return _rssiRSCPRSRPValue; }
			set
			{
				if (_rssiRSCPRSRPValue != value)
				{
					_rssiRSCPRSRPValue = value;
					NotifyOfPropertyChange(nameof(RSSIRSCPRSRPValue));
				}
			}
		}

		private byte _quality;

		/// <summary>
		/// As a byte, quality is limited to 0 through 255.
		/// </summary>
		public byte Quality
		{
			get { return _quality; }
			set
			{
				if (_quality != value)
				{
					_quality = value;
					NotifyOfPropertyChange(nameof(Quality));
				}
			}
		}

		private string _mcc;

		public string MCC
		{
			get { return _mcc; }
			set
			{
				if (_mcc != value)
				{
					_mcc = value;
					NotifyOfPropertyChange(nameof(MCC));
				}
			}
		}

		private string _mnc;

		public string MNC
		{
			get { return _mnc; }
			set
			{
				if (_mnc != value)
				{
					_mnc = value;
					NotifyOfPropertyChange(nameof(MNC));
				}
			}
		}

		private string _lac;

		public string LAC
		{
			get { return _lac; }
			set
			{
				if (_lac != value)
				{
					_lac = value;
					NotifyOfPropertyChange(nameof(LAC));
				}
			}
		}

		private string _id;

		public string ID
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					_id = value;
					NotifyOfPropertyChange(nameof(ID));
				}
			}
		}
	}
}
