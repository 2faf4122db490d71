/*
 * Drives an LED settings tab. It reads each LED's colour, output function, first and last antenna
 * port and switch-off time, plus the global LED brightness, from the connected reader, lets the
 * user edit them, and writes back only the changed values before saving the active parameter set.
 * Activation builds the LED list from the reader's basic and high-end LED capabilities, attaches
 * LEDPropertyChanged and loads the configuration; deactivation detaches it, offers to apply
 * unsaved edits and undoes any live preview. Live colour and live brightness push edits at once
 * through fire-and-forget tasks, while the last read or written values stay in per-LED backups and
 * _brightnessBackup. RestoreBackup runs before every read and write and on leaving: it turns the
 * live modes off, writes those backups back, and sets _ignoreChanges so the property handlers do
 * not send the same restore a second time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using Caliburn.Micro;
using Effects;
using MahApps.Metro.Controls.Dialogs;
using RRU4DotNet;

using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using ReaderStartV3.OEM;
using ReaderStartV3.Properties;

using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;


namespace ReaderStartV3.ViewModels
{
	// Exported as a TabViewModelClass, so the tab host picks it up among the other tabs through
	// MEF; ShowTab decides whether it is actually displayed.
	[Export(typeof(TabViewModelClass))]
	#pragma warning disable CA1506
	internal sealed class TabLEDViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
	{
		/// <summary>
		/// Carries outgoing StatusDataClass messages for every reader call and brings in
		/// CaliburnMessageClass notifications for HandleAsync.
		/// </summary>
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// Used only in OnDeactivateAsync, to ask whether unsaved edits should be applied.
		/// </summary>
		private readonly IDialogManager _dialogManager;

		public override string Abbreviation { get; set; } = Resources.AbbreviationLED;

		public IGlobalReader GlobalReader { get; }
		public ApplicationSettings ApplicationSettings { get; }
		public OEMSettings OEMSettings { get; }


		private bool _isBusy;
		/// <summary>
		/// Raises a change notification only when the value really flips, so repeated true/true
		/// assignments from nested operations do not refresh the view.
		/// </summary>
		public override bool IsBusy
		{
			get => _isBusy;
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
		/// Used to show tab in TabViewModel. Corresponds to DisplayName
		/// </summary>
		public override string DisplayName
		{
			get => "LED";
			set { }
		}

		private bool _showTab;
		/// <summary>
		/// Recomputed by UpdateShowTab from the reader's capabilities and the unlock state; it
		/// notifies only on a real change.
		/// </summary>
		public override bool ShowTab
		{
			get => _showTab;
			set
			{
				if (_showTab != value)
				{
					_showTab = value;
					NotifyOfPropertyChange();
				}
			}
		}

		/// <summary>
		/// Filled in OnActivateAsync from LEDClass.BasicLEDs and LEDClass.HighEndLEDs depending on
		/// the reader; it stays empty until the tab is first activated while connected.
		/// </summary>
		private readonly BindableCollection<LEDClass> _leds = new BindableCollection<LEDClass>();
		public BindableCollection<LEDClass> LEDs => _leds;

		/// <summary>
		/// Value shown and edited by the user, which is also the value pushed to the reader while
		/// BrightnessLive is on.
		/// </summary>
		private byte _brightness;
		/// <summary>
		/// Brightness last read from or written to the reader; a difference from _brightness marks
		/// brightness as an unsaved change, and this value is written back when live mode ends.
		/// </summary>
		private byte _brightnessBackup;
		private bool _brightnessLive;
		private ushort _ledTestDuration;

		#region Live
		/// <summary>
		/// True only while RestoreBackup runs. It makes the BrightnessLive setter and the LiveColor
		/// branch of LEDPropertyChanged skip their own restore writes, because RestoreBackup awaits
		/// those writes itself.
		/// </summary>
		private bool _ignoreChanges;
		#endregion

		[ImportingConstructor]
		public TabLEDViewModel(
			IEventAggregator eventAggregator,
			IDialogManager dialogManager,
			IGlobalReader globalReader,
			ApplicationSettings applicationSettings,
			OEMSettings oemSettings
		)
		{
			_eventAggregator = eventAggregator;
			// Subscribing on the UI thread makes HandleAsync run there, so it can set bound
			// properties and start reader reloads directly.
			_eventAggregator.SubscribeOnUIThread(this);
			_dialogManager = dialogManager;

			GlobalReader = globalReader;
			ApplicationSettings = applicationSettings;
			OEMSettings = oemSettings;

			// Every five seconds the power LED brush flashes orange for 100 ms and then returns to
			// lime; the timer only runs while the tab is active and the reader is connected.
			_dispatcherTimerPowerLEDBrush.Interval = TimeSpan.FromSeconds(5);
			_dispatcherTimerPowerLEDBrush.Tick += async (_, _) =>
			{
				PowerLEDBrush = Brushes.Orange;
				await Task.Delay(100);
				PowerLEDBrush = Brushes.Lime;
			};

			// Preselects the first LED before the LED list is filled, so the test buttons are
			// enabled from the start.
			SelectedLED = LEDClass.LED1;

			// Sets the initial tab visibility; later changes arrive through HandleAsync.
			UpdateShowTab();
		}

		private SolidColorBrush _powerLEDBrush = Brushes.Lime;
		/// <summary>
		/// Always notifies, even for the same brush, because the timer alternates between only two
		/// values.
		/// </summary>
		public SolidColorBrush PowerLEDBrush
		{
			get => _powerLEDBrush;
			set
			{
				_powerLEDBrush = value;
				NotifyOfPropertyChange();
			}
		}
		private readonly DispatcherTimer _dispatcherTimerPowerLEDBrush = new();

		/// <summary>
		/// Switching live mode on sends the current brightness to the reader at once. Switching it
		/// off sends the backed-up brightness back, unless RestoreBackup is running, which writes
		/// it itself. Both writes are fire-and-forget, so their results are not checked or
		/// reported.
		/// </summary>
		public bool BrightnessLive
		{
			get => _brightnessLive;
			set
			{
				if (_brightnessLive != value)
				{
					_brightnessLive = value;
					if (_brightnessLive)
						_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(tConfigId.CID_GENERAL_BRIGHTNESS_LED, _brightness));
					else
					{
						if (!_ignoreChanges)
							_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(tConfigId.CID_GENERAL_BRIGHTNESS_LED, _brightnessBackup));
					}

					NotifyOfPropertyChange();
				}
			}
		}

		/// <summary>
		/// Exposed as a nullable double for the numeric input control: null counts as 0, and the
		/// byte cast drops any fraction, e.g. 42.7 is stored as 42.
		/// </summary>
		public double? Brightness
		{
			get => _brightness;
			set
			{
				var newValue = value ?? 0;

				// Changes of 0.1 or less are ignored. A change that survives is stored and, in
				// live mode, sent straight to the reader without waiting for the result.
				if (Math.Abs(_brightness - newValue) > 0.1)
				{
					_brightness = (byte)newValue;

					if (_brightnessLive)
						_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(tConfigId.CID_GENERAL_BRIGHTNESS_LED, _brightness));

					NotifyOfPropertyChange();
				}
			}
		}

		private LEDClass? _selectedLED;
		/// <summary>
		/// Keeps exactly one LED flagged IsSelected for the view: every LED in the list is cleared
		/// first, then the new one is flagged. Null leaves none selected.
		/// </summary>
		public LEDClass? SelectedLED
		{
			get => _selectedLED;
			set
			{
				if (_selectedLED != value)
				{
					_selectedLED = value;
					LEDs.Apply(c => c.IsSelected = false);
					if (_selectedLED != null)
						_selectedLED.IsSelected = true;

					NotifyOfPropertyChange();

					// CanSetLEDTestOn and CanSetLEDTestOff depend only on the selection, so
					// Caliburn is told to re-evaluate both buttons here.
					NotifyOfPropertyChange(() => CanSetLEDTestOn);
					NotifyOfPropertyChange(() => CanSetLEDTestOff);
				}
			}
		}

		/// <summary>
		/// Null from the input control is stored as 0; the value becomes the duration passed to
		/// SetLEDTask by SetLEDTestOn.
		/// </summary>
		public ushort? LEDTestDuration
		{
			get => _ledTestDuration;
			set
			{
				var newValue = value ?? (ushort)0;
				if (_ledTestDuration != newValue)
				{
					_ledTestDuration = newValue;
					NotifyOfPropertyChange();
				}
			}
		}

		public void SelectLED(LEDClass led) => SelectedLED = led;

		/// <summary>
		/// Bound action for the read button; IsBusy stays true for the whole sequential read of
		/// every LED and the brightness.
		/// </summary>
		public async void GetLEDConfiguration()
		{
			IsBusy = true;
			await GetLEDConfigurationTask();
			IsBusy = false;
		}

		/// <summary>
		/// Writes the changed values and then reads everything back, so the view shows what the
		/// reader actually holds afterwards, including fields whose write failed.
		/// </summary>
		public async void SetLEDConfiguration()
		{
			IsBusy = true;
			await SetLEDConfigurationTask();
			await GetLEDConfigurationTask(); // Get current configuration
			IsBusy = false;
		}

		/// <summary>
		/// Both test actions need a selected LED, because the LED number sent to the reader is
		/// derived from it.
		/// </summary>
		public bool CanSetLEDTestOn => _selectedLED != null;
		public bool CanSetLEDTestOff => _selectedLED != null;

		/// <summary>
		/// The reader numbers LEDs from 1 while LEDClass.Value starts lower, so Value 0 is sent as
		/// LED 1.
		/// </summary>
		public async void SetLEDTestOn()
		{
			if (_selectedLED != null)
			{
				IsBusy = true;
				await SetLEDTestOnTask((byte)(_selectedLED.Value + 1), _ledTestDuration);
				IsBusy = false;
			}
		}

		/// <summary>
		/// Uses the same SetLED call as the test-on action, with a duration of 0 instead of
		/// LEDTestDuration.
		/// </summary>
		public async void SetLEDTestOff()
		{
			if (_selectedLED != null)
			{
				IsBusy = true;
				// Turn off immediately
				await SetLEDTestOffTask((byte)(_selectedLED.Value + 1), 0);
				IsBusy = false;
			}
		}

		/// <summary>
		/// The glow states below drive a highlight on the matching buttons: OK after a fully
		/// successful call, Error if any step failed.
		/// </summary>
		private GlowBehavior.GlowState _getLEDConfigurationGlowState;
		public GlowBehavior.GlowState GetLEDConfigurationGlowState
		{
			get => _getLEDConfigurationGlowState;
			set
			{
				_getLEDConfigurationGlowState = value;
				NotifyOfPropertyChange();
			}
		}

		private GlowBehavior.GlowState _setLEDConfigurationGlowState;
		public GlowBehavior.GlowState SetLEDConfigurationGlowState
		{
			get => _setLEDConfigurationGlowState;
			set
			{
				_setLEDConfigurationGlowState = value;
				NotifyOfPropertyChange();
			}
		}

		private GlowBehavior.GlowState _setLEDTestOnGlowState;
		public GlowBehavior.GlowState SetLEDTestOnGlowState
		{
			get => _setLEDTestOnGlowState;
			set
			{
				_setLEDTestOnGlowState = value;
				NotifyOfPropertyChange();
			}
		}

		private GlowBehavior.GlowState _setLEDTestOffGlowState;
		public GlowBehavior.GlowState SetLEDTestOffGlowState
		{
			get => _setLEDTestOffGlowState;
			set
			{
				_setLEDTestOffGlowState = value;
				NotifyOfPropertyChange();
			}
		}

		/// <summary>
		/// Reacts to edits of a single LED while the tab is active. A colour change in live mode is
		/// sent to the reader at once, packed as R&lt;&lt;16 | G&lt;&lt;8 | B, so orange (255, 165,
		/// 0) becomes 0xFFA500.
		/// </summary>
		private void LEDPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is LEDClass led)
			{
				switch (e.PropertyName)
				{
					case "Color":
						{
							if (led.LiveColor)
							{
								_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDColor, (uint)(led.Color.R << 16 | led.Color.G << 8 | led.Color.B)));
							}
						}
						break;

					case "LiveColor":
						{
							// Turning live colour on saves the stored output function in
							// LEDOutputFunctionLiveBackup, then sends the current colour and
							// switches the function to manual.
							if (led.LiveColor)
							{ // LED.LiveColor = On
								led.LEDOutputFunctionLiveBackup = led.LEDOutputFunctionBackup;

								_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDColor, (uint)(led.Color.R << 16 | led.Color.G << 8 | led.Color.B)));
								_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDFunction, (uint)tConfigLEDOutputFunction.ledOutputManual));
							}
							else
							{ // LED.LiveColor = Off
								// Turning it off sends the backed-up colour and saved function
								// back, unless RestoreBackup is running and restores them itself
								// with awaited calls.
								if (!_ignoreChanges)
								{
									var color = (uint)(led.ColorBackup.R << 16 | led.ColorBackup.G << 8 | led.ColorBackup.B);

									_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDColor, color));
									_ = Task.Run(() => ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDFunction, (uint)led.LEDOutputFunctionLiveBackup!.Value));
								}
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// The development flag shows the tab on its own. Otherwise all three are needed: a Linux
		/// module, the unlock password, and at least one LED kind. Since &amp;&amp; binds tighter
		/// than ||, that is DevelopmentTrue || (module &amp;&amp; unlocked &amp;&amp; (basic ||
		/// high-end)).
		/// </summary>
		private void UpdateShowTab()
		{
			ShowTab = GlobalDevelopment.DevelopmentTrue ||
				GlobalReader.HasLinuxModule &&
				ApplicationSettings.UnlockPasswordEntered &&
				(GlobalReader.HasBasicLED || GlobalReader.HasHighEndLED);
		}

		/// <summary>
		/// Reads five parameters per LED and then the brightness, one awaited call at a time. A
		/// failed read sets ok to false, publishes an error and keeps that field's default (black,
		/// function off, ports 1 and 4, switch-off time 0); the loop never stops early.
		/// </summary>
		private async Task GetLEDConfigurationTask()
		{
			var ok = true;

			var brightness = (byte)0;

			// Remembers the selected LED by its Value (-1 when none) and clears the selection
			// while the values are replaced; the selection is restored at the end.
			var oldSelectedLED = _selectedLED?.Value ?? -1;
			SelectedLED = null;

			// Ends any live preview first, so the values read are the stored ones and not the
			// preview the user was trying.
			await RestoreBackup();

			foreach (var led in LEDs)
			{
				var color = default(Color);
				var ledOutputFunction = LEDOutputFunctionClass.LEDOutputFunctionOff;
				var ledOutputFunctions = LEDOutputFunctionClass.LEDOutputFunctions;
				var firstAntennaPort = AntennaPortClass.AntennaPort1;
				var firstAntennaPorts = AntennaPortClass.AntennaPorts1To4;
				var lastAntennaPort = AntennaPortClass.AntennaPort4;
				var lastAntennaPorts = AntennaPortClass.AntennaPorts1To4;
				var timeToSwitchOff = (ushort)0;

				// Color
				var configID = led.ConfigIDColor;
				var taskResult = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configID);
				if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (!taskResult.Timeout)
					{
						if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
						{
							// Unpacks the 24-bit value the other way round from the writers:
							// 0xFFA500 gives R 255, G 165, B 0.
							color = Color.FromRgb(
								(byte)((taskResult.ResultData.Value >> 16) & 0xFF),
								(byte)((taskResult.ResultData.Value >> 8) & 0xFF),
								(byte)(taskResult.ResultData.Value & 0xFF)
							);
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Resources.Successful}",
								EnumMessageType.Info
							));
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"GetParameterByConfigID({configID}): {Resources.Timeout}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"GetParameterByConfigID({configID}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
						EnumMessageType.Error
					));
				}

				// LED function
				configID = led.ConfigIDFunction;
				taskResult = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configID);
				if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (!taskResult.Timeout)
					{
						if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
						{
							// A function code that is not yet in the shared list is added to it,
							// so the view can still show a value it did not know before.
							ledOutputFunction = LEDOutputFunctionClass.LEDOutputFunctions.FirstOrDefault(c => c?.Value == (EnumLEDOutputFunction)taskResult.ResultData.Value);
							if (ledOutputFunction == null)
							{
								ledOutputFunction = new((EnumLEDOutputFunction)taskResult.ResultData.Value);
								LEDOutputFunctionClass.LEDOutputFunctions.Add(ledOutputFunction);
							}

							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Resources.Successful}",
								EnumMessageType.Info
							));
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"GetParameterByConfigID({configID}): {Resources.Timeout}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"GetParameterByConfigID({configID}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
						EnumMessageType.Error
					));
				}

				// First antenna port
				configID = led.ConfigIDFirstAntennaPort;
				taskResult = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configID);
				if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (!taskResult.Timeout)
					{
						if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
						{
							// Ports are matched by number in AntennaPorts1To4, and an unknown port
							// number is added to that list. Both the first and the last port use
							// this same list.
							firstAntennaPort = AntennaPortClass.AntennaPorts1To4.FirstOrDefault<AntennaPortClass>(c => c.Port == (long)taskResult.ResultData.Value);
							if (firstAntennaPort == null)
							{
								firstAntennaPort = new((int)taskResult.ResultData.Value);
								AntennaPortClass.AntennaPorts1To4.Add(firstAntennaPort);
							}

							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Resources.Successful}",
								EnumMessageType.Info
							));
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"GetParameterByConfigID({configID}): {Resources.Timeout}",
							EnumMessageType.Error
						));
					}
				}

				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"GetParameterByConfigID({configID}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
						EnumMessageType.Error
					));
				}

				// Last antenna port
				configID = led.ConfigIDLastAntennaPort;
				taskResult = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configID);
				if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (!taskResult.Timeout)
					{
						if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
						{
							lastAntennaPort = AntennaPortClass.AntennaPorts1To4.FirstOrDefault(c => c.Port == (long)taskResult.ResultData.Value);
							if (lastAntennaPort == null)
							{
								lastAntennaPort = new((int)taskResult.ResultData.Value);
								AntennaPortClass.AntennaPorts1To4.Add(lastAntennaPort);
							}

							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Resources.Successful}",
								EnumMessageType.Info
							));
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"GetParameterByConfigID({configID}): {Resources.Timeout}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"GetParameterByConfigID({configID}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
						EnumMessageType.Error
					));
				}

				// Time to switch off
				configID = led.ConfigIDTimeToSwitchOff;
				taskResult = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configID);
				if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (!taskResult.Timeout)
					{
						if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
						{
							timeToSwitchOff = (ushort)taskResult.ResultData.Value;

							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Resources.Successful}",
								EnumMessageType.Info
							));
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"GetParameterByConfigID({configID}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"GetParameterByConfigID({configID}): {Resources.Timeout}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"GetParameterByConfigID({configID}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
						EnumMessageType.Error
					));
				}

				// All fields are assigned together after the five reads, so an LED never shows
				// half old and half new values.
				led.Color = color;
				led.LEDOutputFunction = ledOutputFunction;
				led.LEDOutputFunctions = ledOutputFunctions;
				led.FirstAntennaPort = firstAntennaPort;
				led.FirstAntennaPorts = firstAntennaPorts;
				led.LastAntennaPort = lastAntennaPort;
				led.LastAntennaPorts = lastAntennaPorts;
				led.TimeToSwitchOff = timeToSwitchOff;

				// Backup(null) records the values just read as the baseline that HasConfigChanged
				// compares against, so a fresh read shows no unsaved changes.
				led.Backup(null);
			}

			// Brightness
			var configIDBrightness = tConfigId.CID_GENERAL_BRIGHTNESS_LED;
			var taskResultBrightness = await ReaderFunctionsClass.ReaderFunctions.GetParameterByConfigIDTask(configIDBrightness);
			if (taskResultBrightness.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!taskResultBrightness.Timeout)
				{
					if (taskResultBrightness.ResultData.ResultFlag == tResultFlag.NOERROR)
					{
						brightness = (byte)taskResultBrightness.ResultData.Value;

						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"GetParameterByConfigID({configIDBrightness}): {Resources.Successful}",
							EnumMessageType.Info
						));
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"GetParameterByConfigID({configIDBrightness}): {Helper.TranslateResultFlag.Translate(taskResultBrightness.ResultData.ResultFlag)}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"GetParameterByConfigID({configIDBrightness}): {Resources.Timeout}",
						EnumMessageType.Error
					));
				}
			}
			else
			{
				ok = false;
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
					$"GetParameterByConfigID({configIDBrightness}): {Helper.TranslateReaderErrorCode.Translate(taskResultBrightness.ReaderErrorCode)}",
					EnumMessageType.Error
				));
			}

			// Goes through the Brightness property to refresh the view; live mode is already off
			// after RestoreBackup, so nothing is sent. The backup is then set to match, so
			// brightness is not reported as changed.
			Brightness = (double)brightness;
			_brightnessBackup = _brightness;

			// Update
			if (oldSelectedLED == -1)
				oldSelectedLED = LEDClass.LED1.Value;

			// Falls back to LED1 when nothing was selected before, then to the first LED in the
			// list, and to null if the list is empty.
			SelectedLED = LEDs.FirstOrDefault(c => c.Value == oldSelectedLED) ?? LEDs.FirstOrDefault();

			// One failed read anywhere marks the whole read as failed.
			GetLEDConfigurationGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
		}

		/// <summary>
		/// Writes only the fields HasConfigChanged reports, one awaited call at a time. Each
		/// success backs up just that field, so fields that failed stay marked as changed and are
		/// offered again on leaving. The parameter set is saved at the end even when nothing
		/// changed or a write failed.
		/// </summary>
		private async Task SetLEDConfigurationTask()
		{
			var ok = true;
			
			// Live preview is undone first, so the reader returns to the stored colours and
			// functions before the real changes are written.
			await RestoreBackup();

			tConfigId configID;
			ReaderFunctionsClass.ReaderFunctions.ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSetParameterByConfigID> taskResult;

			foreach (var led in LEDs.Where(c => c.HasConfigChanged()))
			{
				if (led.HasConfigChanged(nameof(led.Color)))
				{
					configID = led.ConfigIDColor;
					var value = (uint)(led.Color.R << 16 | led.Color.G << 8 | led.Color.B);
					taskResult = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(configID, value);
					if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
					{
						if (!taskResult.Timeout)
						{
							if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
							{
								led.Backup(nameof(led.Color));
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, 0x{value:X6}): {Resources.Successful}",
									EnumMessageType.Info
								));
							}
							else
							{
								ok = false;
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, 0x{value:X6}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
									EnumMessageType.Error
								));
							}
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"SetParameterByConfigID({configID}, 0x{value:X6}): {Resources.Timeout}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetParameterByConfigID({configID}, 0x{value:X6}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
							EnumMessageType.Error
						));
					}
				}

				if (led.HasConfigChanged(nameof(led.LEDOutputFunction)))
				{
					configID = led.ConfigIDFunction;
					// The null-forgiving access relies on GetLEDConfigurationTask always assigning
					// a function to each LED.
					var value = led.LEDOutputFunction!.Value;
					taskResult = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDFunction, (uint)value);
					if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
					{
						if (!taskResult.Timeout)
						{
							if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
							{
								led.Backup(nameof(led.LEDOutputFunction));
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Resources.Successful}",
									EnumMessageType.Info
								));
							}
							else
							{
								ok = false;
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
									EnumMessageType.Error
								));
							}
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
							EnumMessageType.Error
						));
					}
				}

				if (led.HasConfigChanged(nameof(led.FirstAntennaPort)))
				{
					configID = led.ConfigIDFirstAntennaPort;
					// An unset first port is sent as 0, using the Port number; the last port below
					// sends its Value and falls back to AntennaPortAll.
					var value = led.FirstAntennaPort?.Port ?? 0;
					taskResult = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(configID, (uint)value);
					if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
					{
						if (!taskResult.Timeout)
						{
							if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
							{
								led.Backup(nameof(led.FirstAntennaPort));
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Resources.Successful}",
									EnumMessageType.Info
								));
							}
							else
							{
								ok = false;
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
									EnumMessageType.Error
								));
							}
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
							EnumMessageType.Error
						));
					}
				}

				if (led.HasConfigChanged(nameof(led.LastAntennaPort)))
				{
					configID = led.ConfigIDLastAntennaPort;
					var value = led.LastAntennaPort?.Value ?? AntennaPortClass.EnumAntennaPort.AntennaPortAll;
					taskResult = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(configID, (uint)value);
					if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
					{
						if (!taskResult.Timeout)
						{
							if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
							{
								led.Backup(nameof(led.LastAntennaPort));
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Resources.Successful}",
									EnumMessageType.Info
								));
							}
							else
							{
								ok = false;
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
									EnumMessageType.Error
								));
							}
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
							EnumMessageType.Error
						));
					}
				}

				if (led.HasConfigChanged(nameof(led.TimeToSwitchOff)))
				{
					configID = led.ConfigIDTimeToSwitchOff;
					var value = led.TimeToSwitchOff ?? 0;
					taskResult = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(configID, value);
					if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
					{
						if (!taskResult.Timeout)
						{
							if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
							{
								led.Backup(nameof(led.TimeToSwitchOff));
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Resources.Successful}",
									EnumMessageType.Info
								));
							}
							else
							{
								ok = false;
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
									$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
									EnumMessageType.Error
								));
							}
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
							EnumMessageType.Error
						));
					}
				}
			}

			// Brightness
			if (_brightnessBackup != _brightness)
			{
				configID = tConfigId.CID_GENERAL_BRIGHTNESS_LED;
				var value = _brightness;
				var taskResultBrightness = await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(configID, value);
				if (taskResultBrightness.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (!taskResultBrightness.Timeout)
					{
						if (taskResultBrightness.ResultData.ResultFlag == tResultFlag.NOERROR)
						{
							_brightnessBackup = _brightness;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"SetParameterByConfigID({configID}, {value}): {Resources.Successful}",
								EnumMessageType.Info
							));
						}
						else
						{
							ok = false;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
								$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateResultFlag.Translate(taskResultBrightness.ResultData.ResultFlag)}",
								EnumMessageType.Error
							));
						}
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetParameterByConfigID({configID}, {value}): {Resources.Timeout}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"SetParameterByConfigID({configID}, {value}): {Helper.TranslateReaderErrorCode.Translate(taskResultBrightness.ReaderErrorCode)}",
						EnumMessageType.Error
					));
				}
			}

			// Save Active Parameter Set
			var taskResultSaveActiveParameterSet = await ReaderFunctionsClass.ReaderFunctions.SaveActiveParameterSetTask();
			if (taskResultSaveActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!taskResultSaveActiveParameterSet.Timeout)
				{
					if (taskResultSaveActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
					{
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							"SaveActiveParameterSet: " + Resources.Successful,
							EnumMessageType.Info
						));
					}
					else
					{
						ok = false;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							"SaveActiveParameterSet: " + Helper.TranslateResultFlag.Translate(taskResultSaveActiveParameterSet.ResultData.ResultFlag),
							EnumMessageType.Error
						));
					}
				}
				else
				{
					ok = false;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						"SaveActiveParameterSet: " + Resources.Timeout,
						EnumMessageType.Error
					));
				}
			}
			else
			{
				ok = false;
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
					"SaveActiveParameterSet: " + Helper.TranslateReaderErrorCode.Translate(taskResultSaveActiveParameterSet.ReaderErrorCode),
					EnumMessageType.Error
				));
			}

			// Any failed write or a failed save gives the Error glow.
			SetLEDConfigurationGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
		}

		/// <summary>
		/// Reports ACCESS_DENIED separately and adds a hint about the LED function setting, because
		/// the reader can refuse SetLED with that flag.
		/// </summary>
		private async Task SetLEDTestOnTask(byte ledNumber, ushort duration)
		{
			var taskResult = await ReaderFunctionsClass.ReaderFunctions.SetLEDTask(ledNumber, duration);
			if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!taskResult.Timeout)
				{
					if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
					{
						SetLEDTestOnGlowState = GlowBehavior.GlowState.OK;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetLED({ledNumber}, {duration}): {Resources.Successful}",
							EnumMessageType.Info
						));
					}
					else if (taskResult.ResultData.ResultFlag == tResultFlag.ACCESS_DENIED)
					{
						SetLEDTestOnGlowState = GlowBehavior.GlowState.Error;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetLED({ledNumber}, {duration}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)} ({Resources.IsTheFunctionSetToProtocolAccess})",
							EnumMessageType.Error
						));
					}
					else
					{
						SetLEDTestOnGlowState = GlowBehavior.GlowState.Error;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetLED({ledNumber}, {duration}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					SetLEDTestOnGlowState = GlowBehavior.GlowState.Error;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"SetLED({ledNumber}, {duration}): {Resources.Timeout}",
						EnumMessageType.Error
					));
				}
			}
			else
			{
				SetLEDTestOnGlowState = GlowBehavior.GlowState.Error;
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
					$"SetLED({ledNumber}, {duration}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
					EnumMessageType.Error
				));
			}
		}

		/// <summary>
		/// Same result handling as SetLEDTestOnTask without the ACCESS_DENIED hint; it sets the
		/// glow of the off button instead.
		/// </summary>
		private async Task SetLEDTestOffTask(byte ledNumber, ushort duration)
		{
			var taskResult = await ReaderFunctionsClass.ReaderFunctions.SetLEDTask(ledNumber, duration);
			if (taskResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!taskResult.Timeout)
				{
					if (taskResult.ResultData.ResultFlag == tResultFlag.NOERROR)
					{
						SetLEDTestOffGlowState = GlowBehavior.GlowState.OK;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetLED({ledNumber}, {duration}): {Resources.Successful}",
							EnumMessageType.Info
						));
					}
					else
					{
						SetLEDTestOffGlowState = GlowBehavior.GlowState.Error;
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
							$"SetLED({ledNumber}, {duration}): {Helper.TranslateResultFlag.Translate(taskResult.ResultData.ResultFlag)}",
							EnumMessageType.Error
						));
					}
				}
				else
				{
					SetLEDTestOffGlowState = GlowBehavior.GlowState.Error;
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
						$"SetLED({ledNumber}, {duration}): {Resources.Timeout}",
						EnumMessageType.Error
					));
				}
			}
			else
			{
				SetLEDTestOffGlowState = GlowBehavior.GlowState.Error;
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
					$"SetLED({ledNumber}, {duration}): {Helper.TranslateReaderErrorCode.Translate(taskResult.ReaderErrorCode)}",
					EnumMessageType.Error
				));
			}
		}

		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			await base.OnActivateAsync(cancellationToken);

			// Nothing is loaded while disconnected; the tab then keeps whatever list it had
			// before.
			if (GlobalReader.IsConnected)
			{
				_dispatcherTimerPowerLEDBrush.Start();

				IsBusy = true;

				// Rebuilt on each activation, because the reader's LED kinds can differ from one
				// connection to the next.
				_leds.Clear();
				if (GlobalReader.HasBasicLED)
					_leds.AddRange(LEDClass.BasicLEDs);
				if (GlobalReader.HasHighEndLED)
					_leds.AddRange(LEDClass.HighEndLEDs);

				// The handler is attached here and removed in OnDeactivateAsync, so LED edits
				// reach the reader only while the tab is active.
				LEDs.Apply(c => c.PropertyChanged += LEDPropertyChanged);

				// Loaded only after the handler is attached; RestoreBackup inside it can then see
				// LEDs still in live mode.
				await GetLEDConfigurationTask();

				IsBusy = false;
			}
		}

		protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
		{
			if (GlobalReader.IsConnected)
			{
				_dispatcherTimerPowerLEDBrush.Stop();

				// Detached before the unsaved-change check and RestoreBackup, so turning LiveColor
				// off on leaving no longer triggers LEDPropertyChanged.
				LEDs.Apply(c => c.PropertyChanged -= LEDPropertyChanged);

				// Each changed LED becomes one line of the form "Key (Color, Function)";
				// brightness is added as a line of its own.
				var changedItems = new List<string>();

				foreach (var current in LEDs.Where(c => c.HasConfigChanged()))
				{
					var changedItemLED = new List<string>();

					if (current.HasConfigChanged(nameof(current.Color)))
					{
						changedItemLED.Add(Resources.Color);
					}

					if (current.HasConfigChanged(nameof(current.LEDOutputFunction)))
					{
						changedItemLED.Add(Resources.Function);
					}

					if (current.HasConfigChanged(nameof(current.FirstAntennaPort)))
					{
						changedItemLED.Add(Resources.FirstAntennaPort);
					}

					if (current.HasConfigChanged(nameof(current.LastAntennaPort)))
					{
						changedItemLED.Add(Resources.LastAntennaPort);
					}

					if (current.HasConfigChanged(nameof(current.TimeToSwitchOff)))
					{
						changedItemLED.Add(Resources.TurnOffTime);
					}

					changedItems.Add($"{current.Key} ({string.Join(", ", changedItemLED)})");
				}

				if (_brightnessBackup != _brightness)
				{
					changedItems.Add(Resources.Brightness);
				}

				if (changedItems.Any())
				{
					// The question dialog is shown on the UI thread and awaited; only Yes applies
					// the changes, so No or closing the dialog leaves the reader unchanged.
					var windowMessageBoxViewModel = new WindowMessageBoxViewModel(Resources.ApplyChanges + "?", string.Join(Environment.NewLine, changedItems), MessageBoxImage.Question, MessageBoxButton.YesNo, false);
					var dialogResult = MessageBoxResult.None;
					await Execute.OnUIThreadAsync(async () =>
						dialogResult = await _dialogManager.ShowDialogAsync(windowMessageBoxViewModel, null, true)
					);
					if (dialogResult == MessageBoxResult.Yes)
					{
						await SetLEDConfigurationTask();
					}
				}

				// Runs whatever the answer, so a live colour or brightness preview never stays on
				// the reader after leaving the tab.
				await RestoreBackup();
			}

			await base.OnDeactivateAsync(close, cancellationToken);
		}

		/// <summary>
		/// Handle caliburn message <see cref="CaliburnMessageClass"/>
		/// </summary>
		/// <param name="caliburnMessage">Caliburn message <see cref="CaliburnMessageClass"/></param>
		/// <returns><see cref="Task"/></returns>
		#pragma warning disable CA2012
		public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
		{
			switch (caliburnMessage.MessageType)
			{
				// Both messages can change the conditions behind ShowTab, so visibility is
				// recomputed.
				case Caliburn.EnumMessageType.UnlockPasswordEntered:
				case Caliburn.EnumMessageType.LinuxModuleHasChanged:
					UpdateShowTab();
					break;

				case Caliburn.EnumMessageType.LoadFactoryDefaults:
					// After a factory reset the values are reloaded only if the tab is active;
					// otherwise the next activation reloads them anyway.
					if (IsActive)
					{
						IsBusy = true;
						await GetLEDConfigurationTask();
						IsBusy = false;
					}
					break;

				case Caliburn.EnumMessageType.ReaderDisconnected:
					// Clearing the selection also disables both LED test buttons through
					// CanSetLEDTestOn and CanSetLEDTestOff.
					SelectedLED = null;
					break;
			}
		}

		/// <summary>
		/// Undoes live previews with awaited writes: for each LED in live colour mode the backed-up
		/// colour and saved function, then the backed-up brightness. _ignoreChanges is held true
		/// throughout, so the property handlers that react to live mode being switched off do not
		/// send a second, unawaited restore.
		/// </summary>
		private async Task RestoreBackup()
		{
			_ignoreChanges = true;

			// Where is lazy, but each LED is checked only once as the loop reaches it, so clearing
			// LiveColor inside the loop does not skip any entry.
			var leds = LEDs.Where(c => c.LiveColor);
			foreach (var led in leds)
			{
				led.LiveColor = false;

				await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDColor, (uint)(led.ColorBackup.R << 16 | led.ColorBackup.G << 8 | led.ColorBackup.B));
				await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(led.ConfigIDFunction, (uint)led.LEDOutputFunctionLiveBackup!.Value);
			}

			if (_brightnessLive)
			{
				BrightnessLive = false;

				await ReaderFunctionsClass.ReaderFunctions.SetParameterByConfigIDTask(tConfigId.CID_GENERAL_BRIGHTNESS_LED, _brightnessBackup);
			}

			_ignoreChanges = false;
		}
	}
	#pragma warning restore CA1506
}
