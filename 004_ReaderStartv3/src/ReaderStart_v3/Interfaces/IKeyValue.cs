namespace ReaderStartV3.Interfaces
{
    /// <summary>
    /// An entry with a value and a faulty flag (e.g. an input or output of a GPIO card)
    /// </summary>
    public interface IKeyValue
    {
        int Value { get; }
        bool Faulty { get; }
    }
}
