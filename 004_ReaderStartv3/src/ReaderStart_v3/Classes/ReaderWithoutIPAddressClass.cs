/*
 * Parses a received DHCP message into its fixed header fields and a dictionary of options, and
 * exposes a hostname, a colon-separated MAC string and an address to assign as properties that
 * raise change notifications. After options are changed through SetOption, GetDataToSend writes
 * the header back in the same order followed by the options and an End marker. Two instances are
 * equal when their MAC strings match. A callback passed to the constructor is run by
 * LoadFactoryDefaultsOnReaderWithoutIPAddress.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog.Targets;

namespace ReaderStartV3.Classes
{
    public class ReaderWithoutIPAddressClass : PropertyChangedBase
    {
        private byte _discoverCount;
        private bool _offerSent;
        private byte[] _ipAddressToAssign;
        /// <summary>
        /// Holds the first non-empty name that Name resolves, so later option changes do not alter
        /// it.
        /// </summary>
        private string _name;
        /// <summary>
        /// Set from the constructor argument and may be null; the invoking method checks for that.
        /// </summary>
        private readonly Func<Task> _loadFactoryDefaultsOnReaderWithoutIPAddress;

        /// <summary>
        /// These header fields follow the DHCP wire order; the constructor fills them in this order
        /// and GetDataToSend writes them back the same way.
        /// </summary>
        public byte Op { get; set; }
        public byte HType { get; set; }
        public byte HLen { get; set; }
        public byte Hops { get; set; }
        public byte[] XID { get; set; }
        public byte[] Secs { get; set; }
        public byte[] Flags { get; set; }
        public byte[] CIAddr { get; set; }
        public byte[] YIAddr { get; set; }
        public byte[] SIAddr { get; set; }
        public byte[] GIAddr { get; set; }
        public byte[] CHAddr { get; set; }
        public byte[] SName { get; set; }
        public byte[] File { get; set; }
        public byte[] Cookie { get; set; }
        /// <summary>
        /// Holds at most one entry per option code; it stays null when the constructor got no data
        /// or data shorter than 240 bytes.
        /// </summary>
        public System.Collections.Generic.Dictionary<EnumDHCPOption, byte[]> Options { get; set; }

        public byte DiscoverCount
        {
            get => _discoverCount;
            set
            {
                if (_discoverCount != value)
                {
                    _discoverCount = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Uses the Hostname option if present, else the ClientFQDN option without its three
        /// leading bytes, else an empty string.
        /// </summary>
        public string Name
        {
            get
            {
                var name = string.Empty;
                if (Options != null)
                {
                    if (Options.ContainsKey(EnumDHCPOption.Hostname))
                    {
                        name = Encoding.UTF8.GetString(Options[EnumDHCPOption.Hostname]);
                    }
                    else if (Options.ContainsKey(EnumDHCPOption.ClientFQDN))
                    {
                        name = Encoding.UTF8.GetString(Options[EnumDHCPOption.ClientFQDN].Skip(3).ToArray());
                    }
                }
                // The value is cached only once it is non-empty, so an empty result is recomputed
                // on each read.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = name;
                }
                return _name;
            }
        }

        public byte[] MACAddress => CHAddr;

        public string MACAddressAsString
        {
            get
            {
                var macAddress = string.Empty;
                // Requires CHAddr to hold at least HLen bytes; a null CHAddr makes the comparison
                // false and the result empty. For HLen 6 and CHAddr starting 00 1A 2B 3C 4D 5E,
                // the result is "00:1A:2B:3C:4D:5E".
                if (CHAddr?.Length >= HLen)
                {
                    macAddress = string.Join(":", CHAddr.Select(c => c.ToString("X2")).ToArray(), 0, HLen);
                }
                return macAddress;
            }
        }

        public string IPAddressToAssignAsString
        {
            get
            {
                var ipAddress = string.Empty;
                try
                {
                    ipAddress = new IPAddress(_ipAddressToAssign).ToString();
                }
                catch
                {
                }
                return ipAddress;
            }
        }

        public byte[] IPAddressToAssign
        {
            get => _ipAddressToAssign;
            set
            {
                // This is a reference comparison, so assigning a new array with the same bytes
                // still raises both notifications.
                if (_ipAddressToAssign != value)
                {
                    _ipAddressToAssign = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(()=>IPAddressToAssignAsString);
                }
            }
        }

        public bool OfferSent
        {
            get=> _offerSent;
            set
            {
                if (_offerSent != value)
                {
                    _offerSent = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// When data is null or shorter than 240 bytes, every field and Options stay null, which
        /// makes GetDataToSend return null and SetOption do nothing. Parse exceptions are
        /// swallowed, breaking into the debugger only if one is attached.
        /// </summary>
        public ReaderWithoutIPAddressClass(byte[] data, Func<Task> loadFactoryDefaultsOnReaderWithoutIPAddress)
        {
            _loadFactoryDefaultsOnReaderWithoutIPAddress = loadFactoryDefaultsOnReaderWithoutIPAddress;
            try
            {
                // The fixed part is 240 bytes: four single bytes, then 4+2+2, four 4-byte
                // addresses, 16, 64, 128 and the 4-byte cookie.
                if ((data != null)&&(data.Length >= 240))
                {
                    using (var binaryReader = new BinaryReader(new MemoryStream(data, 0, data.Length)))
                    {
                        Op = binaryReader.ReadByte();
                        HType = binaryReader.ReadByte();
                        HLen = binaryReader.ReadByte();
                        Hops = binaryReader.ReadByte();
                        XID = binaryReader.ReadBytes(4);
                        Secs = binaryReader.ReadBytes(2);
                        Flags = binaryReader.ReadBytes(2);
                        CIAddr = binaryReader.ReadBytes(4);
                        YIAddr = binaryReader.ReadBytes(4);
                        SIAddr = binaryReader.ReadBytes(4);
                        GIAddr = binaryReader.ReadBytes(4);
                        CHAddr = binaryReader.ReadBytes(16);
                        SName = binaryReader.ReadBytes(64);
                        File = binaryReader.ReadBytes(128);
                        Cookie = binaryReader.ReadBytes(4);
                        // Everything after the cookie is passed on as the option area.
                        GetOptions(binaryReader.ReadBytes(data.Length - 240));
                    }
                }
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Walks code, length, data triples and stops at the End code, when fewer than 3 bytes
        /// remain, or when a declared length exceeds what is left. For 35 01 01, the code is 0x35
        /// with data {01}, and the 0 bytes left end the loop.
        /// </summary>
        private void GetOptions(byte[] data)
        {
            Options = new System.Collections.Generic.Dictionary<EnumDHCPOption, byte[]>();
            var dataLen = 0;
            var bytesLeft = data.Length;
            while (bytesLeft >= 3)
            {
                var currentOption = (EnumDHCPOption) data[dataLen++];
                bytesLeft--;
                if (currentOption != EnumDHCPOption.EndOption)
                {
                    var currentOptionLen = data[dataLen++];
                    bytesLeft--;
                    if (bytesLeft >= currentOptionLen)
                    {
                        var optionData = new byte[currentOptionLen];
                        Array.Copy(data, dataLen, optionData, 0, currentOptionLen);
                        dataLen += currentOptionLen;
                        bytesLeft -= currentOptionLen;
                        // A code that appears twice keeps the later data.
                        if (!Options.ContainsKey(currentOption))
                        {
                            Options.Add(currentOption, optionData);
                        }
                        else
                        {
                            Options[currentOption] = optionData;
                        }
                    }
                    else
                    {
                        bytesLeft = 0;
                    }
                }
                else
                {
                    bytesLeft = 0;
                }
            }
        }

        /// <summary>
        /// Adds or replaces an option; it is a no-op when Options is null, i.e. when the packet was
        /// never parsed.
        /// </summary>
        public void SetOption(EnumDHCPOption dhcpOption, params byte[] value)
        {
            if (Options != null)
            {
                if (Options.ContainsKey(dhcpOption))
                {
                    Options[dhcpOption] = value;
                }
                else
                {
                    Options.Add(dhcpOption, value);
                }
            }
        }
         
        /// <summary>
        /// Returns null when any header array is null. The arrays are written as they are, so their
        /// lengths must match the header widths to keep the layout. Each option is written as its
        /// code byte, a one-byte length and its data, in the dictionary's enumeration order.
        /// </summary>
        public byte[] GetDataToSend()
        {
            System.Collections.Generic.List<byte> data = null;
            if ((XID != null) &&
                (Secs != null) &&
                (Flags != null) &&
                (CIAddr != null) &&
                (YIAddr != null) &&
                (SIAddr != null) &&
                (GIAddr != null) &&
                (CHAddr != null) &&
                (SName != null) &&
                (File != null) &&
                (Cookie != null))
            {
                data = new System.Collections.Generic.List<byte> {Op, HType, HLen, Hops};
                data.AddRange(XID);
                data.AddRange(Secs);
                data.AddRange(Flags);
                data.AddRange(CIAddr);
                data.AddRange(YIAddr);
                data.AddRange(SIAddr);
                data.AddRange(GIAddr);
                data.AddRange(CHAddr);
                data.AddRange(SName);
                data.AddRange(File);
                data.AddRange(Cookie);
                if (Options != null)
                {
                    // End is filtered out here so that it is written once, after all other
                    // options.
                    foreach (var option in Options.Where(option => option.Key != EnumDHCPOption.EndOption))
                    {
                        data.Add((byte) option.Key);
                        data.Add((byte) option.Value.Length);
                        data.AddRange(option.Value);
                    }
                    // No End byte is appended when Options is null.
                    data.Add((byte)EnumDHCPOption.EndOption);
                }
            }
            return data?.ToArray();
        }

        public async void LoadFactoryDefaultsOnReaderWithoutIPAddress()
        {
            // Does nothing when no callback was supplied.
            if (_loadFactoryDefaultsOnReaderWithoutIPAddress != null)
            {
                await _loadFactoryDefaultsOnReaderWithoutIPAddress();
            }
        }

        #region Boilerplate

        private bool Equals(ReaderWithoutIPAddressClass other)
        {
            // Two instances whose CHAddr is null, or shorter than HLen, both give an empty string
            // and so compare equal.
            return MACAddressAsString == other?.MACAddressAsString;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ReaderWithoutIPAddressClass) obj);
        }

        public override int GetHashCode()
        {
            // Uses the same MAC string as Equals, so equal instances always hash alike.
            return MACAddressAsString.GetHashCode();
        }

        public static bool operator ==(ReaderWithoutIPAddressClass left, ReaderWithoutIPAddressClass right)
        {
            // object.Equals covers the null cases before calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(ReaderWithoutIPAddressClass left, ReaderWithoutIPAddressClass right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
