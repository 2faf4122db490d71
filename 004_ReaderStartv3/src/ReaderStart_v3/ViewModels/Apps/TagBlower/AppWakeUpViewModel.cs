/*
 * Configures the TagBlower function of a reader from a Caliburn.Micro view model. It reads and
 * writes the listening port, the license keys, the list of magic words and five datagram texts,
 * and it shows the raw TCP output of the reader. Every reader exchange goes through TagBlowerTask
 * with an EnumTagBlower command, and the XML payloads are built and parsed here using the names in
 * Strings. SelectedIndex drives the flow: changing it first deactivates the old index, which
 * prompts to save changed datagrams or stops the listener, and then activates the new one, which
 * loads that index's data. The static Backup snapshot is compared with the edited datagram fields
 * to decide whether to ask about applying changes. The lifecycle overrides at the end reuse the
 * same activate and deactivate paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Caliburn.Micro;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using RRU4DotNet;
using ReaderStartV3.Interfaces;
using ReaderStartV3.ViewModels.Apps.LicenseManagement;
using static ReaderFunctionsClass.ReaderFunctions;
using static ReaderStartV3.App;
using static ReaderStartV3.Helper.TranslateReaderErrorCode;
using static ReaderStartV3.Helper.TranslateResultFlag;
using static ReaderStartV3.Properties.Resources;
using static ReaderStartV3LicenseManagement.LicenseType;
using static RRU4DotNet.tReaderErrorCode;
using static RRU4DotNet.tResultFlag;
using Application = System.Windows.Application;
using Effects;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace ReaderStartV3.ViewModels.Apps.TagBlower
{
	/// <summary>
	/// Exported to MEF with a NonShared policy, so each import gets a new instance. The static
	/// Backup fields are still shared by all of those instances.
	/// </summary>
	[Export(typeof(AppTagBlowerViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal class AppTagBlowerViewModel : AppLicenseManagementClass
	{
		#region Strings
		/// <summary>
		/// Element and attribute names of the XML exchanged with the reader. Both the parsing side
		/// (SelectSingleNode paths) and the writing side (XmlWriter calls) use these constants, so
		/// a rename here changes both directions together.
		/// </summary>
		internal class Strings
		{
			public const string TagBlowerConfiguration = "TagBlowerConfiguration";
			public const string Port = "Port";
			public const string MagicWords = "MagicWords";
			public const string MagicWord = "MagicWord";
			public const string Word = "Word";
			public const string Default = "Default";
			public const string Values = "Values";
			public const string Value = "Value";
			public const string Type = "Type";
			public const string Name = "Name";
			public const string Id = "Id";
			public const string Min = "Min";
			public const string Max = "Max";
			public const string Group = "Group";
			public const string Groups = "Groups";
			public const string Optional = "Optional";
			public const string Datagrams = "Datagrams";
			public const string ComingText = "ComingText";
			public const string GoingText = "GoingText";
			public const string StartText = "StartText";
			public const string HeartbeatText = "HeartbeatText";
			public const string StopText = "StopText";
			public const string On = "On";
		}

		/// <summary>
		/// Pairs a group name, fixed at construction, with a list of magic words.
		/// </summary>
		internal class MagicWordGroupClass
		{
			public string Group { get; }
			public List<MagicWordClass> MagicWords { get; } = new();

			public MagicWordGroupClass(string group)
			{
				Group = group;
			}
		}

		/// <summary>
		/// One magic word parsed by GetMagicWordsTask from a Group/MagicWord node. Group copies the
		/// Name attribute of the enclosing group.
		/// </summary>
		internal class MagicWordClass
		{
			public string Group { get; set; }
			public string Word { get; set; }
			public bool Optional { get; set; }
			public uint ValueType { get; set; } // 0..NoValue,1..Range,2..List,3..Text
			public string Default { get; set; }
			/// <summary>
			/// For a Range word this holds two entries whose Ids are "Min" and "Max". For a List
			/// word it holds one entry per Value node: the node's number plus its Id attribute. For
			/// other types it stays empty.
			/// </summary>
			public List<(double Value, string Id)> Values { get; } = new();
		}
		#endregion

		#region Backup

		/// <summary>
		/// Holds the datagram settings as last read from the reader or last written to it
		/// successfully. Because the fields are static, they outlive any single view model
		/// instance. OnDeactivateByIndexTask compares them with the edited fields to detect unsaved
		/// changes.
		/// </summary>
		internal class Backup
		{
			public static string ComingText = null;
			public static bool ComingTextChecked = false;
			public static string GoingText = null;
			public static bool GoingTextChecked = false;
			public static string StartText = null;
			public static bool StartTextChecked = false;
			public static string HeartbeatText = null;
			public static bool HeartbeatTextChecked = false;
			public static string StopText = null;
			public static bool StopTextChecked = false;
		}
		#endregion

		#region Constructor
		private readonly IEventAggregator _eventAggregator;
		private readonly IDialogManager _dialogManager;
		private readonly Globals.ApplicationSettings _applicationSettings;

		/// <summary>
		/// MEF supplies the dependencies. The dialog manager shows the confirmation and edit
		/// dialogs, and the event aggregator carries the status messages each reader call
		/// publishes.
		/// </summary>
		[ImportingConstructor]
		public AppTagBlowerViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, Globals.ApplicationSettings applicationSettings)
		{
			_eventAggregator = eventAggregator;
			_dialogManager = dialogManager;
			_applicationSettings = applicationSettings;
		}
		#endregion

		#region SelectedIndex

		/// <summary>
		/// A value of -1 means nothing has been selected yet. DoAfterStart and DoOnActivate treat
		/// that as a first activation and select index 0.
		/// </summary>
		private int _selectedIndex = -1;

		public int SelectedIndex
		{
			get => _selectedIndex;
			// Raises the change notification at once, but runs the old-to-new transition on the
			// thread pool without awaiting it, so the setter returns before loading finishes.
			// Example: going from 1 to 2 runs the deactivation of 1, which may prompt to apply
			// datagrams. It then runs nothing for activating 2, because only indexes 0 and 1 load
			// data.
			set
			{
				if (_selectedIndex != value)
				{
					var oldSelectedIndex = _selectedIndex;
					_selectedIndex = value;
					Task.Run(() => SelectedIndexChanged(oldSelectedIndex, _selectedIndex));
					NotifyOfPropertyChange(nameof(SelectedIndex));
				}
			}
		}

		/// <summary>
		/// Does nothing unless IsAlive is true. Deactivation of the old index is awaited before
		/// activation starts, so a save confirmed when leaving index 1 completes before the next
		/// index loads.
		/// </summary>
		private async Task SelectedIndexChanged(int oldSelectedIndex, int selectedIndex)
		{
			if (!IsAlive.HasValue || !IsAlive.Value) return;

			await OnDeactivateByIndexTask(oldSelectedIndex);
			await OnActivateByIndexTask(selectedIndex);
		}
		#endregion

		#region OnDeactivateByIndex

		/// <summary>
		/// Only indexes 1 and 2 need work when left; any other index passes through the switch
		/// without effect.
		/// </summary>
		private async Task OnDeactivateByIndexTask(int index)
		{
			switch (index)
			{
				case 1:
					// Any difference between an edited field and Backup counts as unsaved. String
					// != compares by value, so null and an empty string count as different.
					if (Backup.ComingText != _comingText
					    || Backup.ComingTextChecked != _comingTextChecked
					    || Backup.GoingText != _goingText
					    || Backup.GoingTextChecked != _goingTextChecked
					    || Backup.StartText != _startText 
					    || Backup.StartTextChecked != _startTextChecked
					    || Backup.HeartbeatText != _heartbeatText
					    || Backup.HeartbeatTextChecked != _heartbeatTextChecked
					    || Backup.StopText != _stopText
					    || Backup.StopTextChecked != _stopTextChecked)
					{
						// Only a Yes answer writes to the reader. A No leaves Backup unchanged,
						// and the next activation of index 1 reloads the fields from the reader,
						// so the edits are not kept.
						var viewModel = new WindowMessageBoxViewModel(ApplyChanges + "?", null, MessageBoxImage.Question, MessageBoxButton.YesNo);
						var messageBoxResult = await _dialogManager.ShowDialogAsync(viewModel, null, true);
						if (messageBoxResult == MessageBoxResult.Yes)
						{
							// IsBusy spans only the write, not the prompt.
							IsBusy = true;
							await SetDatagramsTask();
							IsBusy = false;
						}
					}

					break;
				case 2:
					// Asks the listener loop in Do to stop, then polls every 100 ms until
					// StartListener clears TaskBusy. This way the index change completes only
					// after the listener has ended.
					IsBusy = true;
					if (_taskBusy)
					{
						_taskCancelled = true;
						while (_taskBusy) await Task.Delay(100);
					}

					IsBusy = false;
					break;
			}
		}
		#endregion

		#region OnActivateByIndex

		/// <summary>
		/// Index 0 loads the hardware key, the license data and the port; index 1 loads the magic
		/// words and then the datagrams. IsBusy is raised once around each whole group of reads.
		/// </summary>
		private async Task OnActivateByIndexTask(int index)
		{
			switch (index)
			{
				case 0:
					IsBusy = true;
					await GetHardwareKeyTask();
					await GetLicenseKeyTask();
					await GetPortTask();
					IsBusy = false;
					break;
				case 1:
					IsBusy = true;
					await GetMagicWordsTask();
					await GetDatagramsTask();
					IsBusy = false;
					break;
			}
		}
		#endregion

		#region Hardware

		/// <summary>
		/// Public entry points wrap the private Task method in IsBusy. Code that chains several
		/// reads calls the private versions, so IsBusy is set once per group.
		/// </summary>
		public override async Task GetHardwareKey()
		{
			IsBusy = true;
			await GetHardwareKeyTask();
			IsBusy = false;
		}

		/// <summary>
		/// Checks, in order, the transport error code, the timeout, the reader result flag and then
		/// whether data is present. Each failing level publishes its own status text and sets the
		/// glow state to Error. HardwareKey is assigned in every case, so a failure clears any
		/// earlier key to null.
		/// </summary>
		private async Task GetHardwareKeyTask()
		{
			string hardwareKey = null;
			var readerResult = await TagBlowerTask(EnumTagBlower.GetHardwareKey, null, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						if (readerResult.ResultData?.Length > 0)
						{
							// The reader returns a NUL-padded ASCII string, and TrimEnd removes
							// the padding. Example: the bytes "K1\0\0" give "K1".
							hardwareKey = Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
							GetHardwareKeyGlowState = GlowBehavior.GlowState.OK;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetHardwareKey: {Successful}", EnumMessageType.Info));
						}
						else
						{
							GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetHardwareKey: {NoData}", EnumMessageType.Error));
						}
					}
					else
					{
						// When the result flag reports failure, the reader may still send text.
						// That text is appended after the translated flag, separated by a colon.
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetHardwareKey: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetHardwareKey: {Timeout}", EnumMessageType.Error));
					GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetHardwareKey: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				GetHardwareKeyGlowState = GlowBehavior.GlowState.Error;
			}

			HardwareKey = hardwareKey;
		}
		#endregion

		#region License

		public override async Task GetLicenseKey()
		{
			IsBusy = true;
			await GetLicenseKeyTask();
			IsBusy = false;
		}

		/// <summary>
		/// Uses the same check sequence as GetHardwareKeyTask. The five license values start at
		/// their defaults and are all assigned at the end, so any failure resets them.
		/// </summary>
		private async Task GetLicenseKeyTask()
		{
			string licenseKey = null;
			var licenseKeyType = ReaderStartV3LicenseManagement.LicenseKeyType.Unknown;
			var licenseData = (uint)0;
			var licenseDataDemo = (uint)0;
			var licenseType = LTNone;
			var readerResult = await TagBlowerTask(EnumTagBlower.GetLicenseKey, null, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						// Answers of five bytes or fewer count as NoData.
						if (readerResult.ResultData?.Length > 5)
						{
							var length = readerResult.ResultData.Length;
							var offset = 0;

							// LicenseKey
							var l = Array.IndexOf(readerResult.ResultData, (byte)0, offset); 
							// The key runs up to and including the first NUL byte, and l becomes
							// its length with the NUL. Example: "AB\0…" at offset 0 gives an index
							// of 2, l = 3, the key "AB" and a new offset of 3. Without a NUL,
							// length is set to 0, so every later field keeps its default.
							if (l != -1)
							{
								l++;
								l -= offset;
								licenseKey = Encoding.ASCII.GetString(readerResult.ResultData, offset, l).TrimEnd('\0');
								length -= l;
								offset += l;
							}
							else
							{
								length = 0;
							}

							// LicenseKeyType
							if (length >= 1)
							{
								// The single byte after the key is cast to the key type enum.
								licenseKeyType = (ReaderStartV3LicenseManagement.LicenseKeyType)readerResult.ResultData[offset];
								length -= 1;
								offset += 1;
							}
							else
							{
								// Once length is 0, every following length check fails, so parsing
								// stops at the first field that is missing.
								length = 0;
							}

							// LicenseData
							if (length >= 4)
							{
								// Four bytes assembled little-endian, lowest byte first. Example:
								// 10 27 00 00 (hex) gives 0x2710 = 10000.
								licenseData = (uint)(readerResult.ResultData[offset] << 0 | readerResult.ResultData[offset + 1] << 8 | readerResult.ResultData[offset + 2] << 16 | readerResult.ResultData[offset + 3] << 24);
								length -= 4;
								offset += 4;
							}
							else
							{
								length = 0;
							}

							// LicenseDataDemo
							if (length >= 4)
							{
								// A second little-endian uint with the same layout, stored as the
								// demo license data.
								licenseDataDemo = (uint)(readerResult.ResultData[offset] << 0 | readerResult.ResultData[offset + 1] << 8 | readerResult.ResultData[offset + 2] << 16 | readerResult.ResultData[offset + 3] << 24);
								length -= 4;
								offset += 4;
							}
							else
							{
								length = 0;
							}

							// The last byte is the license type. If it is missing, the type stays
							// LTNone.
							if (length >= 1)
							{
								licenseType = (ReaderStartV3LicenseManagement.LicenseType)readerResult.ResultData[offset];
							}

							// Success is reported whenever the answer was longer than five bytes,
							// even if some trailing fields fell back to their defaults.
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetLicenseKey: {Successful}", EnumMessageType.Info));
							GetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
						}
						else
						{
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetLicenseKey: {NoData}", EnumMessageType.Error));
							GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
						}
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetLicenseKey: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetLicenseKey: {Timeout}", EnumMessageType.Error));
					GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetLicenseKey: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				GetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
			}

			LicenseKey = licenseKey;
			LicenseKeyType = licenseKeyType;
			LicenseData = licenseData;
			LicenseDataDemo = licenseDataDemo;
			LicenseType = licenseType;
		}

		/// <summary>
		/// Writes the key and then reads it back, so the displayed license fields show what the
		/// reader stored.
		/// </summary>
		public override async Task SetLicenseKey()
		{
			IsBusy = true;
			await SetLicenseKeyTask();
			await GetLicenseKeyTask();
			IsBusy = false;
		}

		private async Task SetLicenseKeyTask()
		{
			// Sends the key as ASCII with a terminating NUL. A null LicenseKey interpolates as
			// empty text, so only the NUL is sent.
			var readerResult = await TagBlowerTask(EnumTagBlower.SetLicenseKey, Encoding.ASCII.GetBytes($"{LicenseKey}\0"), -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetLicenseKey: {Successful}", EnumMessageType.Info));
						SetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetLicenseKey: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						SetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetLicenseKey: {Timeout}", EnumMessageType.Error));
					SetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetLicenseKey: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				SetLicenseKeyGlowState = GlowBehavior.GlowState.Error;
			}
		}

		public override async Task GetReleaseKey()
		{
			IsBusy = true;
			await GetReleaseKeyTask();
			IsBusy = false;
		}

		/// <summary>
		/// Reads the release key text. On success it also re-reads the hardware key and the license
		/// key before reporting success, so those fields are refreshed within the same call.
		/// ReleaseKey is null after any failure.
		/// </summary>
		private async Task GetReleaseKeyTask()
		{
			string releaseKey = null;
			var readerResult = await TagBlowerTask(EnumTagBlower.ReleaseLicenseKey, null, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						if (readerResult.ResultData?.Length > 0)
						{
							releaseKey = Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
							await GetHardwareKeyTask();
							await GetLicenseKeyTask();
							GetReleaseKeyGlowState = GlowBehavior.GlowState.OK;
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetReleaseKey: {Successful}", EnumMessageType.Info));
						}
						else
						{
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetReleaseKey: {NoData}", EnumMessageType.Error));
							GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
						}
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetReleaseKey: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetReleaseKey: {Timeout}", EnumMessageType.Error));
					GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetReleaseKey: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				GetReleaseKeyGlowState = GlowBehavior.GlowState.Error;
			}

			ReleaseKey = releaseKey;
		}

		/// <summary>
		/// Resolves the activation dialog through IoC, hands this instance to it via
		/// LicenseManagementViewModel, and shows it modally.
		/// </summary>
		public override async Task ActivateLicense()
		{
			var viewModel = IoC.Get<WindowLicenseManagementActivateViewModel>();
			viewModel.LicenseManagementViewModel = this;
			await _dialogManager.ShowDialogAsync(viewModel, null, true);
		}

		/// <summary>
		/// The release dialog opens only after an explicit Yes in the warning box; any other answer
		/// does nothing.
		/// </summary>
		public override async Task ReleaseLicense()
		{
			var viewModel = new WindowMessageBoxViewModel(Properties.Resources.ReleaseLicense, AreYouSureToReleaseLicense + Environment.NewLine + Environment.NewLine + Properties.Resources.Continue + "?", MessageBoxImage.Exclamation, MessageBoxButton.YesNo);
			var messageBoxResult = await _dialogManager.ShowDialogAsync(viewModel, null, true);
			if (messageBoxResult == MessageBoxResult.Yes)
			{
				var viewModel2 = IoC.Get<WindowLicenseManagementReleaseViewModel>();
				viewModel2.LicenseManagementViewModel = this;
				await _dialogManager.ShowDialogAsync(viewModel2, null, true);
			}
		}
		#endregion

		#region Port

		/// <summary>
		/// Declared async void so it can be bound as a UI action; no caller awaits its completion.
		/// </summary>
		public async void GetPort()
		{
			IsBusy = true;
			await GetPortTask();
			IsBusy = false;
		}

		/// <summary>
		/// Reads the port back after writing it, so Port shows the value the reader stored.
		/// </summary>
		public async void SetPort()
		{
			IsBusy = true;
			await SetPortTask();
			await GetPortTask();
			IsBusy = false;
		}

		/// <summary>
		/// Expects XML shaped as TagBlowerConfiguration/Port. A value that is non-numeric or
		/// outside 0–65535, such as "70000", fails ushort.TryParse and reports WrongParameters. If
		/// the Port node is missing, no status is published and GetPortGlowState keeps its previous
		/// value. Malformed XML throws inside Load and is reported through the catch.
		/// </summary>
		private async Task GetPortTask()
		{
			var readerResult = await TagBlowerTask(EnumTagBlower.GetPort, null, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						if (readerResult.ResultData != null)
						{
							try
							{
								using (var memoryStream = new MemoryStream(readerResult.ResultData))
								{
									var xmlDocument = new XmlDocument();
									xmlDocument.Load(memoryStream);
									// The property pattern matches only when the node exists and
									// its InnerText is non-null.
									if (xmlDocument.SelectSingleNode($@"{Strings.TagBlowerConfiguration}/{Strings.Port}") is { InnerText: { } } port)
									{
										if (ushort.TryParse(port.InnerText, out var value))
										{
											Port = value;
											await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetPort: {Successful}", EnumMessageType.Info));
											GetPortGlowState = GlowBehavior.GlowState.OK;
										}
										else
										{
											await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetPort: {WrongParameters}", EnumMessageType.Error));
											GetPortGlowState = GlowBehavior.GlowState.Error;
										}
									}
								}
							}
							catch (Exception exception)
							{
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetPort: {exception.Message}", EnumMessageType.Error));
								GetPortGlowState = GlowBehavior.GlowState.Error;
							}
						}
						else
						{
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetPort: {NoData}", EnumMessageType.Error));
							GetPortGlowState = GlowBehavior.GlowState.Error;
						}
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetPort: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						GetPortGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetPort: {Timeout}", EnumMessageType.Error));
					GetPortGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetPort: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				GetPortGlowState = GlowBehavior.GlowState.Error;
			}
		}

		/// <summary>
		/// Builds a document of the form
		/// &lt;TagBlowerConfiguration&gt;&lt;Port&gt;n&lt;/Port&gt;&lt;/TagBlowerConfiguration&gt;,
		/// using the shared writer settings XmlWriterSettingsReader, and sends it with the SetPort
		/// command.
		/// </summary>
		private async Task SetPortTask()
		{
			var bytes = Array.Empty<byte>();
			using (var memoryStream = new MemoryStream())
			{
				using (var xmlWriter = XmlWriter.Create(memoryStream, XmlWriterSettingsReader))
				{
					await xmlWriter.WriteStartElementAsync(null, Strings.TagBlowerConfiguration, null);
					await xmlWriter.WriteElementStringAsync(null, Strings.Port, null, _port.ToString());
					await xmlWriter.WriteEndElementAsync();
					await xmlWriter.FlushAsync();
				}
				await memoryStream.FlushAsync();
				// The writer has already been disposed at this point, which flushes all of its
				// output, so ToArray holds the complete document.
				bytes = memoryStream.ToArray();
			}

			var readerResult = await TagBlowerTask(EnumTagBlower.SetPort, bytes, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetPort: {Successful}", EnumMessageType.Info));
						SetPortGlowState = GlowBehavior.GlowState.OK;
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetPort: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						SetPortGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetPort: {Timeout}", EnumMessageType.Error));
					SetPortGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetPort: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				SetPortGlowState = GlowBehavior.GlowState.Error;
			}
		}

		/// <summary>
		/// The port used before the reader has been queried; Do also connects to this field.
		/// </summary>
		private ushort _port = 14007;

		public ushort? Port
		{
			get => _port;
			set
			{
				// A null assignment is stored as 1. Example: setting Port to null and then calling
				// SetPort sends port 1.
				var port = value is null ? (ushort)1 : value.Value;
				if (_port != port)
				{
					_port = port;
					NotifyOfPropertyChange(nameof(Port));
				}
			}
		}
		#endregion

		#region MagicWords

		public async void GetMagicWords()
		{
			IsBusy = true;
			await GetMagicWordsTask();
			IsBusy = false;
		}

		private async Task GetMagicWordsTask()
		{
			var magicWords = new List<MagicWordClass>();
			var readerResult = await TagBlowerTask(EnumTagBlower.GetMagicWords, null, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						if (readerResult.ResultData != null)
						{
							try
							{
								using (var memoryStream = new MemoryStream(readerResult.ResultData))
								{
									var xmlDocument = new XmlDocument();
									xmlDocument.Load(memoryStream);
									if (xmlDocument.SelectSingleNode($@"{Strings.TagBlowerConfiguration}/{Strings.Groups}") is { } groups)
									{
										if (groups.SelectNodes($@"{Strings.Group}") is { } groupNodes)
										{
											foreach (XmlNode groupNode in groupNodes)
											{
												// A group without a Name attribute is skipped
												// together with all of its words.
												if (groupNode.Attributes?[Strings.Name]?.InnerText is var group && group != null)
												{
													if (groupNode.SelectNodes($@"{Strings.MagicWord}") is { } magicWordNodes)
													{
														foreach (XmlNode magicWordNode in magicWordNodes)
														{
															// Convert on a null string gives false or 0. So a
															// missing Optional attribute means false, and a
															// missing Values node or Type means ValueType 0.
															// Text that cannot be converted, such as
															// Optional="yes", throws and ends the parse in the
															// catch; words added before that point stay in the
															// list.
															var magicWord = new MagicWordClass
															{
																Group = group,
																Optional = Convert.ToBoolean(magicWordNode.Attributes?[Strings.Optional]?.InnerText),
																Word = magicWordNode.SelectSingleNode($@"{Strings.Word}")?.InnerText,
																ValueType = Convert.ToUInt32(magicWordNode.SelectSingleNode($@"{Strings.Values}")?.Attributes?[Strings.Type]?.InnerText),
																Default = magicWordNode.SelectSingleNode($@"{Strings.Values}")?.Attributes?[Strings.Default]?.InnerText
															};

															if (magicWordNode.SelectSingleNode($@"{Strings.Values}") is { } values)
															{
																switch (magicWord.ValueType)
																{
																	case 1: // Range
																		// Min and Max are located by their Id attribute. A
																		// missing one converts null to 0 instead of being
																		// skipped.
																		magicWord.Values.Add((Convert.ToDouble(values.SelectSingleNode($@"{Strings.Value}[@{Strings.Id}=""{Strings.Min}""]")?.InnerText), Strings.Min));
																		magicWord.Values.Add((Convert.ToDouble(values.SelectSingleNode($@"{Strings.Value}[@{Strings.Id}=""{Strings.Max}""]")?.InnerText), Strings.Max));
																		break;
																	case 2: // List
																		if (values.SelectNodes($@"{Strings.Value}") is { } valueNodes)
																		{
																			foreach (XmlNode valueNode in valueNodes)
																			{
																				// Each Value node's text becomes the number and its
																				// Id attribute becomes the label.
																				magicWord.Values.Add((Convert.ToDouble(valueNode.InnerText), valueNode.Attributes?[Strings.Id]?.InnerText));
																			}
																		}
																		break;
																}
															}

															// Checks the value count for each type: Range needs
															// exactly two, List at least one, and Text none.
															// Type 0 and any other number pass unchecked. A word
															// that fails is skipped with continue, and the rest
															// of the group is still read.
															if (magicWord.ValueType == 1 && magicWord.Values.Count != 2) continue; // Range,{min,max}
															if (magicWord.ValueType == 2 && magicWord.Values.Count <= 0) continue; // List,{...}
															if (magicWord.ValueType == 3 && magicWord.Values.Count != 0) continue; // Text,{}
															magicWords.Add(magicWord);
														}
													}
												}
											}
										}
									}
								}

								// Success is reported even when no words survived the checks or no
								// Groups node existed.
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetMagicWords: {Successful}", EnumMessageType.Info));
								GetMagicWordsGlowState = GlowBehavior.GlowState.OK;
							}
							catch (Exception exception)
							{
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetMagicWords: {exception.Message}", EnumMessageType.Error));
								GetMagicWordsGlowState = GlowBehavior.GlowState.Error;
							}
						}
						else
						{
							await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetMagicWords: {NoData}", EnumMessageType.Error));
							GetMagicWordsGlowState = GlowBehavior.GlowState.Error;
						}
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetMagicWords: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						GetMagicWordsGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetMagicWords: {Timeout}", EnumMessageType.Error));
					GetMagicWordsGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetMagicWords: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				GetMagicWordsGlowState = GlowBehavior.GlowState.Error;
			}

			MagicWords = magicWords;
		}

		/// <summary>
		/// The list is replaced as a whole, and only the setter raises a notification. Changing the
		/// list in place is not announced.
		/// </summary>
		private List<MagicWordClass> _magicWords;

		public List<MagicWordClass> MagicWords
		{
			get => _magicWords;
			set
			{
				_magicWords = value;
				NotifyOfPropertyChange(nameof(MagicWords));
			}
		}

		private MagicWordClass _magicWord;

		public MagicWordClass MagicWord
		{
			get => _magicWord;
			set
			{
				_magicWord = value;
				NotifyOfPropertyChange(nameof(MagicWord));
			}
		}
		#endregion

		#region Datagrams

		public async void GetDatagrams()
		{
			IsBusy = true;
			await GetDatagramsTask();
			IsBusy = false;
		}

		/// <summary>
		/// All ten values start as null or false. Whatever the outcome, they are copied both into
		/// Backup and into the bound properties, so after a failed read the fields match Backup and
		/// leaving index 1 raises no save prompt.
		/// </summary>
		private async Task GetDatagramsTask()
		{
			var comingTextChecked = false;
			string comingText = null;
			var goingTextChecked = false;
			string goingText = null;
			var startTextChecked = false;
			string startText = null;
			var heartbeatTextChecked = false;
			string heartbeatText = null;
			var stopTextChecked = false;
			string stopText = null;
			var readerResult = await TagBlowerTask(EnumTagBlower.GetDatagrams, null, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						if (readerResult.ResultData != null)
						{
							try
							{
								using (var memoryStream = new MemoryStream(readerResult.ResultData))
								{
									var xmlDocument = new XmlDocument();
									// Keeps leading and trailing spaces and line breaks inside
									// each element, so the datagram texts are read back with the
									// whitespace they were sent with.
									xmlDocument.PreserveWhitespace = true;
									xmlDocument.Load(memoryStream);

									if (xmlDocument.SelectSingleNode($@"{Strings.TagBlowerConfiguration}/{Strings.Datagrams}/{Strings.ComingText}") is { } comingTextNode)
									{
										// bool.TryParse accepts "True" and "False" in any letter
										// case, which matches what SetDatagramsTask writes. A
										// missing or different value leaves the flag false.
										bool.TryParse(comingTextNode.Attributes?[Strings.On]?.Value, out comingTextChecked);
										comingText = comingTextNode.InnerText;
										// A datagram counts as switched on only if it also has
										// text. Example: On="True" with empty content ends up
										// unchecked.
										comingTextChecked &= !string.IsNullOrEmpty(comingText);
									}

									if (xmlDocument.SelectSingleNode($@"{Strings.TagBlowerConfiguration}/{Strings.Datagrams}/{Strings.GoingText}") is { } goingTextNode)
									{
										bool.TryParse(goingTextNode.Attributes?[Strings.On]?.Value, out goingTextChecked);
										goingText = goingTextNode.InnerText;
										goingTextChecked &= !string.IsNullOrEmpty(goingText);
									}

									if (xmlDocument.SelectSingleNode($@"{Strings.TagBlowerConfiguration}/{Strings.Datagrams}/{Strings.StartText}") is { } startTextNode)
									{
										bool.TryParse(startTextNode.Attributes?[Strings.On]?.Value, out startTextChecked);
										startText = startTextNode.InnerText;
										startTextChecked &= !string.IsNullOrEmpty(startText);
									}

									if (xmlDocument.SelectSingleNode($@"{Strings.TagBlowerConfiguration}/{Strings.Datagrams}/{Strings.HeartbeatText}") is { } heartbeatTextNode)
									{
										bool.TryParse(heartbeatTextNode.Attributes?[Strings.On]?.Value, out heartbeatTextChecked);
										heartbeatText = heartbeatTextNode.InnerText;
										heartbeatTextChecked &= !string.IsNullOrEmpty(heartbeatText);
									}

									if (xmlDocument.SelectSingleNode($@"{Strings.TagBlowerConfiguration}/{Strings.Datagrams}/{Strings.StopText}") is { } stopTextNode)
									{
										bool.TryParse(stopTextNode.Attributes?[Strings.On]?.Value, out stopTextChecked);
										stopText = stopTextNode.InnerText;
										stopTextChecked &= !string.IsNullOrEmpty(stopText);
									}
								}

								// A missing datagram element is not an error; that text just stays
								// null and unchecked.
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetDatagrams: {Successful}", EnumMessageType.Info));
								GetDatagramsGlowState = GlowBehavior.GlowState.OK;
							}
							catch (Exception exception)
							{
								await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetDatagrams: {exception.Message}", EnumMessageType.Error));
								GetDatagramsGlowState = GlowBehavior.GlowState.Error;
							}
						}
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetDatagrams: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						GetDatagramsGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetDatagrams: {Timeout}", EnumMessageType.Error));
					GetDatagramsGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: GetDatagrams: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				GetDatagramsGlowState = GlowBehavior.GlowState.Error;
			}

			Backup.ComingText = comingText;
			Backup.ComingTextChecked = comingTextChecked;
			Backup.GoingText = goingText;
			Backup.GoingTextChecked = goingTextChecked;
			Backup.StartText = startText;
			Backup.StartTextChecked = startTextChecked;
			Backup.HeartbeatText = heartbeatText;
			Backup.HeartbeatTextChecked = heartbeatTextChecked;
			Backup.StopText = stopText;
			Backup.StopTextChecked = stopTextChecked;

			// Each checked flag is set before its text, and each setter notifies only when the
			// value actually changes.
			ComingTextChecked = comingTextChecked;
			ComingText = comingText;
			GoingTextChecked = goingTextChecked;
			GoingText = goingText;
			StartTextChecked = startTextChecked;
			StartText = startText;
			HeartbeatTextChecked = heartbeatTextChecked;
			HeartbeatText = heartbeatText;
			StopTextChecked = stopTextChecked;
			StopText = stopText;
		}

		/// <summary>
		/// Writes the datagrams and then reads them back, so Backup and the fields both take the
		/// reader's stored state.
		/// </summary>
		public async void SetDatagrams()
		{
			IsBusy = true;
			await SetDatagramsTask();
			await GetDatagramsTask();
			IsBusy = false;
		}

		/// <summary>
		/// Writes each datagram as an element whose On attribute holds bool.ToString() ("True" or
		/// "False") and whose content is the text. A null text becomes empty, which
		/// GetDatagramsTask then reads back as unchecked. XmlWriter escapes markup characters in
		/// the text.
		/// </summary>
		private async Task SetDatagramsTask()
		{
			var bytes = Array.Empty<byte>();
			using (var memoryStream = new MemoryStream())
			{
				using (var xmlWriter = XmlWriter.Create(memoryStream, XmlWriterSettingsReader))
				{
					await xmlWriter.WriteStartElementAsync(null, Strings.TagBlowerConfiguration, null);
					await xmlWriter.WriteStartElementAsync(null, Strings.Datagrams, null);

					await xmlWriter.WriteStartElementAsync(null, Strings.ComingText, null);
					await xmlWriter.WriteAttributeStringAsync(null, Strings.On, null, _comingTextChecked.ToString());
					await xmlWriter.WriteStringAsync(_comingText ?? string.Empty);
					await xmlWriter.WriteEndElementAsync();

					await xmlWriter.WriteStartElementAsync(null, Strings.GoingText, null);
					await xmlWriter.WriteAttributeStringAsync(null, Strings.On, null, _goingTextChecked.ToString());
					await xmlWriter.WriteStringAsync(_goingText ?? string.Empty);
					await xmlWriter.WriteEndElementAsync();

					await xmlWriter.WriteStartElementAsync(null, Strings.StartText, null);
					await xmlWriter.WriteAttributeStringAsync(null, Strings.On, null, _startTextChecked.ToString());
					await xmlWriter.WriteStringAsync(_startText ?? string.Empty);
					await xmlWriter.WriteEndElementAsync();

					await xmlWriter.WriteStartElementAsync(null, Strings.HeartbeatText, null);
					await xmlWriter.WriteAttributeStringAsync(null, Strings.On, null, _heartbeatTextChecked.ToString());
					await xmlWriter.WriteStringAsync(_heartbeatText ?? string.Empty);
					await xmlWriter.WriteEndElementAsync();

					await xmlWriter.WriteStartElementAsync(null, Strings.StopText, null);
					await xmlWriter.WriteAttributeStringAsync(null, Strings.On, null, _stopTextChecked.ToString());
					await xmlWriter.WriteStringAsync(_stopText ?? string.Empty);
					await xmlWriter.WriteEndElementAsync();

					// Closes Datagrams and then the root element before ending the document.
					await xmlWriter.WriteEndElementAsync();
					await xmlWriter.WriteEndElementAsync();
					await xmlWriter.WriteEndDocumentAsync();
					await xmlWriter.FlushAsync();
				}
				await memoryStream.FlushAsync();
				bytes = memoryStream.ToArray();
			}

			var readerResult = await TagBlowerTask(EnumTagBlower.SetDatagrams, bytes, -1, -1);
			if (readerResult.ReaderErrorCode == tReaderErrorCode.NOERROR)
			{
				if (!readerResult.Timeout)
				{
					if (readerResult.ResultFlag == tResultFlag.NOERROR)
					{
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetDatagrams: {Successful}", EnumMessageType.Info));
						SetDatagramsGlowState = GlowBehavior.GlowState.OK;
						// Backup is updated only after a confirmed write. A failed write leaves
						// the difference in place, so leaving index 1 prompts again.
						Backup.ComingText = _comingText;
						Backup.ComingTextChecked = _comingTextChecked;
						Backup.GoingText = _goingText;
						Backup.GoingTextChecked = _goingTextChecked;
						Backup.StartText = _startText;
						Backup.StartTextChecked = _startTextChecked;
						Backup.HeartbeatText = _heartbeatText;
						Backup.HeartbeatTextChecked = _heartbeatTextChecked;
						Backup.StopText = _stopText;
						Backup.StopTextChecked = _stopTextChecked;
					}
					else
					{
						var resultData = string.Empty;
						if (readerResult.ResultData?.Length > 0) resultData = ": " + Encoding.ASCII.GetString(readerResult.ResultData).TrimEnd('\0');
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetDatagrams: {TranslateResultFlag.Translate(readerResult.ResultFlag)}{resultData}", EnumMessageType.Error));
						SetDatagramsGlowState = GlowBehavior.GlowState.Error;
					}
				}
				else
				{
					await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetDatagrams: {Timeout}", EnumMessageType.Error));
					SetDatagramsGlowState = GlowBehavior.GlowState.Error;
				}
			}
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: SetDatagrams: {TranslateReaderErrorCode.Translate(readerResult.ReaderErrorCode)}", EnumMessageType.Error));
				SetDatagramsGlowState = GlowBehavior.GlowState.Error;
			}
		}

		/// <summary>
		/// The dialog's result replaces the text directly; the matching checked flag is not
		/// touched. The other Edit methods below follow the same pattern for their own texts.
		/// </summary>
		public async void EditComingText()
		{
			ComingText = await _dialogManager.ShowDialogAsync(new DialogEditTextViewModel(_comingText), null, true);
		}

		public async void EditGoingText()
		{
			GoingText = await _dialogManager.ShowDialogAsync(new DialogEditTextViewModel(_goingText), null, true);
		}

		public async void EditStartText()
		{
			StartText = await _dialogManager.ShowDialogAsync(new DialogEditTextViewModel(_startText), null, true);
		}

		public async void EditHeartbeatText()
		{
			HeartbeatText = await _dialogManager.ShowDialogAsync(new DialogEditTextViewModel(_heartbeatText), null, true);
		}

		public async void EditStopText()
		{
			StopText = await _dialogManager.ShowDialogAsync(new DialogEditTextViewModel(_stopText), null, true);
		}

		/// <summary>
		/// OnDeactivateByIndexTask and SetDatagramsTask read the backing fields directly. The
		/// properties raise notifications only when a value really changes.
		/// </summary>
		private bool _comingTextChecked;

		public bool ComingTextChecked
		{
			get => _comingTextChecked;
			set
			{
				if (_comingTextChecked != value)
				{
					_comingTextChecked = value;
					NotifyOfPropertyChange(nameof(ComingTextChecked));
				}
			}
		}

		private string _comingText;

		public string ComingText
		{
			get => _comingText;
			set
			{
				if (_comingText != value)
				{
					_comingText = value;
					NotifyOfPropertyChange(nameof(ComingText));
				}
			}
		}

		private bool _goingTextChecked;

		public bool GoingTextChecked
		{
			get => _goingTextChecked;
			set
			{
				if (_goingTextChecked != value)
				{
					_goingTextChecked = value;
					NotifyOfPropertyChange(nameof(GoingTextChecked));
				}
			}
		}

		private string _goingText;

		public string GoingText
		{
			get => _goingText;
			set
			{
				if (_goingText != value)
				{
					_goingText = value;
					NotifyOfPropertyChange(nameof(GoingText));
				}
			}
		}

		private bool _startTextChecked;

		public bool StartTextChecked
		{
			get => _startTextChecked;
			set
			{
				if (_startTextChecked != value)
				{
					_startTextChecked = value;
					NotifyOfPropertyChange(nameof(StartTextChecked));
				}
			}
		}

		private string _startText;

		public string StartText
		{
			get => _startText;
			set
			{
				if (_startText != value)
				{
					_startText = value;
					NotifyOfPropertyChange(nameof(StartText));
				}
			}
		}

		private bool _heartbeatTextChecked;

		public bool HeartbeatTextChecked
		{
			get => _heartbeatTextChecked;
			set
			{
				if (_heartbeatTextChecked != value)
				{
					_heartbeatTextChecked = value;
					NotifyOfPropertyChange(nameof(HeartbeatTextChecked));
				}
			}
		}

		private string _heartbeatText;

		public string HeartbeatText
		{
			get => _heartbeatText;
			set
			{
				if (_heartbeatText != value)
				{
					_heartbeatText = value;
					NotifyOfPropertyChange(nameof(HeartbeatText));
				}
			}
		}

		private bool _stopTextChecked;

		public bool StopTextChecked
		{
			get => _stopTextChecked;
			set
			{
				if (_stopTextChecked != value)
				{
					_stopTextChecked = value;
					NotifyOfPropertyChange(nameof(StopTextChecked));
				}
			}
		}

		private string _stopText;

		public string StopText
		{
			get => _stopText;
			set
			{
				if (_stopText != value)
				{
					_stopText = value;
					NotifyOfPropertyChange(nameof(StopText));
				}
			}
		}
		#endregion

		#region Listener

		/// <summary>
		/// Holds the received chunks, newest first. It is changed only on the UI thread.
		/// </summary>
		public BindableCollection<string> ListenerData { get; } = new();

		/// <summary>
		/// Caliburn.Micro guard for StartListener: it allows a start only while no listener is
		/// running.
		/// </summary>
		public bool CanStartListener => !_taskBusy;

		/// <summary>
		/// Sets TaskBusy first so both guards flip at once, and clears the cancel flag left from
		/// the previous run. It then runs the blocking socket loop on the thread pool and clears
		/// TaskBusy when the loop returns. Leaving index 2 waits on that flag. Both glow states are
		/// set to OK whether or not Do hit an error.
		/// </summary>
		public async void StartListener()
		{
			TaskBusy = true;
			TaskCancelled = false;
			await Task.Run(() =>
			{
				StartListenerGlowState = GlowBehavior.GlowState.OK;
				_eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {Listener}: {Start}", EnumMessageType.Info));
				Do();
				StopListenerGlowState = GlowBehavior.GlowState.OK;
				_eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: {Listener}: {Stop}", EnumMessageType.Info));
			});
			TaskBusy = false;
		}

		private bool _taskBusy;

		/// <summary>
		/// Each change refreshes both listener guards, since each one reads this flag.
		/// </summary>
		public bool TaskBusy
		{
			get => _taskBusy;
			set
			{
				if (_taskBusy != value)
				{
					_taskBusy = value;
					NotifyOfPropertyChange(nameof(TaskBusy));
					NotifyOfPropertyChange(() => CanStartListener);
					NotifyOfPropertyChange(() => CanStopListener);
				}
			}
		}

		/// <summary>
		/// Stop is offered only while a run is active and only until a stop has been requested.
		/// </summary>
		public bool CanStopListener => _taskBusy && !_taskCancelled;

		/// <summary>
		/// Only sets the flag. The loop in Do sees it within one poll interval, and the using block
		/// then disposes the socket.
		/// </summary>
		public void StopListener()
		{
			TaskCancelled = true;
		}

		private bool _taskCancelled;

		public bool TaskCancelled
		{
			get => _taskCancelled;
			set
			{
				if (_taskCancelled != value)
				{
					_taskCancelled = value;
					NotifyOfPropertyChange(nameof(TaskCancelled));
					NotifyOfPropertyChange(() => CanStopListener);
				}
			}
		}

		/// <summary>
		/// Connects over TCP to the reader address from the application settings at _port. It then
		/// loops until a stop is requested or the connection drops. Poll waits up to 100000 µs (100
		/// ms) for readable data, which limits how long a stop request has to wait.
		/// </summary>
		private void Do()
		{
			try
			{
				var ipAddress = IPAddress.Parse(_applicationSettings.IPAddr);
				using (var socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
				{
					socket.Connect(ipAddress, _port);
					while (socket.Connected && !_taskCancelled)
					{
						if (socket.Poll(100000, SelectMode.SelectRead))
						{
							// A readable socket with zero bytes available means the peer has
							// closed the connection. Closing the socket here makes Connected false
							// and ends the loop.
							if (socket.Available > 0)
							{
								// The buffer is sized to the bytes available at this moment, so
								// one message sent by the reader can show up as several entries.
								var bytes = new byte[socket.Available];
								socket.Receive(bytes);
								// The collection is bound to the view, so the insert is marshalled
								// to the UI thread. Inserting at index 0 puts the newest data on
								// top.
								Execute.OnUIThread(() => { ListenerData.Insert(0, Encoding.ASCII.GetString(bytes)); });
							}
							else
							{
								socket.Close();
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				// Errors from parsing the address, connecting or receiving all end the loop here
				// and are published as a status error. StartListener still reports the stop
				// afterwards.
				_eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Name}: Socket: {exception.Message}", EnumMessageType.Error));
			}
		}

		public void ClearListener()
		{
			ListenerData.Clear();
			ClearListenerGlowState = GlowBehavior.GlowState.OK;
		}
		#endregion

		#region GlowBehavior

		/// <summary>
		/// Each operation sets its glow state to OK or Error when it ends. Unlike the text
		/// properties, these setters raise a notification on every assignment, including one that
		/// repeats the same value.
		/// </summary>
		private GlowBehavior.GlowState _getPortGlowState;

		public GlowBehavior.GlowState GetPortGlowState
		{
			get => _getPortGlowState;
			set
			{
				_getPortGlowState = value;
				NotifyOfPropertyChange(nameof(GetPortGlowState));
			}
		}

		private GlowBehavior.GlowState _setPortGlowState;

		public GlowBehavior.GlowState SetPortGlowState
		{
			get => _setPortGlowState;
			set
			{
				_setPortGlowState = value;
				NotifyOfPropertyChange(nameof(SetPortGlowState));
			}
		}

		private GlowBehavior.GlowState _getMagicWordsGlowState;

		public GlowBehavior.GlowState GetMagicWordsGlowState
		{
			get => _getMagicWordsGlowState;
			set
			{
				_getMagicWordsGlowState = value;
				NotifyOfPropertyChange(nameof(GetMagicWordsGlowState));
			}
		}

		private GlowBehavior.GlowState _getDatagramsGlowState;

		public GlowBehavior.GlowState GetDatagramsGlowState
		{
			get => _getDatagramsGlowState;
			set
			{
				_getDatagramsGlowState = value;
				NotifyOfPropertyChange(nameof(GetDatagramsGlowState));
			}
		}

		private GlowBehavior.GlowState _setDatagramsGlowState;

		public GlowBehavior.GlowState SetDatagramsGlowState
		{
			get => _setDatagramsGlowState;
			set
			{
				_setDatagramsGlowState = value;
				NotifyOfPropertyChange(nameof(SetDatagramsGlowState));
			}
		}

		private GlowBehavior.GlowState _startListenerGlowState;

		public GlowBehavior.GlowState StartListenerGlowState
		{
			get => _startListenerGlowState;
			set
			{
				_startListenerGlowState = value;
				NotifyOfPropertyChange(nameof(StartListenerGlowState));
			}
		}

		private GlowBehavior.GlowState _stopListenerGlowState;

		public GlowBehavior.GlowState StopListenerGlowState
		{
			get => _stopListenerGlowState;
			set
			{
				_stopListenerGlowState = value;
				NotifyOfPropertyChange(nameof(StopListenerGlowState));
			}
		}

		private GlowBehavior.GlowState _clearListenerGlowState;

		public GlowBehavior.GlowState ClearListenerGlowState
		{
			get => _clearListenerGlowState;
			set
			{
				_clearListenerGlowState = value;
				NotifyOfPropertyChange(nameof(ClearListenerGlowState));
			}
		}
		#endregion

		#region DoAfterStart
		/// <summary>
		/// On the first start, selects index 0, and its setter triggers the activation. On later
		/// starts, reloads the current index on the thread pool without waiting, then returns the
		/// base behaviour.
		/// </summary>
		public override Task DoAfterStart()
		{
			if (_selectedIndex == -1)
			{
				SelectedIndex = 0;
			}
			else
			{
				Task.Run(async () => await OnActivateByIndexTask(_selectedIndex));
			}

			return base.DoAfterStart();
		}
		#endregion

		#region DoBeforeStop

		/// <summary>
		/// Resetting the index to -1 makes the next start or activation behave like the first one.
		/// </summary>
		public override Task DoAfterStop()
		{
			SelectedIndex = -1;
			return base.DoAfterStop();
		}

		/// <summary>
		/// Runs the deactivation of the current index before stopping, so unsaved datagrams are
		/// offered for saving and a running listener is stopped.
		/// </summary>
		public override async Task DoBeforeStop()
		{
			await OnDeactivateByIndexTask(_selectedIndex);
		}
		#endregion

		#region DoOnActivate

		/// <summary>
		/// Loads nothing unless IsAlive is true. A first activation selects index 0; otherwise the
		/// current index is reloaded and awaited.
		/// </summary>
		public override async Task DoOnActivate()
		{
			if (IsAlive.HasValue && IsAlive.Value)
			{
				if (_selectedIndex == -1)
				{
					SelectedIndex = 0;
				}
				else
				{
					await OnActivateByIndexTask(_selectedIndex);
				}
			}
		}
		#endregion

		#region DoOnDeactivate

		/// <summary>
		/// Runs the same deactivation path as DoBeforeStop for the current index.
		/// </summary>
		public override async Task DoOnDeactivate()
		{
			await OnDeactivateByIndexTask(_selectedIndex);
		}
		#endregion
	}
}
