/*
 * Backs a file-save dialog with the same close protocol as the load dialog: OK returns FileName as
 * the result and Cancel returns null. Unlike the load dialog, OK needs only a non-blank name,
 * since the target file may not exist yet. InitialFileName is held separately and is never copied
 * into FileName or checked by CanOK.
 */
using ReaderStartV3.Caliburn;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;

namespace ReaderStartV3.ViewModels
{
    [Export(typeof(DialogSaveFileViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DialogSaveFileViewModel : DialogViewModel<string>
    {
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    NotifyOfPropertyChange(nameof(Title));
                }
            }
        }

        private string _filter;
        public string Filter
        {
            get => _filter;
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    NotifyOfPropertyChange(nameof(Filter));
                }
            }
        }

        private string _initialFileName;
        public string InitialFileName
        {
            get => _initialFileName;
            set
            {
                if (_initialFileName != value)
                {
                    _initialFileName = value;
                    // Only this property is notified; changing the initial name leaves FileName
                    // and CanOK untouched.
                    NotifyOfPropertyChange(nameof(InitialFileName));
                }
            }
        }

        private string _fileName;
        public string FileName
        {
            get => _fileName;
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    NotifyOfPropertyChange(nameof(FileName));

                    // CanOK is re-raised because its value is derived from FileName.
                    NotifyOfPropertyChange(() => CanOK);
                }
            }
        }

        private IEnumerable<string> _recentFilesList;
        public IEnumerable<string> RecentFilesList
        {
            get => _recentFilesList;
            set
            {
                // Notifies on every assignment, even when the same sequence is assigned again.
                _recentFilesList = value;
                NotifyOfPropertyChange(nameof(RecentFilesList));
            }
        }

        #region constructor

        /// <summary>
        /// Private, so instances come only through the NonShared export, and each request creates a
        /// new one.
        /// </summary>
        private DialogSaveFileViewModel()
        {
        }

        #endregion

        #region DialogResult

        /// <summary>
        /// Blank means null, empty or whitespace only, so "  " disables OK while "a" enables it
        /// whether or not such a file exists.
        /// </summary>
        public bool CanOK => !string.IsNullOrWhiteSpace(_fileName);

        public void OK()
        {
            TryClose(_fileName);
        }

        public void Cancel()
        {
            TryClose(null);
        }

        #endregion
    }
}
