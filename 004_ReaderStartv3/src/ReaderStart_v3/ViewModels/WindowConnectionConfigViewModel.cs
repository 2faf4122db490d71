/*
 * Reads and writes two socket settings of the reader, the secure-connection switch and the
 * backward-compatibility flag. It exchanges small XML documents under RRU4Configuration/KBRPT
 * through the configurator GetConfig and SetConfig calls. Activation and GetConfiguration read the
 * values; SetConfiguration writes them and then reads them back, so the check boxes show what the
 * reader holds afterwards. Each action wraps its work in IsBusy and sets its own glow state to OK
 * or Error.
 */
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Globals;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ReaderStartV3.ViewModels
{
  // Under NonShared, MEF creates a new instance for every import, so each opening of the dialog
  // starts from a fresh read.
  [Export(typeof(WindowConnectionConfigViewModel))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  #region Class WindowConnectionConfigViewModel
  internal class WindowConnectionConfigViewModel : Caliburn.DialogViewModel
  {
    #region Fields

    private bool _isBusy;
    private bool _secureConnectionOn;
    private bool _backwardCompatibility;

    private GlowBehavior.GlowState _getConfigurationGlowState;
    private GlowBehavior.GlowState _setConfigurationGlowState;

    #endregion

    #region Properties

    /// <summary>
    /// Injected reader state; SetConfigurationTask checks its secure-connection flag and firmware
    /// version to decide which settings to send.
    /// </summary>
    public IGlobalReader GlobalReader { get; }

    #region IsBusy
    public bool IsBusy
    {
      get { return _isBusy; }
      set
      {
        if (_isBusy != value)
        {
          _isBusy = value;
          NotifyOfPropertyChange();
        }
      }
    }
    #endregion IsBusy

    #region SecureConnectionOn
    public bool SecureConnectionOn
    {
      get { return _secureConnectionOn; }
      set
      {
        if (_secureConnectionOn != value)
        {
          _secureConnectionOn = value;
          NotifyOfPropertyChange();
        }
      }
    }
    #endregion SecureConnectionOn

    #region BackwardCompatibility

    public bool BackwardCompatibility
    {
      get { return _backwardCompatibility; }
      set
      {
        if (_backwardCompatibility != value)
        {
          _backwardCompatibility = value;
          NotifyOfPropertyChange();
        }
      }
    }

    #endregion BackwardCompatibility

    #region GetConfiguration
    public async void GetConfiguration()
    {
      IsBusy = true;
      await GetConfigurationTask();
      IsBusy = false;
    }
    #endregion GetConfiguration

    #region SetConfiguration
    /// <summary>
    /// The read-back runs whether or not the write succeeded. On failure, the displayed values
    /// still come from the reader, or fall back to off if the read fails as well.
    /// </summary>
    public async void SetConfiguration()
    {
      IsBusy = true;
      await SetConfigurationTask();
      await GetConfigurationTask();
      IsBusy = false;
    }
    #endregion SetConfiguration

    #region CloseDialog
    public void CloseDialog()
    {
      TryClose();
    }
    #endregion

    #region GetConfigurationGlowState

    public GlowBehavior.GlowState GetConfigurationGlowState
    {
      get { return _getConfigurationGlowState; }
      set
      {
        _getConfigurationGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    #endregion GetConfigurationGlowState

    #region SetConfigurationGlowState

    public GlowBehavior.GlowState SetConfigurationGlowState
    {
      get { return _setConfigurationGlowState; }
      set
      {
        _setConfigurationGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    #endregion SetConfigurationGlowState

    #endregion Properties

    #region Constructor

    [ImportingConstructor]
    private WindowConnectionConfigViewModel(IGlobalReader globalReader)
    {
      GlobalReader = globalReader;
    }

    #endregion Constructor

    #region Overrides

    /// <summary>
    /// The current values are loaded every time the dialog is activated, not only on first display.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      IsBusy = true;
      await GetConfigurationTask();
      IsBusy = false;
    }

    #endregion Overrides

    #region Task

    /// <summary>
    /// Builds a request that names the two keys as empty elements, sends it, and parses the reply.
    /// Both locals start false and are assigned to the properties on every path, so a reader error,
    /// timeout, bad flag, empty reply or unreadable XML shows both as off with an Error glow.
    /// </summary>
    private async Task GetConfigurationTask()
    {
      bool secureConnectionOn = false;
      bool backwardCompatibility = false;

      byte[] xml;
      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream,
          App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);

          await xmlWriter.WriteStartElementAsync(null, "KBRPT", null);

          await xmlWriter.WriteElementStringAsync(null, "SocketListenMode", null, null);
          await xmlWriter.WriteElementStringAsync(null, "BackwardCompatibility", null, null);

          await xmlWriter.WriteEndElementAsync();

          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndDocumentAsync();
          await xmlWriter.FlushAsync();
        }
        await memoryStream.FlushAsync();
        xml = memoryStream.ToArray();
      }

      var rc = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.GetConfig,
        xml);

      if (rc.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (rc.Timeout == false)
        {
          if (rc.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            // With the null-conditional operator, a null or zero-length ResultData both compare
            // false and fall into the error branch.
            if (rc.ResultData?.Length > 0)
            {
              try
              {
                XmlDocument xmlDocument = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities while
                // loading the reply.
                xmlDocument.XmlResolver = null;
                using (MemoryStream memoryStream = new MemoryStream(rc.ResultData))
                {
                  xmlDocument.Load(memoryStream);

                  // A missing node gives null text, which TryParse rejects, so the flag stays
                  // false; non-numeric text behaves the same way.
                  if (int.TryParse(xmlDocument.SelectSingleNode($"RRU4Configuration/KBRPT/SocketListenMode")?
                    .InnerText,
                    out int intValue))
                  {
                    // Bit 0 set means secure off, so 1 or 3 gives false and 0 or 2 gives true.
                    secureConnectionOn = (intValue & 0x01) == 0x01 ? false : true;
                  }

                  if (int.TryParse(xmlDocument.SelectSingleNode($"RRU4Configuration/KBRPT/BackwardCompatibility")?
                    .InnerText,
                    out intValue))
                  {
                    // Any positive value means on; zero or a negative value means off.
                    backwardCompatibility = intValue > 0 ? true : false;
                  }
                }

                GetConfigurationGlowState = GlowBehavior.GlowState.OK;
              }
              catch (Exception)
              {
                GetConfigurationGlowState = GlowBehavior.GlowState.Error;
              }
            }
            else
            {
              GetConfigurationGlowState = GlowBehavior.GlowState.Error;
            }
          }
          else
          {
            GetConfigurationGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          GetConfigurationGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        GetConfigurationGlowState = GlowBehavior.GlowState.Error;
      }

      SecureConnectionOn = secureConnectionOn;
      BackwardCompatibility = backwardCompatibility;
    }

    /// <summary>
    /// Sends only the settings allowed by the current connection and firmware. The outcome only
    /// sets SetConfigurationGlowState; the caller rereads the values afterwards.
    /// </summary>
    private async Task SetConfigurationTask()
    {
      byte[] xml;
      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream,
          App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);

          await xmlWriter.WriteStartElementAsync(null, "KBRPT", null);

          if ((GlobalReader.IsSecureConnected == true) ||
            (GlobalDevelopment.DevelopmentTrue == true))
          {
            // Written inverted to match the read side's bit-0 test: switched on sends "0" and
            // switched off sends "1".
            await xmlWriter.WriteElementStringAsync(null, "SocketListenMode", null, _secureConnectionOn == false ? "1" : "0");
          }
          // When neither this condition nor the one above holds, the request carries an empty
          // KBRPT element.
          if (GlobalReader.LinuxModuleFirmwareVersion.GreaterEqualV30004 ||
            (GlobalDevelopment.DevelopmentTrue == true))
          {
            await xmlWriter.WriteElementStringAsync(null, "BackwardCompatibility", null, _backwardCompatibility == false ? "0" : "1");
          }

          await xmlWriter.WriteEndElementAsync();

          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.FlushAsync();
        }
        await memoryStream.FlushAsync();
        xml = memoryStream.ToArray();
      }

      var rc = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.SetConfig,
        xml);

      // The OK glow needs no reader error, no timeout and a NOERROR flag; no message box is shown
      // in either case.
      if (rc.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (rc.Timeout == false)
        {
          if (rc.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            SetConfigurationGlowState = GlowBehavior.GlowState.OK;
          }
          else
          {
            SetConfigurationGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          SetConfigurationGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        SetConfigurationGlowState = GlowBehavior.GlowState.Error;
      }
    }

    #endregion Task
  }
  #endregion Class WindowConnectionConfigViewModel
}
