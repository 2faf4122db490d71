/*
 * Shows the PC clock next to the reader's clock and lets the user write the PC time or a
 * hand-edited time to the reader, and read or write the reader's time zone. Each public action
 * sets IsBusy, awaits a private task that talks to the reader, then reads the reader back so the
 * shown values match what the reader now holds. When the reader has a Linux module, time goes
 * through RRU4ConfiguratorTask as four little-endian bytes; otherwise it goes through
 * ReaderFunctions. The time zone always travels as XML through the configurator. Each outcome is
 * reported through Status and a glow state per button, and a half-second timer refreshes the PC
 * clock while the dialog is open.
 */
using Caliburn.Micro;
using Effects;
using Helper;
using RRU4DotNet;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Properties;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Data;
using System.Xml;
using static ReaderFunctionsClass.ReaderFunctions;
using static RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler;

namespace ReaderStartV3.ViewModels
{
  /// <summary>
  /// NonShared makes MEF build a new instance for each import, so every dialog gets its own timer,
  /// reader values and glow states.
  /// </summary>
  [Export(typeof(WindowDateTimeSettingsViewModel))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  internal class WindowDateTimeSettingsViewModel : DialogViewModel
  {
    /// <summary>
    /// Created without a SynchronizingObject, so Elapsed is raised on a thread-pool thread rather
    /// than the UI thread.
    /// </summary>
    private readonly System.Timers.Timer _systemDateTimeTimer = new System.Timers.Timer();

    private bool _isBusy = false;
    /// <summary>
    /// Both reader fields start null and stay null until a read succeeds or the user enters values;
    /// CanSetAdjustedDateTime needs both.
    /// </summary>
    private DateTime? _readerDate;
    private TimeSpan? _readerTime;
    private string _status;
    private readonly CollectionViewSource _timeZonesCollectionViewSource;
    private TimeZoneClass _timeZone;
    /// <summary>
    /// Holds the zone string sent to and read from the reader; it can be set while _timeZone is
    /// null, when the reader reports a value not matched to a list entry.
    /// </summary>
    private string _timeZoneValue;
    /// <summary>
    /// One glow state per action button; each stays None until its action first runs, then becomes
    /// OK or Error.
    /// </summary>
    private GlowBehavior.GlowState _setPCDateTimeGlowState = GlowBehavior.GlowState.None,
      _getReaderDateTimeGlowState = GlowBehavior.GlowState.None, _setAdjustedDateTimeGlowState = GlowBehavior.GlowState.None,
      _getTimeZoneGlowState = GlowBehavior.GlowState.None, _setTimeZoneGlowState = GlowBehavior.GlowState.None;
    private DateTime _systemDate;
    private TimeSpan _systemTime;

    [ImportingConstructor]
    public WindowDateTimeSettingsViewModel(IGlobalReader globalReader)
    {
      GlobalReader = globalReader;
      // Wraps the static zone list in a view grouped by each entry's Area property, so the picker
      // shows zones under area headers.
      _timeZonesCollectionViewSource = new CollectionViewSource { Source = TimeZoneClass.TimeZones };
      TimeZonesView.GroupDescriptions.Add(new PropertyGroupDescription("Area"));
    }

    /// <summary>
    /// Runs every 500 ms once activated and splits one DateTime.Now reading into date and
    /// time-of-day, so the two shown parts always come from the same instant.
    /// </summary>
    private void OnSystemDateTimeTimerElapsed(object sender, ElapsedEventArgs args)
    {
      var now = DateTime.Now;
      SystemDate = now;
      SystemTime = now.TimeOfDay;
    }

    public IGlobalReader GlobalReader { get; }
    public bool IsBusy { get { return _isBusy; } set { if (_isBusy != value) { _isBusy = value; NotifyOfPropertyChange(); } } }

    public DateTime? ReaderDate
    {
      get { return _readerDate; }
      set
      {
        _readerDate = value;
        NotifyOfPropertyChange();
        // Caliburn.Micro treats CanSetAdjustedDateTime as the guard of SetAdjustedDateTime, so
        // this notification re-enables or disables that button as the date changes.
        NotifyOfPropertyChange(() => CanSetAdjustedDateTime);
      }
    }

    public TimeSpan? ReaderTime
    {
      get { return _readerTime; }
      set
      {
        _readerTime = value;
        NotifyOfPropertyChange();
        NotifyOfPropertyChange(() => CanSetAdjustedDateTime);
      }
    }

    public DateTime SystemDate { get { return _systemDate; } set { _systemDate = value; NotifyOfPropertyChange(); } }
    public TimeSpan SystemTime { get { return _systemTime; } set { _systemTime = value; NotifyOfPropertyChange(); } }

    public ICollectionView TimeZonesView => _timeZonesCollectionViewSource.View;

    public TimeZoneClass TimeZone
    {
      get { return _timeZone; }
      set
      {
        _timeZone = value;
        // Copies the picked entry's Value so SetTimeZoneTask sends the selected zone; clearing the
        // selection also clears the value.
        _timeZoneValue = _timeZone?.Value;
        NotifyOfPropertyChange();
        NotifyOfPropertyChange(() => TimeZoneValue);
      }
    }

    public string TimeZoneValue
    {
      get { return _timeZoneValue; }
      set
      {
        // An equal value is ignored, so reading back the zone just written keeps the picked entry.
        // A different value drops the entry so the picker and the string never disagree.
        if (_timeZoneValue != value)
        {
          _timeZoneValue = value;
          _timeZone = null;
          NotifyOfPropertyChange();
          NotifyOfPropertyChange(() => TimeZone);
        }
      }
    }

    public string Status { get { return _status; } set { if (_status != value) { _status = value; NotifyOfPropertyChange(); } } }

    public GlowBehavior.GlowState SetPCDateTimeGlowState
    {
      get { return _setPCDateTimeGlowState; }
      set { _setPCDateTimeGlowState = value; NotifyOfPropertyChange(); }
    }

    public GlowBehavior.GlowState GetReaderDateTimeGlowState
    {
      get { return _getReaderDateTimeGlowState; }
      set { _getReaderDateTimeGlowState = value; NotifyOfPropertyChange(); }
    }

    public GlowBehavior.GlowState SetAdjustedDateTimeGlowState
    {
      get { return _setAdjustedDateTimeGlowState; }
      set { _setAdjustedDateTimeGlowState = value; NotifyOfPropertyChange(); }
    }

    public GlowBehavior.GlowState GetTimeZoneGlowState
    {
      get { return _getTimeZoneGlowState; }
      set { _getTimeZoneGlowState = value; NotifyOfPropertyChange(); }
    }

    public GlowBehavior.GlowState SetTimeZoneGlowState
    {
      get { return _setTimeZoneGlowState; }
      set { _setTimeZoneGlowState = value; NotifyOfPropertyChange(); }
    }

    /// <summary>
    /// Sends the current UTC time as seconds since 1970 with systemTime true, so the result lights
    /// the PC button. It then reads the reader back whatever the write's outcome.
    /// </summary>
    public async void SetPCDateTime()
    {
      IsBusy = true;
      var time = HelperClass.GetTimeInSecondsSince1970(DateTime.Now.ToUniversalTime());
      await SetTimeTask(time: time, systemTime: true);
      await GetReaderDateTimeTask();
      IsBusy = false;
    }

    public async void GetReaderDateTime()
    {
      IsBusy = true;
      await GetReaderDateTimeTask();
      IsBusy = false;
    }

    /// <summary>
    /// Guard for SetAdjustedDateTime: it needs both parts and a date within 1970 to 2037. The upper
    /// bound keeps the seconds count inside the positive range of the int that SetTimeTask takes.
    /// </summary>
    public bool CanSetAdjustedDateTime => _readerDate.HasValue && _readerTime.HasValue && _readerDate >= new DateTime(1970, 1, 1) && _readerDate <= new DateTime(2037, 12, 31);

    public async void SetAdjustedDateTime()
    {
      IsBusy = true;
      // The edited date and time are taken as local time and made UTC before counting seconds. For
      // example, 12:00 entered on a UTC+1 machine is sent as the count for 11:00 UTC.
      var dateTime = _readerDate.Value.Date + _readerTime.Value;
      var time = HelperClass.GetTimeInSecondsSince1970(dateTime.ToUniversalTime());
      await SetTimeTask(time: time, systemTime: false);
      await GetReaderDateTimeTask();
      IsBusy = false;
    }

    public async void GetTimeZone()
    {
      IsBusy = true;
      await GetTimeZoneTask();
      IsBusy = false;
    }

    /// <summary>
    /// The zone is written first and then read back, so a value the reader rejected or changed
    /// shows up in the picker.
    /// </summary>
    public async void SetTimeZone()
    {
      IsBusy = true;
      await SetTimeZoneTask();
      await GetTimeZoneTask();
      IsBusy = false;
    }

    /// <summary>
    /// On success the seconds are turned into local time and split into ReaderDate and ReaderTime.
    /// On failure the old values stay and only the glow turns Error. Status is overwritten either
    /// way, which replaces the message from a preceding write.
    /// </summary>
    private async Task GetReaderDateTimeTask()
    {
      var (success, time, status) = await GetTimeTask();

      if (success)
      {
        var dateTime = HelperClass.GetDateTimeSince1970(time).ToLocalTime();
        ReaderDate = dateTime.Date;
        ReaderTime = dateTime.TimeOfDay;
        GetReaderDateTimeGlowState = GlowBehavior.GlowState.OK;
      }
      else
        GetReaderDateTimeGlowState = GlowBehavior.GlowState.Error;

      Status = status;
    }

    /// <summary>
    /// Returns a flag, the raw seconds and a status text; time stays 0 whenever success is false.
    /// </summary>
    private async Task<(bool success, uint time, string status)> GetTimeTask()
    {
      uint time = 0;

      bool success;
      string status;
      if (GlobalReader.HasLinuxModule)
      {
        // GetTime sends no payload; the reply carries the seconds as little-endian bytes.
        var result = await RRU4ConfiguratorTask(EnumRRU4Configurator.GetTime, null);

        if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
        {
          if (!result.Timeout)
          {
            if (result.ResultFlag == tResultFlag.NOERROR)
            {
              // At least four bytes are required, and bytes after the fourth are ignored; a
              // shorter or null reply counts as NoData.
              if (result.ResultData?.Length > 3)
              {
                // Little-endian assembly: bytes 0x00, 0x01, 0x00, 0x00 give 256, and 0x78, 0x56,
                // 0x34, 0x12 give 0x12345678.
                time = result.ResultData[0] |
                  ((uint)result.ResultData[1] << 8) |
                  ((uint)result.ResultData[2] << 16) |
                  ((uint)result.ResultData[3] << 24);
                status = $"RRU4Configurator: GetTime: {Resources.Successful}";
                success = true;
              }
              else
              {
                status = $"RRU4Configurator: GetTime: {Resources.NoData}";
                success = false;
              }
            }
            else
            {
              status = $"RRU4Configurator: GetTime: {Helper.TranslateResultFlag.Translate(result.ResultFlag)}";
              success = false;
            }
          }
          else
          {
            status = $"RRU4Configurator: GetTime: {Resources.Timeout}";
            success = false;
          }
        }
        else
        {
          status = $"RRU4Configurator: GetTime: {Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
          success = false;
        }
      }
      else
      {
        // This path checks the error code and the timeout, then reads Seconds directly; it has no
        // result-flag check.
        var result = await ReaderFunctionsClass.ReaderFunctions.GetTimeTask();

        if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
        {
          if (!result.Timeout)
          {
            time = result.ResultData.Seconds;
            status = $"GetTime: {Resources.Successful}";
            success = true;
          }
          else
          {
            status = $"GetTime: {Resources.Timeout}";
            success = false;
          }
        }
        else
        {
          status = $"GetTime: {Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
          success = false;
        }
      }

      return (success, time, status);
    }

    /// <summary>
    /// Asks for the zone by sending an empty TimeZone element inside RRU4Configuration, then reads
    /// the same path from the reply. Any failure leaves the shown value null.
    /// </summary>
    private async Task GetTimeZoneTask()
    {
      string timeZoneValue = null;

      var data = new byte[] { };
      using (var memoryStream = new MemoryStream())
      {
        using (var xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);
          await xmlWriter.WriteStartElementAsync(null, "TimeZone", null);
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.WriteEndElementAsync();
          // WriteEndDocumentAsync would close any element still open; here both elements are
          // already closed.
          await xmlWriter.WriteEndDocumentAsync();
          await xmlWriter.FlushAsync();
        }
        await memoryStream.FlushAsync();
        // The array is taken after the writer is disposed, so all of its buffered output is
        // already in the stream.
        data = memoryStream.ToArray();
      }

      var result = await RRU4ConfiguratorTask(EnumRRU4Configurator.GetConfig, data);

      if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == tResultFlag.NOERROR)
          {
            if (result.ResultData?.Length > 0)
            {
              try
              {
                using (var memoryStream = new MemoryStream(result.ResultData))
                {
                  var xmlDocument = new XmlDocument();
                  xmlDocument.Load(memoryStream);
                  // Absolute path from the document root; if the reply has no such node the value
                  // becomes null, but the read still counts as successful.
                  timeZoneValue = xmlDocument.SelectSingleNode("RRU4Configuration/TimeZone")?.InnerText;
                }
                Status = $"RRU4Configurator: GetTimeZone: {Resources.Successful}";
                GetTimeZoneGlowState = GlowBehavior.GlowState.OK;
              }
              catch (Exception ex)
              {
                Status = $"RRU4Configurator: GetTimeZone: {ex.Message}";
                GetTimeZoneGlowState = GlowBehavior.GlowState.Error;
              }
            }
            else
            {
              Status = $"RRU4Configurator: GetTimeZone: {Resources.NoData}";
              GetTimeZoneGlowState = GlowBehavior.GlowState.Error;
            }
          }
          else
          {
            Status = $"RRU4Configurator: GetTimeZone: {Helper.TranslateResultFlag.Translate(result.ResultFlag)}";
            GetTimeZoneGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = $"RRU4Configurator: GetTimeZone: {Resources.Timeout}";
          GetTimeZoneGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = $"RRU4Configurator: GetTimeZone: {Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
        GetTimeZoneGlowState = GlowBehavior.GlowState.Error;
      }

      // Runs on every outcome, so a failed read sets the value to null; through the setter this
      // also drops the picked zone when a value was shown.
      TimeZoneValue = timeZoneValue;
    }

