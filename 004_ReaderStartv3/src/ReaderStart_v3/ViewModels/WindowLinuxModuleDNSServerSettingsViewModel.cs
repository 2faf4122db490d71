/*
 * Reads and writes the reader's DNS settings (up to three name servers and a search entry) through
 * ReaderFunctions.RRU4ConfiguratorTask, for a dialog. Activation and the Get command run
 * GetDNSServerAsync, which sends an XML GetConfig request holding an empty DNS element, parses the
 * NameServer and Search children of the reply and copies them into the bindable properties. The
 * Set command packs the four values as zero-terminated ASCII strings, sends SetDNSServer, then
 * runs the read again so the fields show what the reader now holds. Each reader call reports its
 * outcome through Status and a per-button glow state, and IsBusy is true while a call runs.
 */
using Effects;
using ReaderFunctionsClass;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// ViewModel class for the WindowLinuxModuleDNSServerSettings
    /// </summary>
    [Export(typeof(WindowLinuxModuleDNSServerSettingsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class WindowLinuxModuleDNSServerSettingsViewModel : Caliburn.DialogViewModel
    {
        /// <summary>
        /// Set true by GetDNSServer, SetDNSServer and OnActivateAsync before their reader calls and
        /// set false after them.
        /// </summary>
        private bool _isBusy = false;
        private string _status = null;

        /// <summary>
        /// Backing values for the four setting fields; SetDNSServerAsync reads these fields
        /// directly, and GetDNSServerAsync overwrites them after every read, even a failed one.
        /// </summary>
        private string _dnsServer1 = string.Empty;
        private string _dnsServer2 = string.Empty;
        private string _dnsServer3 = string.Empty;
        private string _search = string.Empty;

        /// <summary>
        /// Outcome of the last get or set, OK or Error, shown on the matching button; starts as
        /// None until a call finishes.
        /// </summary>
        private GlowBehavior.GlowState _getDNSServerGlowState = GlowBehavior.GlowState.None;
        private GlowBehavior.GlowState _setDNSServerGlowState = GlowBehavior.GlowState.None;

        /// <summary>
        /// Busy
        /// </summary>
        public bool IsBusy
        {
            // Reports false in design mode whatever the stored value, so the designer does not
            // show the busy state.
            get { return !Helper.IsInDesignModeCheck.IsInDesignModeStatic ? _isBusy : false; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Status
        /// </summary>
        public string Status
        {
            get => _status;
            set
            {
                if (_status != value)
                {
                    _status = value;
                    NotifyOfPropertyChange();
                }
            }
        }
        
        /// <summary>
        /// DNSServer1
        /// </summary>
        public string DNSServer1
        {
            get { return _dnsServer1; }
            set
            {
                if (_dnsServer1 != value)
                {
                    _dnsServer1 = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// DNSServer2
        /// </summary>
        public string DNSServer2
        {
            get { return _dnsServer2; }
            set
            {
                if (_dnsServer2 != value)
                {
                    _dnsServer2 = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// DNSServer3
        /// </summary>
        public string DNSServer3
        {
            get { return _dnsServer3; }
            set
            {
                if (_dnsServer3 != value)
                {
                    _dnsServer3 = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Search
        /// </summary>
        public string Search
        {
            get { return _search; }
            set
            {
                if (_search != value)
                {
                    _search = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// GetDNSServer
        /// </summary>
        public async void GetDNSServer()
        {
            // GetDNSServerAsync sets Status and the glow state itself, so this wrapper only
            // brackets it with the busy flag.
            IsBusy = true;

            await GetDNSServerAsync();

            IsBusy = false;
        }

        /// <summary>
        /// SetDNSServer
        /// </summary>
        public async void SetDNSServer()
        {
            IsBusy = true;

            // The read runs after the write whatever the write's outcome, so the fields are
            // refreshed from the reader and any edits it did not accept are replaced.
            await SetDNSServerAsync();
            await GetDNSServerAsync();

            IsBusy = false;
        }

        /// <summary>
        /// GlowState for GetDNSServer Button
        /// </summary>
        public GlowBehavior.GlowState GetDNSServerGlowState
        {
            get => _getDNSServerGlowState;
            set
            {
                // No equality check here, unlike the other setters, so assigning the same state
                // again still raises a change notification.
                _getDNSServerGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// GlowState for SetDNSServer Button
        /// </summary>
        public GlowBehavior.GlowState SetDNSServerGlowState
        {
            get => _setDNSServerGlowState;
            set
            {
                _setDNSServerGlowState = value;
                NotifyOfPropertyChange();
            }
        }



        /// <summary>
        /// Called when activating.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The read is started on the thread pool and not awaited, so activation finishes at
            // once while the property setters are called from a pool thread.
            Task.Run(async () =>
            {
                IsBusy = true;

                await GetDNSServerAsync();

                IsBusy = false;
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// GetDNSServerAsync
        /// </summary>
        /// <returns></returns>
        private async Task GetDNSServerAsync()
        {
            // Locals start as null and are copied to the properties at the end, so any failure
            // path clears the fields instead of keeping old values.
            string dnsServer1 = null;
            string dnsServer2 = null;
            string dnsServer3 = null;
            string search = null;

            byte[] dataToWrite;
            // The request is an XML document with a RRU4Configuration root holding one DNS
            // element, written with the app's reader writer settings.
            using (MemoryStream memStream = new MemoryStream())
            {
                using (XmlWriter xml = XmlWriter.Create(memStream, App.XmlWriterSettingsReader))
                {
                    await xml.WriteStartElementAsync(null, "RRU4Configuration", null);

                    // write empty element --> result will have value of the element
                    await xml.WriteElementStringAsync(null, "DNS", null, null);

                    await xml.WriteEndElementAsync();
                    await xml.WriteEndDocumentAsync();
                    await xml.FlushAsync();
                }

                await memStream.FlushAsync();
                // Taken after the writer is disposed and the stream flushed, so the array holds
                // the complete document.
                dataToWrite = memStream.ToArray();
            }
            ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetConfig, dataToWrite);
            // Checks run in order: reader error code, then timeout, then result flag, then
            // presence of data; the first one that fails sets Status to its translated message and
            // marks the button with Error.
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (result.ResultData != null && result.ResultData.Length > 0)
                        {
                            try
                            {
                                XmlDocument xmlDoc = new XmlDocument();
                                using (MemoryStream memStream = new MemoryStream(result.ResultData))
                                {
                                    xmlDoc.Load(memStream);
                                    // If the reply lacks the root or the DNS element, no Status or
                                    // glow update happens, but the fields are still cleared below.
                                    XmlNode rru4Config = xmlDoc.SelectSingleNode("RRU4Configuration");
                                    XmlNode dns = rru4Config?.SelectSingleNode("DNS");
                                    if (dns != null)
                                    {
                                        XmlNodeList ns = dns.SelectNodes("NameServer");
                                        if (ns != null)
                                        {
                                            // Only the first three NameServer nodes are used and
                                            // any further ones are ignored; with two nodes, for
                                            // example, dnsServer3 stays null and DNSServer3 is
                                            // cleared.
                                            for (int i = 0; i < ns.Count; i++)
                                            {
                                                switch (i)
                                                {
                                                    case 0:
                                                        dnsServer1 = ns[i].InnerText;
                                                        break;
                                                    case 1:
                                                        dnsServer2 = ns[i].InnerText;
                                                        break;
                                                    case 2:
                                                        dnsServer3 = ns[i].InnerText;
                                                        break;
                                                }
                                            }
                                        }

                                        // A missing Search element leaves search null.
                                        search = dns.SelectSingleNode("Search")?.InnerText;

                                        Status = $"RRU4Configurator: GetDNSServer: {ReaderStartV3.Properties.Resources.Successful}";
                                        GetDNSServerGlowState = GlowBehavior.GlowState.OK;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Catches exceptions thrown while loading or querying the reply,
                                // such as malformed XML, and shows their message.
                                Status = $"RRU4Configurator: GetDNSServer: {e.Message}";
                                GetDNSServerGlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            Status = $"RRU4Configurator: GetDNSServer: {ReaderStartV3.Properties.Resources.NoData}";
                            GetDNSServerGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        Status = $"RRU4Configurator: GetDNSServer: {ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag)}";
                        GetDNSServerGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    Status = $"RRU4Configurator: GetDNSServer: {ReaderStartV3.Properties.Resources.Timeout}";
                    GetDNSServerGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                Status = $"RRU4Configurator: GetDNSServer: {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
                GetDNSServerGlowState = GlowBehavior.GlowState.Error;
            }

            // Runs after every branch, so the fields always match the last read, empty on failure.
            DNSServer1 = dnsServer1;
            DNSServer2 = dnsServer2;
            DNSServer3 = dnsServer3;
            Search = search;
        }

        /// <summary>
        /// SetDNSServerAsync
        /// </summary>
        /// <returns></returns>
        private async Task SetDNSServerAsync()
        {
            // Payload is four ASCII strings, each followed by a zero byte, in the order server 1,
            // 2, 3, search. Example: "ns1", "", "", "lan" gives 'n','s','1',0,0,0,'l','a','n',0,
            // which is ten bytes.
            List<byte> dataToWrite = new List<byte>();

            // Null, empty or whitespace-only values contribute no characters, leaving an empty
            // slot made of only the terminator.
            if (_dnsServer1 != null && !string.IsNullOrWhiteSpace(_dnsServer1))
            {
                // Encoding.ASCII replaces characters outside ASCII with '?', so such input is sent
                // altered.
                dataToWrite.AddRange(Encoding.ASCII.GetBytes(_dnsServer1));
            }
            // The terminator is added even for empty values so that each of the four slots keeps
            // its position in the payload.
            dataToWrite.Add(0);

            if (_dnsServer2 != null && !string.IsNullOrWhiteSpace(_dnsServer2))
            {
                dataToWrite.AddRange(Encoding.ASCII.GetBytes(_dnsServer2));
            }
            dataToWrite.Add(0);

            if (_dnsServer3 != null && !string.IsNullOrWhiteSpace(_dnsServer3))
            {
                dataToWrite.AddRange(Encoding.ASCII.GetBytes(_dnsServer3));
            }
            dataToWrite.Add(0);

            if (_search != null && !string.IsNullOrWhiteSpace(_search))
            {
                dataToWrite.AddRange(Encoding.ASCII.GetBytes(_search));
            }
            dataToWrite.Add(0);

            // The outcome is checked in the same order as the read, but no reply data is parsed;
            // only Status and SetDNSServerGlowState change.
            ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.SetDNSServer, dataToWrite.ToArray());
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultFlag == tResultFlag.NOERROR)
                    {
                        Status = $"RRU4Configurator: SetDNSServer: {ReaderStartV3.Properties.Resources.Successful}";
                        SetDNSServerGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        Status = $"RRU4Configurator: SetDNSServer: {ReaderStartV3.Helper.TranslateResultFlag.Translate(result.ResultFlag)}";
                        SetDNSServerGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    Status = $"RRU4Configurator: SetDNSServer: {ReaderStartV3.Properties.Resources.Timeout}";
                    SetDNSServerGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                Status = $"RRU4Configurator: SetDNSServer: {ReaderStartV3.Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
                SetDNSServerGlowState = GlowBehavior.GlowState.Error;
            }
        }

        /// <summary>
        /// Close Dialog
        /// </summary>
        public void CloseDialog()
        {
            // Closes the dialog through the Caliburn base class.
            TryClose();
        }
    }
}
