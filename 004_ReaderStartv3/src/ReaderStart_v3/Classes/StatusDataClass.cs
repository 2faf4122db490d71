/*
 * Holds one status message and its message type, both fixed at construction, and maps that type to
 * a display brush taken from GlobalBrushes.
 */
using System.Windows.Media;
using ReaderStartV3.Globals;

namespace ReaderStartV3.Classes
{
    public class StatusDataClass
    {
        public string Message { get; }
        public EnumMessageType MessageType { get; }

        public Brush MessageTypeBrush
        {
            get
            {
                switch (MessageType)
                {
                    case EnumMessageType.Error:
                        return GlobalBrushes.StatusViewErrorBrush;
                    case EnumMessageType.Warning:
                        return GlobalBrushes.StatusViewWarningBrush;
                    case EnumMessageType.Going:
                        return GlobalBrushes.StatusViewGoingBrush;
                    case EnumMessageType.Debug:
                        return GlobalBrushes.StatusViewDebugBrush;
                    case EnumMessageType.DebugError:
                        return GlobalBrushes.StatusViewDebugErrorBrush;
                    // Info and any other type not listed above fall through to here and get no
                    // brush, so a view bound to this must cope with null.
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// When the type is omitted it defaults to Info, which yields a null brush.
        /// </summary>
        public StatusDataClass(string message, EnumMessageType messageType = EnumMessageType.Info)
        {
            Message = message;
            MessageType = messageType;
        }
    }
}
