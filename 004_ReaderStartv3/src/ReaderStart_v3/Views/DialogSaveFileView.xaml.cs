/*
 * Code-behind for a save-file dialog view: the Browse click opens the system save dialog, seeded
 * from the DialogSaveFileViewModel in DataContext, and writes the chosen path back into it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ReaderStartV3.ViewModels;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for DialogSaveFileView.xaml
    /// </summary>
    public partial class DialogSaveFileView : UserControl
    {
        public DialogSaveFileView()
        {
            InitializeComponent();
        }

        private void BrowseButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModel = (DialogSaveFileViewModel)DataContext;
            var browse = new SaveFileDialog
            {
                Filter   = viewModel.Filter ?? string.Empty,
                FileName = viewModel.FileName ?? viewModel.InitialFileName ?? string.Empty
            };
            // ShowDialog returns a nullable bool, so only an explicit true updates FileName; a
            // cancelled dialog leaves the view model's value as it was.
            if (browse.ShowDialog(Application.Current.MainWindow) == true)
            {
                viewModel.FileName = browse.FileName;
            }
        }
    }
}
