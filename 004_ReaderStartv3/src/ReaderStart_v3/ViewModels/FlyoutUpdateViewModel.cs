/*
 * Drives a bottom-pinned, non-modal flyout that lists available updates in two bindable
 * collections and downloads the one the user picks. DownloadFile asks for a save path and
 * downloads the file from the update root URL, copying progress into the UpdateClass item. It then
 * hashes the saved file with SHA-256 and sets a check or alert icon depending on the match.
 * Opening the flyout turns auto close back on, and starting a download turns it off.
 */
#region Using Directives

using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Microsoft.Win32;
using ReaderStartV3.Classes;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using ReaderStartV3.Caliburn;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MetroDialogSettings = MahApps.Metro.Controls.Dialogs.MetroDialogSettings;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace ReaderStartV3.ViewModels {
/// <summary>
/// With the shared creation policy, MEF gives out one instance, so every import sees the same
/// collections and open state.
/// </summary>
[Export]
[PartCreationPolicy(CreationPolicy.Shared)]
// ReSharper disable once InconsistentNaming
class FlyoutUpdateViewModel : FlyoutBaseViewModel {
    private readonly IDialogManager _dialogManager;
    private bool                    _isOpen;


    /// <summary>
    /// Starts true, is set back to true on each opening, and is set false by DownloadFile.
    /// </summary>
    private bool _isAutoCloseEnabled = true;

    public override bool IsOpen {
        get => _isOpen;
        set {
            if (_isOpen == value) return;

            _isOpen = value;

            if (_isOpen) {
                // Setting this through the property raises its notification before the one for
                // IsOpen, so a download from an earlier opening no longer keeps the flyout open.
                IsAutoCloseEnabled = true; // reset state early
            }

            NotifyOfPropertyChange(nameof(IsOpen));
        }
    }

    public override MahApps.Metro.Controls.Position Position             => MahApps.Metro.Controls.Position.Bottom;
    public override bool                            IsModal              => false;
    public override bool                            IsPinned             => true;
    public override bool                            IsAutoCloseEnabled {
        get => _isAutoCloseEnabled;
        set {
            if (_isAutoCloseEnabled == value) return;

            _isAutoCloseEnabled = value;

            NotifyOfPropertyChange();
        }
    }
    /// <summary>
    /// Ten seconds, in milliseconds.
    /// </summary>
    public override long AutoCloseInterval => 10 * 1000;

    public override string              Header             { get; } = Resources.NewUpdatesAvailable;
    public override HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Center;


    public BindableCollection<UpdateClass> PerReaderStart { get; } = new BindableCollection<UpdateClass>();
    public BindableCollection<UpdateClass> PerReader      { get; } = new BindableCollection<UpdateClass>();


    /// <summary>
    /// The constructor is private, so instances come from MEF, which supplies the dialog manager
    /// used to report download errors.
    /// </summary>
    [ImportingConstructor]
    private FlyoutUpdateViewModel(IDialogManager dialogManager) {
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// Nothing awaits this async void method, so download and hashing failures are handled in the
    /// catch below instead of being propagated.
    /// </summary>
    public async void DownloadFile(UpdateClass update) {

        IsAutoCloseEnabled = false;


        // Path.GetFileName returns null only for a null path, so Name is used only when File is
        // null.
        string fileName = Path.GetFileName(update.File) ?? update.Name;


        SaveFileDialog saveFileDialog = new SaveFileDialog {
                                                               FileName = fileName
                                                           };

        bool? activeMainWindow = saveFileDialog.ShowDialog(Application.Current.MainWindow);

        if (activeMainWindow == null || !(bool) activeMainWindow) {
            // cancelled dialog, nothing to do here
            return;
        }

        WebClient webClient = null;

        DownloadProgressChangedEventHandler progressChanged = (sender, args) => {
            update.DownloadProgress = args.ProgressPercentage;
        };

        // File is appended to RootURL as it is, with no separator added.
        string url = UpdateClass.RootURL + update.File;

        // The item is put into its in-progress state before the request starts, so the view shows
        // progress from zero.
        update.DownloadIcon           = PackIconMaterialKind.DownloadOff;
        update.DownloadIconToolTip    = null;
        update.DownloadInProgress     = true;
        update.DownloadProgress       = 0;

        try {

            webClient = new WebClient();

            webClient.Headers.Add(HttpRequestHeader.UserAgent, "ReaderStart " + AssemblyInformationClass.Version);

            webClient.DownloadProgressChanged += progressChanged;

            // Because of ConfigureAwait(false), the code after this await may run off the UI
            // thread, so the catch sends the error dialog back through Execute.OnUIThreadAsync.
            await webClient.DownloadFileTaskAsync(url, saveFileDialog.FileName).ConfigureAwait(false);

            update.DownloadInProgress     = false;
            update.DownloadProgress       = 100;

            using (SHA256 sha = SHA256.Create()) {

                using (FileStream stream = File.Open(saveFileDialog.FileName, FileMode.Open)) {

                    // Each hash byte becomes two uppercase hex digits, for example 10 becomes
                    // "0A", giving 64 characters. The comparison ignores case.
                    string sha256 = string.Join(null, sha.ComputeHash(stream).Select(c => c.ToString("X2")));

                    if (string.Equals(update.SHA256, sha256, StringComparison.OrdinalIgnoreCase)) {
                        update.DownloadIcon = PackIconMaterialKind.Check;
                    } else {
                        update.DownloadIcon        = PackIconMaterialKind.Alert;
                        update.DownloadIconToolTip = Resources.WrongChecksum;
                    }

                }
            }

        } catch (Exception exception) {

            // The error is shown on the item itself, and DownloadProgress keeps the last
            // percentage that was reported.
            update.DownloadIcon           = PackIconMaterialKind.Alert;
            update.DownloadIconToolTip    = exception.Message;
            update.DownloadInProgress     = false;

            await Execute.OnUIThreadAsync(async () => {
                await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(exception));
            });

        } finally {

            if (webClient != null) {
                // The handler is detached before disposal so the client no longer refers to the
                // update item.
                webClient.DownloadProgressChanged -= progressChanged;

                webClient.Dispose();
            }
        }

    }



}

}
