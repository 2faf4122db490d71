using System.IO;
using System.Windows;
using System.Windows.Controls;

using MahApps.Metro.Controls.Dialogs;
using ReaderStartV3.ViewModels;
using ReaderStartV3.Properties;

using Microsoft.Win32;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for DialogLoadFileView.xaml
    /// </summary>
    public partial class DialogLoadFileView : CustomDialog
    {
        public DialogLoadFileView()
        {
            InitializeComponent();
        }

        private void BrowseButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as DialogLoadFileViewModel;
            var filter    = viewModel?.Filter ?? string.Empty;
            var fileName  = viewModel?.FileName ?? string.Empty;
            string name, directory;
            try
            {
                name      = Path.GetFileName(string.IsNullOrWhiteSpace(fileName) ? null : fileName) ?? string.Empty;
                directory = Path.GetDirectoryName(string.IsNullOrWhiteSpace(fileName) ? null : fileName) ?? string.Empty;
            }
            catch
            {
                name      = string.Empty;
                directory = string.Empty;
            }
            var browse = new OpenFileDialog
            {
                Filter           = filter,
                FileName         = name,
                InitialDirectory = directory
            };
            if (browse.ShowDialog(Application.Current.MainWindow) == true)
            {
                _comboBoxFileName.Text = browse.FileName;
            }
        }
    }
}
