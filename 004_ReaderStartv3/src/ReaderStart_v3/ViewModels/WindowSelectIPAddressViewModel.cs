/*
 * Shows found readers as pairs of IP address and connectable state, and returns the one the user
 * picks. Entries without an IP address are dropped, and the rest become Tuple objects for display.
 * Cancel closes with null instead of a pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReaderStartV3.Caliburn;

namespace ReaderStartV3.ViewModels
{
    internal class WindowSelectIPAddressViewModel : DialogViewModel<(string IPAddress, RRU4DotNet.tConnectable Connectable)?>
    {
        public WindowSelectIPAddressViewModel(IEnumerable<(string IPAddress, RRU4DotNet.tConnectable Connectable)> ipAddresses)
        {
            IPAddresses.AddRange(ipAddresses.Where(c => c.IPAddress != null).Select(c => new Tuple<string, RRU4DotNet.tConnectable>(c.IPAddress, c.Connectable)));
        }

        public List<Tuple<string, RRU4DotNet.tConnectable>> IPAddresses { get; } = new List<Tuple<string, RRU4DotNet.tConnectable>>();

        public void Select(Tuple<string, RRU4DotNet.tConnectable> searchForReader)
        {
            TryClose((searchForReader.Item1, searchForReader.Item2));
        }

        public void Cancel()
        {
            TryClose(default((string, RRU4DotNet.tConnectable)?));
        }
    }
}
