/*
 * Abstract Caliburn.Micro screen base for tabs; subclasses must supply Abbreviation and IsBusy,
 * while tabs start shown and enabled.
 */
using Caliburn.Micro;

namespace ReaderStartV3.Classes;

public abstract class TabViewModelClass : Screen
{
    public abstract string Abbreviation { get; set; }
    public virtual bool ShowTab { get; set; } = true;
    public abstract bool IsBusy { get; set; }
    public virtual bool IsEnabled { get; set; } = true;

    protected TabViewModelClass()
    {
    }
}
