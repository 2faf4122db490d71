/*
 * Backs a dialog for adding, editing or deleting one priority entry held in a PrioTagClass. The
 * nullable properties and the hex bit-pointer text write straight into the PrioTag passed in, so
 * the caller's object changes as the user types. The bool dialog result only reports which button
 * closed the dialog. CheckProperty validates mask length against mask data, and the priority
 * against priorities already in use. It runs for every PrioTag property in the constructor, then
 * on each PropertyChanged of the tag while the dialog is active, and its error flags disable the
 * add/edit/delete command.
 */
using System;
using ReaderStartV3.Caliburn;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using ClassLibrary;
using ReaderStartV3.Enums;
using ReaderStartV3.Properties;

namespace ReaderStartV3.ViewModels.Apps.TorvozoEthernet
{
    [SuppressMessage("ReSharper", "ConvertToAutoPropertyWithPrivateSetter")]
    internal class AppTorvozoEthernetAddEditPriorityViewModel : DialogViewModel<bool>
    {
        #region Felder

        private string _addEditDeleteButtonText;
        private string _bitPointerAsString;
        private byte _maskLength;
        private byte _priority;
        private ushort _companyId;
        private RelayCommand _addEditDeleteCommand;
        private RelayCommand _cancelCommand;

        /// <summary>
        /// Priorities already in use; choosing any of them is flagged as an error.
        /// </summary>
        private readonly IEnumerable<byte> _priorities;
        private bool _priorityHasError;
        private bool _maskDataHasError;

        #endregion

        #region Eigenschaften

        public string Title { get; }

        public string BitPointerAsString
        {
            get { return _bitPointerAsString; }
            set
            {
                if (_bitPointerAsString == value)
                {
                    return;
                }
                _bitPointerAsString = value;
                // Parses hex digits without a prefix, e.g. "1A" gives 26. If parsing fails,
                // TryParse leaves 0, so the text is replaced by "0" and BitPointer becomes 0;
                // either way the parsed value is written into PrioTag.
                if (!uint.TryParse(_bitPointerAsString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var bitPointer))
                {
                    _bitPointerAsString = bitPointer.ToString("X");
                }
                PrioTag.BitPointer = bitPointer;
                NotifyOfPropertyChange(nameof(BitPointerAsString));
            }
        }

        public byte? MaskLength
        {
            get { return _maskLength; }
            set
            {
                // A cleared input (null) is stored as 0, both here and in PrioTag.
                var maskLength = value ?? 0;
                if (_maskLength == maskLength) 
                    return;
                _maskLength = maskLength;
                PrioTag.MaskLength = maskLength;
                NotifyOfPropertyChange(nameof(MaskLength));
            }
        }

        public byte? Priority
        {
            get { return _priority; }
            set
            {
                // Null becomes priority 0, which CheckProperty reports as an error.
                var priority = value ?? 0;
                if (_priority == priority)
                    return;
                _priority = priority;
                PrioTag.Priority = priority;
                NotifyOfPropertyChange(nameof(Priority));
            }
        }

        public ushort? CompanyId
        {
            get { return _companyId; }
            set
            {
                var companyId = value ?? 0;
                if (_companyId == companyId)
                    return;
                _companyId = companyId;
                PrioTag.CompanyId = companyId;
                NotifyOfPropertyChange(nameof(CompanyId));
            }
        }

        /// <summary>
        /// The caller's object; the setters above modify it in place.
        /// </summary>
        public AppTorvozoEthernetViewModel.PrioTagClass PrioTag { get; }

        /// <summary>
        /// False in Delete mode; mask data is then never flagged as an error.
        /// </summary>
        public bool IsEnabled { get; }

        public string AddEditDeleteButtonText
        {
            get { return _addEditDeleteButtonText; }
            set
            {
                if (_addEditDeleteButtonText == value)
                {
                    return;
                }
                _addEditDeleteButtonText = value;
                NotifyOfPropertyChange(nameof(AddEditDeleteButtonText));
            }
        }

        public bool MaskDataHasError
        {
            get { return _maskDataHasError; }
            set 
            { 
                if (_maskDataHasError == value) 
                    return;
                _maskDataHasError = value;
                NotifyOfPropertyChange(nameof(MaskDataHasError));
            }
        }

        public bool PriorityHasError
        {
            get { return _priorityHasError; }
            set 
            { 
                if (_priorityHasError == value) 
                    return;
                _priorityHasError = value;
                NotifyOfPropertyChange(nameof(PriorityHasError));
            }
        }

        public ICommand AddEditDeleteCommand
        {
            get
            {
                // Created on first use; it can execute only while neither validation flag is set.
                return _addEditDeleteCommand ?? (_addEditDeleteCommand = new RelayCommand(
                    _ => { TryClose(true); },
                    _ => !_maskDataHasError && !_priorityHasError));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(
                    _ => { TryClose(false); }));
            }
        }

        #endregion

        #region Konstruktor

        public AppTorvozoEthernetAddEditPriorityViewModel(AppTorvozoEthernetViewModel.PrioTagClass prioTag, IEnumerable<byte> priorities, EnumAddEditDelete addEditDelete )
        {
            PrioTag = prioTag;

            // These setters also write the same values back into PrioTag; no handler is attached
            // yet, since the subscription happens on activation.
            BitPointerAsString = PrioTag.BitPointer.ToString("X");
            MaskLength = PrioTag.MaskLength;
            Priority = PrioTag.Priority;
            CompanyId = PrioTag.CompanyId;

            // Must be assigned before the loop below, because validating Priority calls Contains
            // on it.
            _priorities = priorities;

            IsEnabled = (addEditDelete != EnumAddEditDelete.Delete);

            // Running CheckProperty for every property name sets both error flags for the initial
            // values; names it does not handle are ignored.
            foreach (var pi in PrioTag.GetType().GetProperties())
            {
                CheckProperty(pi.Name);
            }

            // Title and button text use the resource string keyed by the enum name, falling back
            // to the name itself.
            Title = Resources.ResourceManager.GetString(addEditDelete.ToString()) ?? $"{addEditDelete}";
            AddEditDeleteButtonText = Resources.ResourceManager.GetString(addEditDelete.ToString()) ?? $"{addEditDelete}";
        }

        #endregion

        #region private Methoden

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Subscribed on activation and removed on deactivation, so edits to PrioTag are
            // validated only while the dialog is active and the tag keeps no handler afterwards.
            PrioTag.PropertyChanged += PrioTagPropertyChanged;

            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            PrioTag.PropertyChanged -= PrioTagPropertyChanged;

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        private void PrioTagPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckProperty(e.PropertyName);
        }

        private void CheckProperty(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(PrioTag.MaskLength):
                case nameof(PrioTag.MaskData):
                {
                    var maskDataLength = PrioTag.MaskData?.Length ?? 0;
                    // The required length is the number of whole bytes covering MaskLength bits,
                    // times two. Example: MaskLength 12 gives (12+7)/8 = 2 bytes, so a length of 4
                    // is required. Null mask data counts as length 0.
                    var correctMaskDataLength = ((PrioTag.MaskLength + 7) / 8) << 1;
                    MaskDataHasError = IsEnabled && ((maskDataLength % 2 != 0) || (correctMaskDataLength != maskDataLength));
                    break;
                }
                case nameof(PrioTag.Priority):
                    // Rejects priority 0 and any priority already in _priorities.
                    PriorityHasError = PrioTag.Priority is 0 || _priorities.Contains(PrioTag.Priority);
                    break;
            }
        }

        #endregion
    }
}
