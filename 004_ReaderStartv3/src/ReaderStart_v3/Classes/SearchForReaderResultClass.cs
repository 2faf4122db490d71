/*
 * Carries the outcome of a reader search: an address text, a name and a direct-connect flag, all
 * fixed in the constructor.
 */
namespace ReaderStartV3.Classes
{
    public class SearchForReaderResultClass
    {
        public string IPAddress { get; }
        public string Name { get; }
        public bool DirectConnect { get; }

        public SearchForReaderResultClass(string ipAddress, string name, bool directConnect)
        {
            IPAddress = ipAddress;
            Name = name;
            DirectConnect = directConnect;
        }
    }
}
