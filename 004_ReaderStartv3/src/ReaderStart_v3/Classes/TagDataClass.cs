namespace ReaderStartV3.Classes
{
    /// <summary>One data word read from a tag and its word address in the memory bank.</summary>
    public class TagDataClass
    {
        public TagDataClass(uint address, ushort value)
        {
            Address = address;
            Value = value;
        }

        public uint Address { get; }
        public ushort Value { get; }
    }
}
