/*
 * Turns one record of the driver's IP reader search into a bindable row. The constructor copies
 * the identity and reachability fields once and converts the raw address bytes to text, so these
 * values do not change afterwards. Highlight and NewReader are view flags that notify only on
 * change. The three public actions just forward to delegates handed in by whoever created the row.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Caliburn.Micro;
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// A reader found by the driver's IP search (CRRU4.StartSearchReaderIP)
    /// </summary>
    public class SearchForReaderClass : PropertyChangedBase
    {
        /// <summary>
        /// Any of these delegates may be null, and each forwarding method checks before calling.
        /// </summary>
        private readonly Action _highlightRRU;
        private readonly Action _unhighlightRRU;
        private readonly Func<Task> _loadFactoryDefaultsOnReaderWithIPAddress;
        private bool _highlight;
        private bool _newReader;

        public SearchForReaderClass(tFoundReaderIP foundReaderIP, Action highlightRRU, Action unhighlightRRU, Func<Task> loadFactoryDefaultsOnReaderWithIPAddress)
        {
            _highlightRRU = highlightRRU;
            _unhighlightRRU = unhighlightRRU;
            _loadFactoryDefaultsOnReaderWithIPAddress = loadFactoryDefaultsOnReaderWithIPAddress;

            // the driver's record of a found reader: its MAC address, name, the interface it was found on, its addresses and their reachability
            MACAddress = foundReaderIP.rgubMACAddress;
            Hostname = foundReaderIP.sHostname;
            Interface = foundReaderIP.sInterface;
            IPAddrAsString = IPAddressAsString(foundReaderIP.rgubIPAddr);
            IPv6Addr1AsString = IPAddressAsString(foundReaderIP.rgubIPv6Addr1);
            IPv6Addr2AsString = IPAddressAsString(foundReaderIP.rgubIPv6Addr2);
            Connectable = foundReaderIP.enConnectable;
            IPv6Connectable_1 = foundReaderIP.enIPv6Connectable1;
            IPv6Connectable_2 = foundReaderIP.enIPv6Connectable2;
        }

        private static string IPAddressAsString(byte[] address) => address == null || address.Length == 0 ? null : new IPAddress(address).ToString();

        public string Hostname { get; }
        public string Interface { get; }
        public string IPAddrAsString { get; }
        public string IPv6Addr1AsString { get; }
        public string IPv6Addr2AsString { get; }
        public tConnectable Connectable { get; }
        public tConnectable IPv6Connectable_1 { get; }
        public tConnectable IPv6Connectable_2 { get; }
        public byte[] MACAddress { get; }

        /// <summary>
        /// Each byte becomes two uppercase hex digits joined by colons, so {0x00, 0x1A, 0xFF} gives
        /// "00:1A:FF"; null gives an empty string.
        /// </summary>
        public string MACAddressAsString => MACAddress == null ? string.Empty : string.Join(":", MACAddress.Select(c => c.ToString("X2")));

        public bool Highlight
        {
            get => _highlight;
            set
            {
                if (_highlight != value)
                {
                    _highlight = value;
                    // Without an argument, the caller's member name, here Highlight, is reported.
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool NewReader
        {
            get => _newReader;
            set
            {
                if (_newReader != value)
                {
                    _newReader = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public void HighlightRRU() => _highlightRRU?.Invoke();

        public void UnhighlightRRU() => _unhighlightRRU?.Invoke();

        /// <summary>
        /// Because the method is async void, the caller cannot await it, and an exception from the
        /// delegate's task is raised on the captured context rather than returned.
        /// </summary>
        public async void LoadFactoryDefaultsOnReaderWithIPAddress()
        {
            if (_loadFactoryDefaultsOnReaderWithIPAddress != null)
            {
                await _loadFactoryDefaultsOnReaderWithIPAddress();
            }
        }
    }
}
