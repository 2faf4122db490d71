using System;
using System.Linq;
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

            // the driver's record of a found reader carries its MAC address
            MACAddress = foundReaderIP.rgubMACAddress;
        }

        public string Hostname { get; }
        public string Interface { get; }
        public string IPAddrAsString { get; }
        public string IPv6Addr1AsString { get; }
        public string IPv6Addr2AsString { get; }
        public tConnectable Connectable { get; }
        public tConnectable IPv6Connectable_1 { get; }
        public tConnectable IPv6Connectable_2 { get; }
        public byte[] MACAddress { get; }

        public string MACAddressAsString => MACAddress == null ? string.Empty : string.Join(":", MACAddress.Select(c => c.ToString("X2")));

        public bool Highlight
        {
            get => _highlight;
            set
            {
                if (_highlight != value)
                {
                    _highlight = value;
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

        public async void LoadFactoryDefaultsOnReaderWithIPAddress()
        {
            if (_loadFactoryDefaultsOnReaderWithIPAddress != null)
            {
                await _loadFactoryDefaultsOnReaderWithIPAddress();
            }
        }
    }
}
