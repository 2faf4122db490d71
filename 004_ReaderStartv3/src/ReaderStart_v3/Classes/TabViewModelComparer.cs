/*
 * Orders tab view-model types by their position in a fixed list, so a sort puts tabs into one set
 * order.
 */
using System.Collections.Generic;

namespace ReaderStartV3.Classes;

public class TabViewModelComparer : IComparer<System.Type>
{
    /// <summary>
    /// The index in this list is the sort key, so a tab type's place here decides where it sorts.
    /// </summary>
    private readonly List<System.Type> _typesInOrder = new()
    {
        typeof(ReaderStartV3.ViewModels.TabConnectionViewModel),
        typeof(ReaderStartV3.ViewModels.TabApplicationViewModel),
        typeof(ReaderStartV3.ViewModels.TabBasicReadingViewModel),
        typeof(ReaderStartV3.ViewModels.TabLEDViewModel),
        typeof(ReaderStartV3.ViewModels.TabRSSILEDBarViewModel),
        typeof(ReaderStartV3.ViewModels.TabGPIOFunctionsViewModel),
        typeof(ReaderStartV3.ViewModels.TabExpertSettings1ViewModel),
        typeof(ReaderStartV3.ViewModels.TabExpertSettings2ViewModel),
        typeof(ReaderStartV3.ViewModels.TabTestGen2FunctionsViewModel),
        typeof(ReaderStartV3.ViewModels.TabEVSANEXViewModel),
        typeof(ReaderStartV3.ViewModels.TabAppManagerViewModel),
        typeof(ReaderStartV3.ViewModels.TabTagScanViewModel),
        typeof(ReaderStartV3.ViewModels.TabSpectralScanViewModel),
        typeof(ReaderStartV3.ViewModels.TabAuthenticateViewModel),
        typeof(ReaderStartV3.ViewModels.TabHSMViewModel),
        typeof(ReaderStartV3.ViewModels.TabDirectModeViewModel)
    };

    public int Compare(System.Type x, System.Type y)
    {
        var indexOfX = _typesInOrder.IndexOf(x);
        var indexOfY = _typesInOrder.IndexOf(y);
        // A type not in the list becomes int.MaxValue, so it sorts after every listed type, and
        // two unlisted types compare equal. For example, indexes 2 and -1 become 2 and MaxValue,
        // and the result is negative.
        if (indexOfX == -1)
        {
            indexOfX = int.MaxValue;
        }

        if (indexOfY == -1)
        {
            indexOfY = int.MaxValue;
        }

        return indexOfX.CompareTo(indexOfY);
    }
}
