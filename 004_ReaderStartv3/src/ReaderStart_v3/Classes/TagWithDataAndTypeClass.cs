using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>A tag of the Gen2 test functions: its data, its manufacturer and type (from the TID) and the result of the last command.</summary>
    public class TagWithDataAndTypeClass : TagWithDataClass
    {
        public TagWithDataAndTypeClass(CEPC pEPC, byte ubPort) : base(pEPC, ubPort)
        {
        }

        private bool _isSelected;
        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

        private string _message;
        public string Message { get => _message; set => Set(ref _message, value); }

        private string _tagManufacturer;
        public string TagManufacturer { get => _tagManufacturer; set => Set(ref _tagManufacturer, value); }

        private string _tagType;
        public string TagType { get => _tagType; set => Set(ref _tagType, value); }

        #region Flash

        private bool _flashGreen;
        /// <summary>Turns true when a command on the tag succeeded; the view flashes the row green.</summary>
        public bool FlashGreen { get => _flashGreen; private set => Set(ref _flashGreen, value); }

        private bool _flashRed;
        /// <summary>Turns true when a command on the tag failed; the view flashes the row red.</summary>
        public bool FlashRed { get => _flashRed; private set => Set(ref _flashRed, value); }

        public void FlashGreenStart()
        {
            FlashRed = false;
            FlashGreen = false;
            FlashGreen = true;
        }

        public void FlashRedStart()
        {
            FlashGreen = false;
            FlashRed = false;
            FlashRed = true;
        }

        #endregion Flash
    }
}