    /// <summary>
    /// Sends _timeZoneValue as the text of RRU4Configuration/TimeZone through SetConfig. Disposing
    /// the writer completes the document without an explicit end-document call. It does not read
    /// back; SetTimeZone does that afterwards.
    /// </summary>
    private async Task SetTimeZoneTask()
    {
      var data = new byte[] { };
      using (var memoryStream = new MemoryStream())
      {
        using (var xmlWriter = XmlWriter.Create(memoryStream, App.XmlWriterSettingsReader))
        {
          await xmlWriter.WriteStartElementAsync(null, "RRU4Configuration", null);
          await xmlWriter.WriteElementStringAsync(null, "TimeZone", null, _timeZoneValue);
          await xmlWriter.WriteEndElementAsync();
          await xmlWriter.FlushAsync();
        }
        await memoryStream.FlushAsync();
        data = memoryStream.ToArray();
      }

      var result = await RRU4ConfiguratorTask(EnumRRU4Configurator.SetConfig, data);

      if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == tResultFlag.NOERROR)
          {
            Status = $"RRU4Configurator: SetTimeZone: {Resources.Successful}";
            SetTimeZoneGlowState = GlowBehavior.GlowState.OK;
          }
          else
          {
            Status = $"RRU4Configurator: SetTimeZone: {Helper.TranslateResultFlag.Translate(result.ResultFlag)}";
            SetTimeZoneGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = $"RRU4Configurator: SetTimeZone: {Resources.Timeout}";
          SetTimeZoneGlowState = GlowBehavior.GlowState.Error;
        }
      }
      else
      {
        Status = $"RRU4Configurator: SetTimeZone: {Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
        SetTimeZoneGlowState = GlowBehavior.GlowState.Error;
      }
    }

    /// <summary>
    /// The systemTime flag only picks which glow state shows the outcome: the PC button when true,
    /// the adjusted-time button when false.
    /// </summary>
    private async Task SetTimeTask(int time, bool systemTime)
    {
      if (GlobalReader.HasLinuxModule)
      {
        // Splits the seconds into little-endian bytes, the same order GetTimeTask rebuilds. For
        // example, 0x12345678 becomes 0x78, 0x56, 0x34, 0x12.
        var data = new byte[4];
        data[0] = (byte)time;
        data[1] = (byte)(time >> 8);
        data[2] = (byte)(time >> 16);
        data[3] = (byte)(time >> 24);
        var result = await RRU4ConfiguratorTask(EnumRRU4Configurator.SetTime, data);

        if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
        {
          if (!result.Timeout)
          {
            if (result.ResultFlag == tResultFlag.NOERROR)
            {
              Status = $"RRU4Configurator: SetTime: {Resources.Successful}";
              if (systemTime)
                SetPCDateTimeGlowState = GlowBehavior.GlowState.OK;
              else
                SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.OK;
              // Only the Linux-module path reads back here on success; both public callers then
              // read the time once more.
              await GetReaderDateTimeTask();
            }
            else
            {
              Status = $"RRU4Configurator: SetTime: {Helper.TranslateResultFlag.Translate(result.ResultFlag)}";
              if (systemTime)
                SetPCDateTimeGlowState = GlowBehavior.GlowState.Error;
              else
                SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.Error;
            }
          }
          else
          {
            Status = $"RRU4Configurator: SetTime: {Resources.Timeout}";
            if (systemTime)
              SetPCDateTimeGlowState = GlowBehavior.GlowState.Error;
            else
              SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = $"RRU4Configurator: SetTime: {Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
          if (systemTime)
            SetPCDateTimeGlowState = GlowBehavior.GlowState.Error;
          else
            SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.Error;
        }

      }
      else
      {
        // On this path the result flag comes inside ResultData rather than on the result itself.
        var result = await ReaderFunctionsClass.ReaderFunctions.SetTimeTask(time);

        if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
        {
          if (!result.Timeout)
          {
            if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
            {
              Status = $"SetTime: {Resources.Successful}";
              if (systemTime)
                SetPCDateTimeGlowState = GlowBehavior.GlowState.OK;
              else
                SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.OK;
            }
            else
            {
              Status = $"SetTime: {Helper.TranslateResultFlag.Translate(result.ResultData.ResultFlag)}";
              if (systemTime)
                SetPCDateTimeGlowState = GlowBehavior.GlowState.Error;
              else
                SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.Error;
            }
          }
          else
          {
            Status = $"SetTime: {Resources.Timeout}";
            if (systemTime)
              SetPCDateTimeGlowState = GlowBehavior.GlowState.Error;
            else
              SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.Error;
          }
        }
        else
        {
          Status = $"SetTime: {Helper.TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}";
          if (systemTime)
            SetPCDateTimeGlowState = GlowBehavior.GlowState.Error;
          else
            SetAdjustedDateTimeGlowState = GlowBehavior.GlowState.Error;
        }
      }
    }

    /// <summary>
    /// Stops the PC clock before closing; the Elapsed handler itself is removed in
    /// OnDeactivateAsync.
    /// </summary>
    public void CloseDialog()
    {
      _systemDateTimeTimer.Stop();
      TryClose();
    }

    /// <summary>
    /// Each activation sets the interval, subscribes and starts the timer, matched by the
    /// unsubscribe on deactivation so handlers do not pile up. The reader is read only when
    /// connected, and the zone only with a Linux module, since the zone uses the configurator.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      await base.OnActivateAsync(cancellationToken);

      _systemDateTimeTimer.Interval = 500;
      _systemDateTimeTimer.Elapsed += OnSystemDateTimeTimerElapsed;
      _systemDateTimeTimer.Start();

      if (GlobalReader.IsConnected)
      {
        IsBusy = true;
        await GetReaderDateTimeTask();
        if (GlobalReader.HasLinuxModule)
          await GetTimeZoneTask();
        IsBusy = false;
      }
    }

    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
      // Removes the handler added in OnActivateAsync, so a later activation subscribes it only
      // once.
      _systemDateTimeTimer.Elapsed -= OnSystemDateTimeTimerElapsed;

      return base.OnDeactivateAsync(close, cancellationToken);
    }
  }
}
