// The namespace that WindowAddEditAccessPointViewModel, WindowAboutViewModel and other view models import; they use no type of it
namespace ReaderStartV3.Contracts.ViewModel
{
}
