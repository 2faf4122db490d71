/*
 * Reads and changes a reader module's clock and NTP settings and exposes them to a dialog through
 * bindable properties. Each public action sets IsBusy, awaits a private async method that sends an
 * RRU4Configurator request through ReaderFunctions, and clears IsBusy. Each private method checks
 * the reply in the same order (reader error code, timeout, result flag, then payload), writes one
 * message to the shared Status, and sets that action's glow state. Server and interval travel as
 * small XML documents built in memory, and every setter, on success, re-reads its value so the
 * dialog shows what the device now holds. On activation the dialog loads the time, the server and
 * the interval one after another.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows;

using System.Threading;
using System.Threading.Tasks;

using Caliburn.Micro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Effects;

using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Globals;
using ReaderStartV3.Properties;

namespace ReaderStartV3.ViewModels
{
  /// <summary>
  /// Exported to MEF under its own type; NonShared makes each import receive a new instance, so
  /// field values do not carry over from one opening of the dialog to the next.
  /// </summary>
  [Export(typeof(WindowLinuxModuleNTPSettingsViewModel))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  internal class WindowLinuxModuleNTPSettingsViewModel : DialogViewModel
  {
    #region private members

    /// <summary>
    /// Supplies CommandTimeout, which SetTimeViaNTPAsync doubles.
    /// </summary>
    private readonly ApplicationSettings _applicationSettings;

    private bool _isBusy;
    /// <summary>
    /// Shared by every operation: each check writes one message here, so a later operation replaces
    /// an earlier one's text.
    /// </summary>
    private string _status;
    private string _timeAsString;
    private string _server;
    private uint _interval;

    /// <summary>
    /// One glow state per action, set to OK or Error by that action's async method.
    /// </summary>
    private GlowBehavior.GlowState _getTimeGlowState;
    private GlowBehavior.GlowState _setTimeViaNTPGlowState;
    private GlowBehavior.GlowState _getNTPServerGlowState;
    private GlowBehavior.GlowState _setNTPServerGlowState;
    private GlowBehavior.GlowState _getNTPIntervalGlowState;
    private GlowBehavior.GlowState _setNTPIntervalGlowState;

    #endregion

    #region public properties

    /// <summary>
    /// Raised around every action and during activation; notification fires only on a real change.
    /// </summary>
    public bool IsBusy
    {
      get { return _isBusy; }
      set
      {
        if (_isBusy != value)
        {
          _isBusy = value;
          NotifyOfPropertyChange(() => IsBusy);
        }
      }
    }

    public string Status
    {
      get { return _status; }
      set
      {
        if (_status != value)
        {
          _status = value;
          NotifyOfPropertyChange(() => Status);
        }
      }
    }

    /// <summary>
    /// Holds the device time formatted for display, or null after a failed read, which clears the
    /// shown value.
    /// </summary>
    public string TimeAsString
    {
      get { return _timeAsString; }
      set
      {
        if (_timeAsString != value)
        {
          _timeAsString = value;
          NotifyOfPropertyChange(() => TimeAsString);
        }
      }
    }
    
    public string Server
    {
      get { return _server; }
      set
      {
        if (_server != value)
        {
          _server = value;
          NotifyOfPropertyChange(() => Server);
        }
      }
    }

    /// <summary>
    /// Exposed as nullable over a non-nullable field: assigning null stores 0, so the getter never
    /// returns null.
    /// </summary>
    public uint? Interval
    {
      get { return _interval; }
      set
      {
        // Example: a cleared binding sends null, newValue becomes 0, and a notification fires only
        // if the stored interval was not already 0.
        uint newValue = value ?? default(uint);
        if (_interval != newValue)
        {
          _interval = newValue;
          NotifyOfPropertyChange(() => Interval);
        }
      }
    }

    /// <summary>
    /// Public parameterless methods are the dialog's actions; as async void they cannot be awaited,
    /// and IsBusy returns to false only once the awaited operation has finished.
    /// </summary>
    public async void GetTime()
    {
      IsBusy = true;
      await GetTimeAsync();
      IsBusy = false;
    }

    public async void SetTimeViaNTP()
    {
      IsBusy = true;
      await SetTimeViaNTPAsync();
      IsBusy = false;
    }

    public async void GetNTPServer()
    {
      IsBusy = true;
      await GetNTPServerAsync();
      IsBusy = false;
    }

    public async void SetNTPServer()
    {
      IsBusy = true;
      await SetNTPServerAsync();
      IsBusy = false;
    }

    public async void GetNTPInterval()
    {
      IsBusy = true;
      await GetNTPIntervalAsync();
      IsBusy = false;
    }

    public async void SetNTPInterval()
    {
      IsBusy = true;
      await SetNTPIntervalAsync();
      IsBusy = false;
    }

    /// <summary>
    /// Unlike the other properties, the glow state setters notify on every assignment, including
    /// one that stores the same state again.
    /// </summary>
    public GlowBehavior.GlowState GetTimeGlowState
    {
      get { return _getTimeGlowState; }
      set
      {
        _getTimeGlowState = value;
        NotifyOfPropertyChange(() => GetTimeGlowState);
      }
    }

    public GlowBehavior.GlowState SetTimeViaNTPGlowState
    {
      get { return _setTimeViaNTPGlowState; }
      set
      {
        _setTimeViaNTPGlowState = value;
        NotifyOfPropertyChange(() => SetTimeViaNTPGlowState);
      }
    }

    public GlowBehavior.GlowState GetNTPServerGlowState
    {
      get { return _getNTPServerGlowState; }
      set
      {
        _getNTPServerGlowState = value;
        NotifyOfPropertyChange(() => GetNTPServerGlowState);
      }
    }

    public GlowBehavior.GlowState SetNTPServerGlowState
    {
      get { return _setNTPServerGlowState; }
      set
      {
        _setNTPServerGlowState = value;
        NotifyOfPropertyChange(() => SetNTPServerGlowState);
      }
    }

    public GlowBehavior.GlowState GetNTPIntervalGlowState
    {
      get { return _getNTPIntervalGlowState; }
      set
      {
        _getNTPIntervalGlowState = value;
        NotifyOfPropertyChange(() => GetNTPIntervalGlowState);
      }
    }

    public GlowBehavior.GlowState SetNTPIntervalGlowState
    {
      get { return _setNTPIntervalGlowState; }
      set
      {
        _setNTPIntervalGlowState = value;
        NotifyOfPropertyChange(() => SetNTPIntervalGlowState);
      }
    }


    #endregion

    #region constructors

    /// <summary>
    /// Private constructor that MEF can still call because of ImportingConstructor; it receives the
    /// ApplicationSettings instance.
    /// </summary>
    [ImportingConstructor]
    private WindowLinuxModuleNTPSettingsViewModel(ApplicationSettings applicationSettings)
    {
      _applicationSettings = applicationSettings;
    }

    #endregion

    #region private functions


    private async Task GetTimeAsync()
    {
      // Stays null on any failure path, so TimeAsString is cleared rather than left stale.
      string _time = null;

      ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.GetTime);

      // The checks are nested in a fixed order, so only the first failing condition is reported in
      // Status.
      if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            // Four bytes are needed to build the 32-bit value below; a null or shorter payload
            // counts as no data.
            if ((result.ResultData?.Length ?? 0) > 3)
            {
              Status = "RRU4Configurator: GetTime: " + Resources.Successful;
              GetTimeGlowState = GlowBehavior.GlowState.OK;

              // Assembles a little-endian unsigned count of seconds: bytes 3C 00 00 00 give 60.
              uint u32 = (uint)result.ResultData[0];
              u32 |= (uint)result.ResultData[1] << 8;
              u32 |= (uint)result.ResultData[2] << 16;
              u32 |= (uint)result.ResultData[3] << 24;
              // Adds the seconds to 1970-01-01, so 60 gives 00:01:00 on that day. The base
              // DateTime has Kind Unspecified, which ToLocalTime treats as UTC when converting to
              // the local zone.
              DateTime dateTime = new DateTime(1970, 1, 1);
              dateTime += TimeSpan.FromSeconds((double)u32);
              dateTime = dateTime.ToLocalTime();
              _time = dateTime.ToString(Resources.Culture);
            }
            else
            {
              Status = "RRU4Configurator: GetTime: " + Resources.NoData;
              GetTimeGlowState = GlowBehavior.GlowState.Error;
            }
          }
          else
          {
            Status = "RRU4Configurator: GetTime: " + Helper.TranslateResultFlag.Translate(result.ResultFlag);
            GetTimeGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = "RRU4Configurator: GetTime: " + Resources.Timeout;
          GetTimeGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = "RRU4Configurator: GetTime: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
        GetTimeGlowState = GlowBehavior.GlowState.Error;
      }

      TimeAsString = _time;
    }

    /// <summary>
    /// Asks the device to set its clock from NTP and, on success, reads the time back so
    /// TimeAsString shows the result.
    /// </summary>
    private async Task SetTimeViaNTPAsync()
    {
      // Passes twice the configured CommandTimeout instead of the default used by the other
      // requests.
      ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.SetTimeViaNTP,
        null, 0, 2 * _applicationSettings.CommandTimeout);

      if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            Status = "RRU4Configurator: SetTimeViaNTP: " + Resources.Successful;
            SetTimeViaNTPGlowState = GlowBehavior.GlowState.OK;

            // Its Status message replaces the "Successful" text written above, and
            // GetTimeGlowState changes too.
            await GetTimeAsync();
          }
          else
          {
            Status = "RRU4Configurator: SetTimeViaNTP: " + Helper.TranslateResultFlag.Translate(result.ResultFlag);
            SetTimeViaNTPGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = "RRU4Configurator: SetTimeViaNTP: " + Resources.Timeout;
          SetTimeViaNTPGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = "RRU4Configurator: SetTimeViaNTP: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
        SetTimeViaNTPGlowState = GlowBehavior.GlowState.Error;
      }
    }

    /// <summary>
    /// Requests the NTP element of the configuration and reads its Server text from the XML reply.
    /// </summary>
    private async Task GetNTPServerAsync()
    {
      // Shadows the field of the same name, so the field changes only through the Server property
      // at the end.
      string _server = null;
      byte[] yData;

      // The request names the element wanted: RRU4Configuration/NTP/Server with empty content,
      // written with the application's reader XmlWriter settings.
      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);
          await xmlWriter.WriteStartElementAsync(null, "NTP", null);
          await xmlWriter.WriteElementStringAsync(null, "Server", null, null);
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndDocumentAsync();
          await xmlWriter.FlushAsync();
        }
        // The writer has been disposed and flushed by this point, so ToArray holds the complete
        // request.
        await memoryStream.FlushAsync();
        yData = memoryStream.ToArray();
      }

      ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.GetConfig, yData);

      if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            if ((result.ResultData?.Length ?? 0) > 0)
            {
              // Malformed XML from Load is caught here and reported with the exception message.
              try
              {
                XmlDocument xmlDocument = new XmlDocument();
                using (MemoryStream memoryStream = new MemoryStream(result.ResultData))
                {
                  xmlDocument.Load(memoryStream);

                  // A reply without this path yields null, yet still counts as success, which
                  // blanks Server.
                  _server = xmlDocument.SelectSingleNode("RRU4Configuration/NTP/Server")?.InnerText;
                }

                Status = "RRU4Configurator: GetNTPServer: " + Resources.Successful;
                GetNTPServerGlowState = GlowBehavior.GlowState.OK;
              }
              catch (Exception ex)
              {
                Status = "RRU4Configurator: GetNTPServer: " + ex.Message;
                GetNTPServerGlowState = GlowBehavior.GlowState.Error;
              }
            }
            else
            {
              Status = "RRU4Configurator: GetNTPServer: " + Resources.NoData;
              GetNTPServerGlowState = GlowBehavior.GlowState.Error;
            }
          }
          else
          {
            Status = "RRU4Configurator: GetNTPServer: " + Helper.TranslateResultFlag.Translate(result.ResultFlag);
            GetNTPServerGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = "RRU4Configurator: GetNTPServer: " + Resources.Timeout;
          GetNTPServerGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = "RRU4Configurator: GetNTPServer: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
        GetNTPServerGlowState = GlowBehavior.GlowState.Error;
      }

      // Runs after every path, so any failure leaves Server null.
      Server = _server;
    }

    /// <summary>
    /// Sends the current Server value as NTP/Server through SetConfig, then re-reads it from the
    /// device.
    /// </summary>
    private async Task SetNTPServerAsync()
    {
      byte[] yData;

      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);
          await xmlWriter.WriteStartElementAsync(null, "NTP", null);
          // Uses the field, which the Server property keeps in step with the bound value.
          await xmlWriter.WriteElementStringAsync(null, "Server", null, _server);
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.FlushAsync();
        }
        await memoryStream.FlushAsync();
        yData = memoryStream.ToArray();
      }

      ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.SetConfig, yData);

      if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            Status = "RRU4Configurator: SetNTPServer: " + Resources.Successful;
            SetNTPServerGlowState = GlowBehavior.GlowState.OK;

            // Overwrites Server with the device's value and replaces Status with the read's own
            // message.
            await GetNTPServerAsync();
          }
          else
          {
            Status = "RRU4Configurator: SetNTPServer: " + Helper.TranslateResultFlag.Translate(result.ResultFlag);
            SetNTPServerGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = "RRU4Configurator: SetNTPServer: " + Resources.Timeout;
          SetNTPServerGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = "RRU4Configurator: SetNTPServer: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
        SetNTPServerGlowState = GlowBehavior.GlowState.Error;
      }
    }

    /// <summary>
    /// Requests the NTP interval with GetConfig and parses the reply's Interval text as an unsigned
    /// 32-bit number.
    /// </summary>
    private async Task GetNTPIntervalAsync()
    {
      // Shadows the field; it stays 0 unless parsing succeeds.
      uint _interval = default;
      byte[] yData;

      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);
          await xmlWriter.WriteStartElementAsync(null, "NTP", null);
          await xmlWriter.WriteStartElementAsync(null, "Interval", null);
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndDocumentAsync();
          await xmlWriter.FlushAsync();
        }
        await memoryStream.FlushAsync();
        yData = memoryStream.ToArray();
      }

      ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.GetConfig, yData);

      if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            if ((result.ResultData?.Length ?? 0) > 0)
            {
              try
              {
                XmlDocument xmlDocument = new XmlDocument();
                using (MemoryStream memoryStream = new MemoryStream(result.ResultData))
                {
                  xmlDocument.Load(memoryStream);

                  // Missing nodes give null text and text like "abc" or "-5" fails to parse; each
                  // case sets _interval to 0 and reports InvalidData.
                  if (UInt32.TryParse(
                    xmlDocument.SelectSingleNode("RRU4Configuration")?.SelectSingleNode("NTP")?.SelectSingleNode("Interval")?.InnerText,
                    out _interval))
                  {
                    Status = "RRU4Configurator: GetNTPInterval: " + Resources.Successful;
                    GetNTPIntervalGlowState = GlowBehavior.GlowState.OK;
                  }
                  else
                  {
                    Status = "RRU4Configurator: GetNTPInterval: " + Resources.InvalidData;
                    GetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
                  }
                }
              }
              catch (Exception ex)
              {
                Status = "RRU4Configurator: GetNTPInterval: " + ex.Message;
                GetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
              }
            }
            else
            {
              Status = "RRU4Configurator: GetNTPInterval: " + Resources.NoData;
              GetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
            }
          }
          else
          {
            Status = "RRU4Configurator: GetNTPInterval: " + Helper.TranslateResultFlag.Translate(result.ResultFlag);
            GetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = "RRU4Configurator: GetNTPInterval: " + Resources.Timeout;
          GetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = "RRU4Configurator: GetNTPInterval: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
        GetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
      }

      // Any failure therefore shows 0 rather than leaving the earlier value.
      Interval = _interval;
    }

    /// <summary>
    /// Writes the stored interval as NTP/Interval through SetConfig and re-reads it when the device
    /// accepts it.
    /// </summary>
    private async Task SetNTPIntervalAsync()
    {
      byte[] yData;

      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);
          await xmlWriter.WriteStartElementAsync(null, "NTP", null);
          // Formats the non-nullable field as decimal digits, so a cleared entry is sent as "0".
          await xmlWriter.WriteElementStringAsync(null, "Interval", null, _interval.ToString());
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.FlushAsync();
        }
        await memoryStream.FlushAsync();
        yData = memoryStream.ToArray();
      }

      ReaderFunctions.AppResultClass result = await ReaderFunctions.RRU4ConfiguratorTask(
        ReaderFunctions.EnumRRU4Configurator.SetConfig, yData);

      if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
          {
            Status = "RRU4Configurator: SetNTPInterval: " + Resources.Successful;
            SetNTPIntervalGlowState = GlowBehavior.GlowState.OK;

            // Reads back the stored interval and replaces this action's Status message with the
            // read's result.
            await GetNTPIntervalAsync();
          }
          else
          {
            Status = "RRU4Configurator: SetNTPInterval: " + Helper.TranslateResultFlag.Translate(result.ResultFlag);
            SetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = "RRU4Configurator: SetNTPInterval: " + Resources.Timeout;
          SetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = "RRU4Configurator: SetNTPInterval: " + Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
        SetNTPIntervalGlowState = GlowBehavior.GlowState.Error;
      }
    }

    #endregion

    #region public functions

    /// <summary>
    /// Asks the Caliburn conductor to close the dialog through TryClose.
    /// </summary>
    public void CloseDialog()
    {
      TryClose();
    }

    #endregion

    #region inherited functions

    /// <summary>
    /// Loads all three values when the dialog is activated, with IsBusy set for the whole sequence.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      IsBusy = true;

      // Awaited one at a time, so the requests never overlap and Status ends with the interval
      // read's message.
      await GetTimeAsync();
      await GetNTPServerAsync();
      await GetNTPIntervalAsync();

      IsBusy = false;
    }

    #endregion
  }
}
