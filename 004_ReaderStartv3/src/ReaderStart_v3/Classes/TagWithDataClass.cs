/*
 * Keeps a read tag's data words and memory-bank names twice: once for the plain read and once for
 * TAM2. The bound hex view DataAsString is recomputed and announced whenever Data changes.
 */
using System.Linq;
using Caliburn.Micro;
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>A tag with the data words read from it (and the words a TAM2 authentication decrypted).</summary>
    public class TagWithDataClass : TagClass
    {
        public TagWithDataClass(CEPC pEPC, byte ubPort) : base(pEPC, ubPort)
        {
            // DataAsString has no setter to raise its own notice, so each add, remove or reset of
            // Data raises it here. DataTAM2 changes raise none.
            Data.CollectionChanged += (_, _) => NotifyOfPropertyChange(nameof(DataAsString));
        }

        public BindableCollection<TagDataClass> Data { get; } = new BindableCollection<TagDataClass>();
        /// <summary>
        /// Each word becomes four upper-case hex digits, joined without separators: words 0x1A2B
        /// and 0x0003 give "1A2B0003", and an empty Data gives an empty string.
        /// </summary>
        public string DataAsString => string.Join(null, Data.Select(c => c.Value.ToString("X4")));

        private string _dataMemoryBank;
        public string DataMemoryBank { get => _dataMemoryBank; set => Set(ref _dataMemoryBank, value); }

        public BindableCollection<TagDataClass> DataTAM2 { get; } = new BindableCollection<TagDataClass>();

        private string _dataMemoryBankTAM2;
        public string DataMemoryBankTAM2 { get => _dataMemoryBankTAM2; set => Set(ref _dataMemoryBankTAM2, value); }
    }
}
