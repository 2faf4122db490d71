/*
 * Three kinds of change made to an entry: add, edit, delete.
 */
namespace ReaderStartV3.Enums
{
    public enum EnumAddEditDelete
    {
        Add,
        Edit,
        Delete
    }
}
