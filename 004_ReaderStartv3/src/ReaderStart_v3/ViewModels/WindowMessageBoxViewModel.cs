/*
 * Builds the content of a modal message box that closes with a MessageBoxResult. Each constructor
 * sets the main text, the detail text and the visibility of the detail, error-detail and
 * save-to-file areas. It then calls Initialize, which picks the icon, title and system sound from
 * a MessageBoxImage, and InitializeButtons, which fills Buttons from a MessageBoxButton. The
 * chosen sound plays when the dialog is activated. A pressed button's ButtonClass goes to
 * CloseMessageBoxViewModel, which closes the dialog with that button's result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.IconPacks;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Properties;
using Res = ReaderStartV3.Properties.Resources;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Under MEF's NonShared policy each import gets its own instance, so the appended Buttons list
    /// and the texts belong to one box only.
    /// </summary>
    [Export(typeof(WindowMessageBoxViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowMessageBoxViewModel : DialogViewModel<MessageBoxResult>
    {
        /// <summary>
        /// One button of the box: its caption, its default and cancel flags, and the result the
        /// dialog closes with when it is pressed.
        /// </summary>
        internal class ButtonClass
        {
            public ButtonClass(string content, bool isDefault, bool isCancel, MessageBoxResult messageBoxResult)
            {
                Content = content;
                IsDefault = isDefault;
                IsCancel = isCancel;
                MessageBoxResult = messageBoxResult;
            }

            public string Content { get; }
            public bool IsDefault { get; }
            public bool IsCancel { get; }
            public MessageBoxResult MessageBoxResult { get; }
        }

        private bool _saveToFile;
        private SystemSound _sound;

        /// <summary>
        /// The error box for an exception. Only exception.Message is shown, as the detail in the
        /// error-styled area rather than the normal one, and saving to file is offered. A null
        /// exception fails on reading Message.
        /// </summary>
        public WindowMessageBoxViewModel(Exception exception)
        {
            Master = Res.Error;
            Detail = exception.Message;
            ShowDetail = Visibility.Visible;
            NormalDetailVisibility = Visibility.Collapsed;
            ErrorDetailVisibility = Visibility.Visible;
            ShowSaveToFile = Visibility.Visible;
            Initialize(MessageBoxImage.Error);
            InitializeButtons(MessageBoxButton.OK);
        }

        /// <summary>
        /// This overload and the next one exist because a call with one or two strings would
        /// otherwise be ambiguous between the two constructors with optional parameters; C# prefers
        /// an overload that needs no default arguments.
        /// </summary>
        public WindowMessageBoxViewModel(string master)
            : this(master, null, MessageBoxImage.Information, MessageBoxButton.OK, false)
        { }

        public WindowMessageBoxViewModel(string master, string detail)
            : this(master, detail, MessageBoxImage.Information, MessageBoxButton.OK, false)
        { }

        public WindowMessageBoxViewModel(string master, string detail = null, MessageBoxImage messageBoxImage = MessageBoxImage.Information, MessageBoxButton messageBoxButton = MessageBoxButton.OK, bool showSaveToFile = false)
        {
            Master = master;
            Detail = detail;
            // The detail area is hidden when the detail is null, empty or whitespace. For example,
            // a detail of "  " collapses it.
            ShowDetail = string.IsNullOrWhiteSpace(Detail) ? Visibility.Collapsed : Visibility.Visible;
            NormalDetailVisibility = Visibility.Visible;
            ErrorDetailVisibility = Visibility.Collapsed;
            ShowSaveToFile = showSaveToFile ? Visibility.Visible : Visibility.Collapsed;
            Initialize(messageBoxImage);
            InitializeButtons(messageBoxButton);
        }

        /// <summary>
        /// This variant takes a Material icon but keeps the Information title and sound. Image must
        /// be assigned after Initialize, because Initialize overwrites Image.
        /// </summary>
        public WindowMessageBoxViewModel(string master, string detail = null, PackIconMaterialKind kind = default, MessageBoxButton messageBoxButton = MessageBoxButton.OK)
        {
            Master = master;
            Detail = detail;
            ShowDetail = string.IsNullOrWhiteSpace(Detail) ? Visibility.Collapsed : Visibility.Visible;
            NormalDetailVisibility = Visibility.Visible;
            ErrorDetailVisibility = Visibility.Collapsed;
            ShowSaveToFile = Visibility.Collapsed;
            Initialize(MessageBoxImage.Information);
            Image = kind;
            InitializeButtons(messageBoxButton);
        }

        public string Title { get; private set; }

        public string Master { get; }

        public string Detail { get; }

        public bool SaveToFile
        {
            get => _saveToFile;
            set
            {
                if (_saveToFile != value)
                {
                    _saveToFile = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public Visibility ShowSaveToFile { get; }

        public Visibility ShowDetail { get; }

        public List<ButtonClass> Buttons { get; } = new List<ButtonClass>();

        public PackIconMaterialKind Image { get; private set; }

        public Visibility ErrorDetailVisibility { get; }

        public Visibility NormalDetailVisibility { get; }

        /// <summary>
        /// Maps the image type to an icon, a title and a sound. WPF gives several MessageBoxImage
        /// names the same value (Hand, Stop and Error; Asterisk and Information; Exclamation and
        /// Warning), so those names land in the same case. None matches no case, which leaves Image
        /// at its default, Title null and no sound.
        /// </summary>
        private void Initialize(MessageBoxImage boxImage)
        {
            switch (boxImage)
            {
                case MessageBoxImage.Error:
                    Image = PackIconMaterialKind.Error;
                    Title = Res.Error;
                    _sound = SystemSounds.Exclamation;
                    break;
                case MessageBoxImage.Information:
                    Image = PackIconMaterialKind.Information;
                    Title = Res.Info;
                    _sound = SystemSounds.Asterisk;
                    break;
                case MessageBoxImage.Question:
                    Image = PackIconMaterialKind.HelpCircle;
                    Title = Res.Question;
                    _sound = SystemSounds.Question;
                    break;
                case MessageBoxImage.Warning:
                    Image = PackIconMaterialKind.Alert;
                    Title = Res.Warning;
                    _sound = SystemSounds.Hand;
                    break;
            }
        }

        /// <summary>
        /// Appends the buttons in display order. Each set has exactly one default and one cancel
        /// button. With OK alone, the single button is both, so Enter and Escape both give OK. The
        /// list is never cleared, so this must run only once per instance.
        /// </summary>
        private void InitializeButtons(MessageBoxButton boxButton)
        {
            switch (boxButton)
            {
                case MessageBoxButton.OKCancel:
                    Buttons.Add(new ButtonClass(Res.OK, true, false, MessageBoxResult.OK));
                    Buttons.Add(new ButtonClass(Res.Cancel, false, true, MessageBoxResult.Cancel));
                    break;
                case MessageBoxButton.OK:
                    Buttons.Add(new ButtonClass(Res.OK, true, true, MessageBoxResult.OK));
                    break;
                case MessageBoxButton.YesNoCancel:
                    Buttons.Add(new ButtonClass(Res.Yes, true, false, MessageBoxResult.Yes));
                    Buttons.Add(new ButtonClass(Res.No, false, false, MessageBoxResult.No));
                    Buttons.Add(new ButtonClass(Res.Cancel, false, true, MessageBoxResult.Cancel));
                    break;
                case MessageBoxButton.YesNo:
                    Buttons.Add(new ButtonClass(Res.Yes, true, false, MessageBoxResult.Yes));
                    Buttons.Add(new ButtonClass(Res.No, false, true, MessageBoxResult.No));
                    break;
            }
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // _sound stays null when Initialize matched no case, so nothing plays then.
            _sound?.Play();

            return Task.CompletedTask;
        }

        public void CloseMessageBoxViewModel(ButtonClass button)
        {
            // Passes the pressed button's stored result to TryClose as the dialog's outcome.
            TryClose(button.MessageBoxResult);
        }
    }
}
