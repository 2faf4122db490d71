/*
 * Lets the user choose one CommunicationStandardClass from CommunicationStandards. OK closes with
 * the selection and Cancel closes with null. OK is enabled only while a selection is set.
 */
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;

namespace ReaderStartV3.ViewModels
{
    [Export(typeof(DialogSelectCommunicationStandardViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DialogSelectCommunicationStandardViewModel : DialogViewModel<CommunicationStandardClass>
    {
        /// <summary>
        /// Plain auto-property with no change notification, so replacing the list after the view
        /// has read it is not reported.
        /// </summary>
        public IEnumerable<CommunicationStandardClass> CommunicationStandards { get; set; }

        private CommunicationStandardClass _communicationStandard;
        public CommunicationStandardClass CommunicationStandard
        {
            get => _communicationStandard;
            set
            {
                _communicationStandard = value;
                NotifyOfPropertyChange(nameof(CommunicationStandard));

                // Notifies even when the same item is reassigned, and re-raises CanOK because
                // CanOK tracks this field.
                NotifyOfPropertyChange(() => CanOK);
            }
        }

        #region constructor

        private DialogSelectCommunicationStandardViewModel()
        {
        }

        #endregion

        #region DialogResult

        /// <summary>
        /// Setting the selection back to null disables OK again.
        /// </summary>
        public bool CanOK => _communicationStandard != null;

        public void OK()
        {
            TryClose(_communicationStandard);
        }

        public void Cancel()
        {
            TryClose(null);
        }

        #endregion
    }
}
