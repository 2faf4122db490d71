/*
 * Exports one shared OEM settings instance through MEF, overriding two flags so that the COM
 * connect button's context menu and the check-for-updates menu item are both shown.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ReaderStartV3.Classes;

namespace ReaderStartV3.OEM
{
    [Export(typeof(OEMSettings))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class OEMSettings : OEMClass
    {
        public override bool ShowTabConnect_ButtonConnectCOMContextMenu
        {
            get;
        } = true;

        public override bool ShowMainWindow_MenuItemCheckForUpdates
        {
            get;
        } = true;


        #region Constructors

        [ImportingConstructor]
        internal OEMSettings(IEventAggregator eventAggregator)
        {

        }

        #endregion
    }

}
