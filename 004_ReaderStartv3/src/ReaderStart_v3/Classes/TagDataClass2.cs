using System.Linq;

namespace ReaderStartV3.Classes
{
    /// <summary>One distinct data content read from a tag, with the metadata of the readings that returned it.</summary>
    public class TagDataClass2
    {
        public TagDataClass2(TagClass metadata, ushort[] data, string dataMemoryBank)
        {
            Metadata = metadata;
            DataAsString = string.Join(null, data.Select(c => c.ToString("X4")));
            DataMemoryBank = dataMemoryBank;
        }

        public TagClass Metadata { get; }
        public string DataAsString { get; }
        public string DataMemoryBank { get; }
    }
}
