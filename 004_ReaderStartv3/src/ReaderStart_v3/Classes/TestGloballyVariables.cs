namespace ReaderStartV3.Classes
{
    /// <summary>Values shared by the Gen2 test tasks.</summary>
    public static class TestGloballyVariables
    {
        /// <summary>The settings of the latest specific Gen2 test; offsets and length in bits.</summary>
        public static class LatestTestSettingsSpecificClass
        {
            public static EnumMemoryBank MemoryBank { get; set; }
            public static uint OffsetTag { get; set; }
            public static uint OffsetTagMask { get; set; }
            public static uint Len { get; set; }
            public static EnumConversionType EnumConversionType { get; set; }
            public static EnumConversionType EnumConversionTypeMask { get; set; }
            public static string TestSpecificDataAsString { get; set; } = string.Empty;
            public static string TestSpecificDataMaskAsString { get; set; } = string.Empty;
        }
    }
}
