namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// Message published through the event aggregator, with optional data (e.g. the window title)
    /// </summary>
    public class CaliburnMessageClass
    {
        public EnumMessageType MessageType { get; }
        public object Data { get; }

        public CaliburnMessageClass(EnumMessageType messageType, object data = null)
        {
            MessageType = messageType;
            Data = data;
        }
    }
}
