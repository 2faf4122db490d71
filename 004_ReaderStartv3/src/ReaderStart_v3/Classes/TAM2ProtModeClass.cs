/*
 * Offers one shared TAM2 protection mode choice, a display key with its byte value; the private
 * constructor allows no other instance.
 */
namespace ReaderStartV3.Classes
{
    public class TAM2ProtModeClass
    {
        public string Key { get; }
        public byte Value { get; }

        private TAM2ProtModeClass(string key, byte value)
        {
            Key = key;
            Value = value;
        }

        // ISO/IEC 29167-10 TAM2 protection mode 2: AES-CBC
        public static TAM2ProtModeClass TAM2ProtModeCBC { get; } = new TAM2ProtModeClass("CBC", 2);
    }
}
