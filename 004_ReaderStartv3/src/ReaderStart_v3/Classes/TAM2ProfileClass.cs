/*
 * Offers one shared TAM2 profile choice, a display key with its byte value; the private
 * constructor allows no other instance.
 */
namespace ReaderStartV3.Classes
{
    public class TAM2ProfileClass
    {
        public string Key { get; }
        public byte Value { get; }

        private TAM2ProfileClass(string key, byte value)
        {
            Key = key;
            Value = value;
        }

        // ISO/IEC 29167-10 TAM2 profile 0: EPC memory
        public static TAM2ProfileClass TAM2ProfileEPC { get; } = new TAM2ProfileClass("EPC", 0);
    }
}
