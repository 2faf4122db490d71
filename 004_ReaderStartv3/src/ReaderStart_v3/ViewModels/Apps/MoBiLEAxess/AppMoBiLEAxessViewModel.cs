/*
 * Backs a screen that edits a list of devices, each with an id, a color and a time, and shows text
 * received over a TCP connection. Device settings travel as one XML shape. GetConfigTask asks the
 * reader for it through MoBiLEAxessTask and parses it into Devices, and SetConfigTask writes
 * Devices back in the same shape. Import and export do the same with a file the user picks. The
 * first list entry is a default device that is built in place and cannot be deleted. SelectedIndex
 * and the activate, start and stop hooks all go through SelectedIndexChangedTask, which stops the
 * listener and reloads the settings; the listener loop runs on a worker thread and ends when it
 * sees TaskCancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Caliburn.Micro;
using Microsoft.Win32;
using ReaderHelperClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;
using static Effects.GlowBehavior;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels.Apps.MoBiLEAxess
{
  [Export(typeof(AppMoBiLEAxessViewModel))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  internal class AppMoBiLEAxessViewModel : AppClass
  {
    /// <summary>
    /// These three services are injected by the constructor: status messages go to the event
    /// aggregator, the reader address comes from the settings, and dialogs open through the dialog
    /// manager.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;
    private readonly ApplicationSettings _applicationSettings;
    private readonly IDialogManager _dialogManager;
    /// <summary>
    /// Holds the selected tab. Index 0 reloads the device settings when it is entered, and leaving
    /// index 1 stops the listener.
    /// </summary>
    private int _selectedIndex;
    private BindableCollection<DeviceClass> _devices;
    private DeviceClass _device;
    /// <summary>
    /// _taskBusy is true while the listener worker runs. StartListener clears it, and
    /// StopListenerTask waits on that.
    /// </summary>
    private bool _taskBusy;
    /// <summary>
    /// The listener loop reads this flag on every turn, so setting it is how the loop is asked to
    /// end.
    /// </summary>
    private bool _taskCancelled;
    /// <summary>
    /// Each glow state marks a button: None is plain, Hint means an action is suggested, and Error
    /// means it last failed.
    /// </summary>
    private GlowState _getConfigGlowState;
    private GlowState _setConfigGlowState;
    private GlowState _addDeviceGlowState;
    private GlowState _editDeviceGlowState;
    private GlowState _deleteDeviceGlowState;
    private GlowState _importConfigGlowState;
    private GlowState _exportConfigGlowState;
    private GlowState _startListenerGlowState;
    private GlowState _stopListenerGlowState;
    private GlowState _clearListenerGlowState;
    /// <summary>
    /// The TCP port the listener connects to on the reader address from the settings.
    /// </summary>
    private readonly int _port = 12345;
    private static readonly string _logPath = Path.Combine(GlobalStrings.Paths.Root, "moBiLEapp.log");
    private static readonly DateTime _unixTime = new(2000, 1, 1, 0, 0, 0);
    
    /// <summary>
    /// The setter calls SelectedIndexChanged before it stores the new value, so the background task
    /// gets both the old and the new index. For example, going from 1 to 0 stops the listener and
    /// then reloads the settings.
    /// </summary>
    public int SelectedIndex
    {
      get => _selectedIndex;
      set
      {
        SelectedIndexChanged(_selectedIndex, value);
        _selectedIndex = value;
        NotifyOfPropertyChange();
      }
    }

    public BindableCollection<DeviceClass> Devices
    {
      get => _devices;
      private set
      {
        _devices = value;
        NotifyOfPropertyChange();
      }
    }

    public DeviceClass Device
    {
      get => _device;
      set
      {
        _device = value;
        NotifyOfPropertyChange();
        NotifyOfPropertyChange(() => CanEditDevice);
        NotifyOfPropertyChange(() => CanDeleteDevice);
      }
    }

    /// <summary>
    /// Notifies only on a real change and re-evaluates both listener commands, because they depend
    /// on this flag.
    /// </summary>
    public bool TaskBusy
    {
      get => _taskBusy;
      set
      {
        if (_taskBusy != value)
        {
          _taskBusy = value;
          NotifyOfPropertyChange();
          NotifyOfPropertyChange(() => CanStartListener);
          NotifyOfPropertyChange(() => CanStopListener);
        }
      }
    }

    /// <summary>
    /// Re-evaluates CanStopListener so the stop button turns off as soon as a stop is requested.
    /// </summary>
    public bool TaskCancelled
    {
      get => _taskCancelled;
      set
      {
        if (_taskCancelled != value)
        {
          _taskCancelled = value;
          NotifyOfPropertyChange();
          NotifyOfPropertyChange(() => CanStopListener);
        }
      }
    }

    /// <summary>
    /// Start is enabled only while no listener worker is running.
    /// </summary>
    public bool CanStartListener => !_taskBusy;

    /// <summary>
    /// Stop is enabled only while the worker runs and has not yet been asked to stop, so a second
    /// stop click is not possible.
    /// </summary>
    public bool CanStopListener => _taskBusy && !_taskCancelled;

    public GlowState GetConfigGlowState
    {
      get => _getConfigGlowState;
      set
      {
        _getConfigGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState SetConfigGlowState
    {
      get => _setConfigGlowState;
      set
      {
        _setConfigGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState AddDeviceGlowState
    {
      get => _addDeviceGlowState;
      set
      {
        _addDeviceGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState EditDeviceGlowState
    {
      get => _editDeviceGlowState;
      set
      {
        _editDeviceGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState DeleteDeviceGlowState
    {
      get => _deleteDeviceGlowState;
      set
      {
        _deleteDeviceGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState ImportConfigGlowState
    {
      get => _importConfigGlowState;
      set
      {
        _importConfigGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState ExportConfigGlowState
    {
      get => _exportConfigGlowState;
      set
      {
        _exportConfigGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState StartListenerGlowState
    {
      get => _startListenerGlowState;
      set
      {
        _startListenerGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState StopListenerGlowState
    {
      get => _stopListenerGlowState;
      set
      {
        _stopListenerGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    public GlowState ClearListenerGlowState
    {
      get => _clearListenerGlowState;
      set
      {
        _clearListenerGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    /// <summary>
    /// Received messages, newest first. Items are added only on the UI thread.
    /// </summary>
    public BindableCollection<ListenerDataClass> ListenerData { get; } = new BindableCollection<ListenerDataClass>();

    [ImportingConstructor]
    public AppMoBiLEAxessViewModel(IEventAggregator eventAggregator, ApplicationSettings applicationSettings, IDialogManager dialogManager)
    {
      _eventAggregator = eventAggregator;
      _applicationSettings = applicationSettings;
      _dialogManager = dialogManager;
      _devices = new BindableCollection<DeviceClass>();
    }

    /// <summary>
    /// IsBusy brackets the reload so the view can show progress.
    /// </summary>
    public async Task GetConfig()
    {
      IsBusy = true;
      await GetConfigTask();
      IsBusy = false;
    }
    
    /// <summary>
    /// Reads the settings back right after writing them, so the list shows what the reader now
    /// holds.
    /// </summary>
    public async void SetConfig()
    {
      IsBusy = true;
      await SetConfigTask();
      await GetConfigTask();
      IsBusy = false;
    }

    /// <summary>
    /// A new device starts with an empty id, color 0 and time 0. It joins the list only when the
    /// dialog returns true, and the SetConfig hint marks that the change has not been sent yet.
    /// </summary>
    public async void AddDevice()
    {
      DeviceClass device = new(string.Empty, 0u, 0, false);
      MoBiLEAxessAddEditDeleteDeviceViewModel viewModel = new(device, EnumAddEditDelete.Add);
      bool result = await _dialogManager.ShowDialogAsync<bool>(viewModel);

      if (result)
      {
        Devices.Add(device);
        AddDeviceGlowState = GlowState.None;
        SetConfigGlowState = GlowState.Hint;
      }
    }

    public bool CanEditDevice => _device != null;

    /// <summary>
    /// The dialog edits a copy, so cancelling leaves the selected item unchanged. On confirm the
    /// values are copied back, except that the id of the default device is kept.
    /// </summary>
    public async void EditDevice()
    {
      DeviceClass device = new(_device.Id, _device.ColorValue, _device.Time, _device.IsDefault);
      MoBiLEAxessAddEditDeleteDeviceViewModel viewModel = new(device, EnumAddEditDelete.Edit);
      bool result = await _dialogManager.ShowDialogAsync<bool>(viewModel);

      if (result)
      {
        if (!_device.IsDefault)
        {
          _device.Id = device.Id;
        }

        _device.Time = device.Time;
        _device.ColorValue = device.ColorValue;
        EditDeviceGlowState = GlowState.None;
        SetConfigGlowState = GlowState.Hint;
      }
    }

    /// <summary>
    /// False when nothing is selected and when the default entry is selected.
    /// </summary>
    public bool CanDeleteDevice => _device is { IsDefault: false };

    /// <summary>
    /// Unlike edit, the dialog gets the live selected item, and the item is removed from the list
    /// only on confirm.
    /// </summary>
    public async void DeleteDevice()
    {
      MoBiLEAxessAddEditDeleteDeviceViewModel viewModel = new(_device, EnumAddEditDelete.Delete);
      bool result = await _dialogManager.ShowDialogAsync<bool>(viewModel);

      if (result)
      {
        Devices.Remove(_device);
        DeleteDeviceGlowState = GlowState.None;
        SetConfigGlowState = GlowState.Hint;
      }
    }

    public async Task ImportConfig()
    {
      IsBusy = true;
      await ImportConfigTask();
      IsBusy = false;
    }
    
    public async void ExportConfig()
    {
      IsBusy = true;
      await ExportConfigTask();
      IsBusy = false;
    }

    /// <summary>
    /// Task.Run keeps the blocking socket loop off the UI thread. TaskBusy is cleared only after
    /// the loop returns, and StopListenerTask waits on that.
    /// </summary>
    public async void StartListener()
    {
      TaskBusy = true;
      TaskCancelled = false;

      await Task.Run(() =>
      {
        StartListenerGlowState = GlowState.None;
        _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": " + Resources.Listener + ": " + Resources.Start,
          Classes.EnumMessageType.Info));
        StartListenerTask();
        StopListenerGlowState = GlowState.None;
        _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": " + Resources.Listener + ": " + Resources.Stop,
          Classes.EnumMessageType.Info));
      });

      TaskBusy = false;
    }

    /// <summary>
    /// Only raises the flag. The loop notices it within one poll interval of about 100 ms and then
    /// ends.
    /// </summary>
    public void StopListener()
    {
      TaskCancelled = true;
    }

    public void ClearListener()
    {
      ListenerData.Clear();
      ClearListenerGlowState = GlowState.None;
    }
    
    /// <summary>
    /// Tries Clipboard.SetText up to 10 times with 100 ms between tries, because the call throws
    /// while another process holds the clipboard. Only the last error message is published, and
    /// only if every try failed.
    /// </summary>
    public async void CopySelectedData(ListenerDataClass listenerData)
    {
      if (listenerData != null)
      {
        bool done = false;
        string ex = null;

        for (int i = 0; i < 10 && !done; i++)
        {
          try
          {
            Clipboard.SetText(listenerData.Data);
            done = true;
          }
          catch (Exception x)
          {
            ex = x.Message;
            await Task.Delay(100);
          }
        }

        if (ex != null && !done)
        {
          await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(ex, Classes.EnumMessageType.Error));
        }
      }
    }

    /// <summary>
    /// Runs the work without waiting, so the property setter returns at once.
    /// </summary>
    private void SelectedIndexChanged(int oldSelectedIndex, int newSelectedIndex)
    {
      Task.Run(() => SelectedIndexChangedTask(oldSelectedIndex, newSelectedIndex));
    }

    /// <summary>
    /// Does nothing unless the app is alive. An index of -1 means no tab, so passing -1 as the old
    /// index skips the stop and passing -1 as the new index skips the reload.
    /// </summary>
    private async Task SelectedIndexChangedTask(int oldSelectedIndex, int newSelectedIndex)
    {
      if (IsAlive == true)
      {
        if (oldSelectedIndex == 1)
        {
          await StopListenerTask();
        }
      
        if (newSelectedIndex == 0)
        {
          IsBusy = true;
          await GetConfigTask();
          IsBusy = false;
        }
      }
    }
    
    /// <summary>
    /// The result is checked in order: reader error code, then timeout, then result flag. Each
    /// failure publishes its own status error and sets the glow to Error. Devices is replaced at
    /// the end in every case, so any failure before parsing leaves an empty list, and a parse
    /// exception leaves whatever entries were read before it.
    /// </summary>
    private async Task GetConfigTask()
    {
      BindableCollection<DeviceClass> devices = new();
      AppResultClass result =
        await MoBiLEAxessTask(EnumMoBiLEAxess.GetConfig, null, -1, -1);

      if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
      {
        if (!result.Timeout)
        {
          if (result.ResultFlag == tResultFlag.NOERROR)
          {
            try
            {
              if (result.ResultData != null)
              {
                using MemoryStream stream = new(result.ResultData);
                XmlDocument doc = new();
                doc.Load(stream);
                // The default device sits at the path moBiLEappConfiguration/Default/Device.
                XmlNode node = doc.SelectSingleNode(Strings.moBiLEappConfiguration + "/" + Strings.Default + "/" + Strings.Device);
                // Built with Defaults first, so a missing or unparsable Color or Time keeps 0xFF
                // or 500.
                DeviceClass device = new("~~~ DEFAULT ~~~", Defaults.Color, Defaults.Time, true);

                if (node != null)
                {
                  // Color is plain hex digits without a prefix. For example, "FF8000" parses to
                  // 0xFF8000.
                  if (uint.TryParse(node.SelectSingleNode(Strings.Color)?.InnerText, NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture, out uint colorValue))
                  {
                    device.ColorValue = colorValue;
                  }

                  if (ushort.TryParse(node.SelectSingleNode(Strings.Time)?.InnerText, out ushort timeValue))
                  {
                    device.Time = timeValue;
                  }
                }

                devices.Add(device);
                node = doc.SelectSingleNode(Strings.moBiLEappConfiguration + "/" + Strings.Devices);

                if (node != null)
                {
                  // Each child of Devices becomes one entry. The ID text is hex bytes decoded as
                  // UTF-8, so "4142" becomes "AB".
                  foreach (XmlNode xmlNode in node.Cast<XmlNode>())
                  {
                    device = new DeviceClass(Encoding.UTF8.GetString((xmlNode.SelectSingleNode(Strings.ID)?.InnerText)
                      .HexToByteList().ToArray()), Defaults.Color, Defaults.Time);

                    if (uint.TryParse(xmlNode.SelectSingleNode(Strings.Color)?.InnerText, NumberStyles.HexNumber,
                          CultureInfo.InvariantCulture, out uint colorValue))
                    {
                      device.ColorValue = colorValue;
                    }

                    if (ushort.TryParse(xmlNode.SelectSingleNode(Strings.Time)?.InnerText, out ushort timeValue))
                    {
                      device.Time = timeValue;
                    }

                    devices.Add(device);
                  }
                }
              }

              await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                Name + ": GetConfig: " + Resources.Successful, Classes.EnumMessageType.Info));
              GetConfigGlowState = GlowState.None;
            }
            catch (Exception ex)
            {
              await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                Name + ": GetConfig: " + ex.Message, Classes.EnumMessageType.Error));
              GetConfigGlowState = GlowState.Error;
            }
          }
          else
          {
            string error = null;

            // The reader may send an error text with trailing NUL characters; these are trimmed
            // before the text is appended.
            if (result.ResultData is { Length: > 0 })
            {
              error = ": " + Encoding.UTF8.GetString(result.ResultData).TrimEnd((char)0x00);
            }

            await _eventAggregator.PublishOnCurrentThreadAsync(
              new StatusDataClass(Name + ": GetConfig: " + TranslateResultFlag.Translate(result.ResultFlag) + error,
                Classes.EnumMessageType.Error));
            GetConfigGlowState = GlowState.Error;
          }
        }
        else
        {
          await _eventAggregator.PublishOnCurrentThreadAsync(
            new StatusDataClass(Name + ": GetConfig: " + Resources.Timeout, Classes.EnumMessageType.Error));
          GetConfigGlowState = GlowState.Error;
        }
      }
      else
      {
        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetConfig: " +
          TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
        GetConfigGlowState = GlowState.Error;
      }

      Devices = devices;
    }
    
    /// <summary>
    /// Writes the XML shape that GetConfigTask reads. The default values come from the entry marked
    /// IsDefault, or from Defaults when there is no such entry. Colors are written as six hex
    /// digits, so 0xFF becomes "0000FF", and ids as UTF-8 bytes in two-digit hex, so "AB" becomes
    /// "4142".
    /// </summary>
    private async Task SetConfigTask()
    {
      using (MemoryStream stream = new())
      {
        using (XmlWriter writer = XmlWriter.Create(stream, App.XmlWriterSettingsReader))
        {
          await writer.WriteStartElementAsync(null, Strings.moBiLEappConfiguration, null);
          await writer.WriteStartElementAsync(null, Strings.Default, null);
          await writer.WriteStartElementAsync(null, Strings.Device, null);
          await writer.WriteElementStringAsync(null, Strings.Color,
            null, _devices.FirstOrDefault(c => c.IsDefault)?.ColorValue.ToString("X6") ?? Defaults.Color.ToString("X6"));
          await writer.WriteElementStringAsync(null, Strings.Time,
            null, _devices.FirstOrDefault(c => c.IsDefault)?.Time.ToString() ?? Defaults.Time.ToString());
          await writer.WriteEndElementAsync();
          await writer.WriteEndElementAsync();
          await writer.WriteStartElementAsync(null, Strings.Devices, null);
          
          // The default entry is written only under Default, so it is left out here.
          foreach (DeviceClass device in _devices.Where(c => !c.IsDefault))
          {
            await writer.WriteStartElementAsync(null, Strings.Device, null);
            await writer.WriteElementStringAsync(null, Strings.ID, null, string.Join(null,
              Encoding.UTF8.GetBytes(device.Id).Select(c => c.ToString("X2"))));
            await writer.WriteElementStringAsync(null, Strings.Color,
              null, device.ColorValue.ToString("X6"));
            await writer.WriteElementStringAsync(null, Strings.Time,
              null, device.Time.ToString());
            await writer.WriteEndElementAsync();
          }
          
          await writer.WriteEndElementAsync();
          await writer.WriteEndElementAsync();
          // The writer is flushed before the stream is read, so that ToArray holds the whole
          // document.
          await writer.FlushAsync();
        }

        await stream.FlushAsync();

        byte[] data = stream.ToArray();
        // The bytes go to the reader and are checked in the same order as in GetConfigTask: error
        // code, timeout, result flag.
        AppResultClass result = await MoBiLEAxessTask(EnumMoBiLEAxess.SetConfig, data, -1, -1);

        if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
        {
          if (!result.Timeout)
          {
            if (result.ResultFlag == tResultFlag.NOERROR)
            {
              await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                Name + ": SetConfig: " + Resources.Successful, Classes.EnumMessageType.Info));
              SetConfigGlowState = GlowState.None;
            }
            else
            {
              string error = null;
              
              if (result.ResultData is { Length: > 0 })
              {
                error = ": " + Encoding.UTF8.GetString(result.ResultData).TrimEnd((char)0x00);
              }
              
              await _eventAggregator.PublishOnCurrentThreadAsync(
                new StatusDataClass(Name + ": SetConfig: " + TranslateResultFlag.Translate(result.ResultFlag) + error,
                  Classes.EnumMessageType.Error));
              SetConfigGlowState = GlowState.Error;
            }
          }
          else
          {
            await _eventAggregator.PublishOnCurrentThreadAsync(
              new StatusDataClass(Name + ": SetConfig: " + Resources.Timeout, Classes.EnumMessageType.Error));
            SetConfigGlowState = GlowState.Error;
          }
        }
        else
        {
          await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetConfig: " +
            TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
          SetConfigGlowState = GlowState.Error;
        }
        
        SetConfigGlowState = GlowState.None;
      }
    }
    
    /// <summary>
    /// Parses a chosen file the same way GetConfigTask parses the reader data, but skips device
    /// nodes with no ID or an empty ID. Cancelling the file dialog leaves Devices as it was. After
    /// an exception, the error dialog is shown and the entries read so far still replace the list.
    /// </summary>
    private async Task ImportConfigTask()
    {
      OpenFileDialog dialog = new()
      {
        Filter = "XML|*.xml"
      };

      if (dialog.ShowDialog(Application.Current.MainWindow) == true)
      {
        BindableCollection<DeviceClass> devices = new();

        try
        {
          XmlDocument doc = new();
          doc.Load(dialog.FileName);
          XmlNode node = doc.SelectSingleNode(Strings.moBiLEappConfiguration + "/" + Strings.Default + "/" + Strings.Device);
          DeviceClass device = new("~~~ DEFAULT ~~~", Defaults.Color, Defaults.Time, true);

          if (node != null)
          {
            if (uint.TryParse(node.SelectSingleNode(Strings.Color)?.InnerText, NumberStyles.HexNumber,
                  CultureInfo.InvariantCulture, out uint colorValue))
            {
              device.ColorValue = colorValue;
            }

            if (ushort.TryParse(node.SelectSingleNode(Strings.Time)?.InnerText, out ushort timeValue))
            {
              device.Time = timeValue;
            }
          }

          devices.Add(device);
          node = doc.SelectSingleNode(Strings.moBiLEappConfiguration + "/" + Strings.Devices);

          if (node != null)
          {
            foreach (XmlNode xmlNode in node.Cast<XmlNode>())
            {
              var id = xmlNode.SelectSingleNode(Strings.ID)?.InnerText;
              if (id != null && id.Length > 0)
              {
                device = new DeviceClass(Encoding.UTF8.GetString(id.HexToByteList().ToArray())
                  , Defaults.Color, Defaults.Time);

                if (uint.TryParse(xmlNode.SelectSingleNode(Strings.Color)?.InnerText, NumberStyles.HexNumber,
                      CultureInfo.InvariantCulture,
                      out uint colorValue))
                {
                  device.ColorValue = colorValue;
                }

                if (ushort.TryParse(xmlNode.SelectSingleNode(Strings.Time)?.InnerText, out ushort timeValue))
                {
                  device.Time = timeValue;
                }

                devices.Add(device);
              }
            }
          }

          // The SetConfig hint is set because the imported list has not been sent to the reader
          // yet.
          ImportConfigGlowState = GlowState.None;
          SetConfigGlowState = GlowState.Hint;
          await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
            Name + ": " + Resources.ImportFromXML + ": " + Resources.Successful,
            Classes.EnumMessageType.Info));
        }
        catch (Exception ex)
        {
          WindowMessageBoxViewModel viewModel = new(ex);
          await _dialogManager.ShowDialogAsync(viewModel, null, true);
          ImportConfigGlowState = GlowState.Error;
          await _eventAggregator.PublishOnCurrentThreadAsync(
            new StatusDataClass(Name + ": " + Resources.ImportFromXML + ": " + ex.Message,
              Classes.EnumMessageType.Error));
        }

        Devices = devices;
      }
    }
    
    /// <summary>
    /// Writes the same XML as SetConfigTask to a file the user picks, using the user-facing writer
    /// settings. Cancelling the dialog writes nothing, and an exception is shown in a dialog and
    /// published as a status error.
    /// </summary>
    private async Task ExportConfigTask()
    {
      SaveFileDialog dialog = new()
      {
        Filter = "XML|*.xml"
      };

      if (dialog.ShowDialog(Application.Current.MainWindow) == true)
      {
        try
        {
          using StreamWriter stream = new(dialog.FileName);
          using (XmlWriter writer = XmlWriter.Create(stream, App.XmlWriterSettingsUser))
          {
            await writer.WriteStartElementAsync(null, Strings.moBiLEappConfiguration, null);
            await writer.WriteStartElementAsync(null, Strings.Default, null);
            await writer.WriteStartElementAsync(null, Strings.Device, null);
            await writer.WriteElementStringAsync(null, Strings.Color,
              null, _devices.FirstOrDefault(c => c.IsDefault)?.ColorValue.ToString("X6") ?? Defaults.Color.ToString("X6"));
            await writer.WriteElementStringAsync(null, Strings.Time,
              null, _devices.FirstOrDefault(c => c.IsDefault)?.Time.ToString() ?? Defaults.Time.ToString());
            await writer.WriteEndElementAsync();
            await writer.WriteEndElementAsync();
            await writer.WriteStartElementAsync(null, Strings.Devices, null);

            foreach (DeviceClass device in _devices.Where(c => !c.IsDefault))
            {
              await writer.WriteStartElementAsync(null, Strings.Device, null);
              await writer.WriteElementStringAsync(null, Strings.ID, null, string.Join(null,
                Encoding.UTF8.GetBytes(device.Id).Select(c => c.ToString("X2"))));
              await writer.WriteElementStringAsync(null, Strings.Color,
                null, device.ColorValue.ToString("X6"));
              await writer.WriteElementStringAsync(null, Strings.Time,
                null, device.Time.ToString());
              await writer.WriteEndElementAsync();
            }

            await writer.WriteEndElementAsync();
            await writer.WriteEndElementAsync();
            await writer.FlushAsync();
          }

          await stream.FlushAsync();

          ExportConfigGlowState = GlowState.None;
          await _eventAggregator.PublishOnCurrentThreadAsync(
            new StatusDataClass(Name + ": " + Resources.ExportToXML + ": " + Resources.Successful,
              Classes.EnumMessageType.Info));
        }
        catch (Exception ex)
        {
          WindowMessageBoxViewModel viewModel = new(ex);
          await _dialogManager.ShowDialogAsync(viewModel, null, true);
          ExportConfigGlowState = GlowState.Error;
          await _eventAggregator.PublishOnCurrentThreadAsync(
            new StatusDataClass(Name + ": " + Resources.ExportToXML + ": " + ex.Message,
              Classes.EnumMessageType.Error));
        }
      }
    }
    
    /// <summary>
    /// Runs on the worker thread from StartListener. It connects to the address from the settings
    /// on _port, then waits up to 100000 microseconds (0.1 s) per turn for data, so the cancel flag
    /// is checked at least that often. Exceptions such as a bad address or a refused connection are
    /// published and the method returns normally, so TaskBusy is still cleared.
    /// </summary>
    private void StartListenerTask()
    {
      try
      {
        IPAddress ipAddress = IPAddress.Parse(_applicationSettings.IPAddr);
      
        using Socket socket = new(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      
        socket.Connect(ipAddress, _port);

        while (socket.Connected && !_taskCancelled)
        {
          if (socket.Poll(100000, SelectMode.SelectRead))
          {
            // A socket that is readable but has zero bytes available means the remote side closed.
            // Closing it here makes Connected false, and that ends the loop.
            if (socket.Available > 0)
            {
              // The buffer is sized to what is waiting, so one message can arrive split or joined
              // across several entries.
              byte[] data = new byte[socket.Available];
              socket.Receive(data);
              
              // ListenerData is bound to the view, so it is changed on the UI thread, and index 0
              // keeps the newest data first.
              Execute.OnUIThread(() =>
              {
                ListenerData.Insert(0, new ListenerDataClass(Encoding.UTF8.GetString(data)));
              });
            }
            else
            {
              socket.Close();
            }
          }
        }
      }
      catch (Exception ex)
      {
        _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": TcpClient: " + ex.Message, Classes.EnumMessageType.Error));
      }
    }    

    /// <summary>
    /// Returns at once when no listener runs. Otherwise it requests a stop and waits in 100 ms
    /// steps until StartListener clears TaskBusy.
    /// </summary>
    private async Task StopListenerTask()
    {
      if (_taskBusy)
      {
        TaskCancelled = true;
        
        while (_taskBusy)
        {
          await Task.Delay(100);
        }
      }
    }
    
    /// <summary>
    /// Old index -1 means nothing is stopped. The current tab is handled as if it were just
    /// entered, so tab 0 reloads the settings.
    /// </summary>
    public override async Task DoOnActivate()
    {
      await SelectedIndexChangedTask(-1, _selectedIndex);
    }
    
    /// <summary>
    /// New index -1 means nothing reloads. The listener is stopped if tab 1 is the one being left.
    /// </summary>
    public override async Task DoOnDeactivate()
    {
      await SelectedIndexChangedTask(_selectedIndex, -1);
    }

    /// <summary>
    /// Setting the index goes through the setter, so tab 0 starts a reload in the background.
    /// </summary>
    public override Task DoAfterStart()
    {
      SelectedIndex = 0;
      return base.DoAfterStart();
    }

    /// <summary>
    /// Stops the listener before the app stops, the same way deactivation does.
    /// </summary>
    public override async Task DoBeforeStop()
    {
      await SelectedIndexChangedTask(_selectedIndex, -1);
    }

    public override Task DoAfterStop()
    {
      // Empties the device list so that stale entries do not remain.
      Devices.Clear();
      return base.DoAfterStop();
    }
    
    #region Classes

    /// <summary>
    /// Each XML element name equals its constant's name through nameof; for example, ID is the text
    /// "ID".
    /// </summary>
    internal class Strings
    {
      public const string moBiLEappConfiguration = nameof(moBiLEappConfiguration);
      public const string Default = nameof(Default);
      public const string Devices = nameof(Devices);
      public const string Device = nameof(Device);
      public const string ID = nameof(ID);
      public const string Color = nameof(Color);
      public const string Time = nameof(Time);
    }
    
    /// <summary>
    /// Used whenever a value is missing or cannot be parsed. Through ColorBrush, Color 0xFF is red
    /// 0, green 0, blue 255.
    /// </summary>
    internal class Defaults
    {
      public const uint Color = 0xFFu;
      public const ushort Time = 500;
    }

    /// <summary>
    /// One list entry. Each setter notifies only on a real change, and a ColorValue change also
    /// refreshes ColorBrush.
    /// </summary>
    internal class DeviceClass : PropertyChangedBase
    {
      private string _id;
      private uint _colorValue;
      private ushort _time;
      public string Id
      {
        get => _id;
        set
        {
          if (_id != value)
          {
            _id = value;
            NotifyOfPropertyChange();
          }
        }
      }

      public uint ColorValue
      {
        get => _colorValue;
        set
        {
          if (_colorValue != value)
          {
            _colorValue = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(() => ColorBrush);
          }
        }
      }

      public ushort Time
      {
        get => _time;
        set
        {
          if (_time != value)
          {
            _time = value;
            NotifyOfPropertyChange();
          }
        }
      }

      /// <summary>
      /// Set once in the constructor. It marks the entry that is saved under Default, cannot be
      /// deleted and keeps its id on edit.
      /// </summary>
      public bool IsDefault { get; }

      /// <summary>
      /// Builds a new brush on every read. Bits 23 to 16 give red, 15 to 8 green and 7 to 0 blue,
      /// and the byte casts drop any higher bits; for example, 0xFF8000 gives (255, 128, 0). The
      /// brush is frozen so it can be used from any thread.
      /// </summary>
      public SolidColorBrush ColorBrush
      {
        get
        {
          SolidColorBrush brush = new(Color.FromRgb((byte)(_colorValue >> 16),
            (byte)(_colorValue >> 8),
            (byte)(_colorValue)));
          brush.Freeze();
          return brush;
        }
      }
      
      public DeviceClass(string id, uint colorValue, ushort time, bool isDefault = false)
      {
        _id = id;
        _colorValue = colorValue;
        _time = time;
        IsDefault = isDefault;
      }
    }

    /// <summary>
    /// One received message, stamped with the local time when it was created.
    /// </summary>
    internal class ListenerDataClass
    {
      public DateTime Date { get; }
      public string Data { get; }

      public ListenerDataClass(string data)
      {
        Date = DateTime.Now;
        Data = data;
      }
    }
    
    #endregion
  }
}
