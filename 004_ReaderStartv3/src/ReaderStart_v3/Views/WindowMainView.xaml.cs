using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;
using MahApps.Metro.Controls;

namespace ReaderStartV3.Views
{
    /// <summary>
    /// Interaction logic for WindowMainView.xaml
    /// </summary>
    public partial class WindowMainView : MetroWindow
    {
        /// <summary>
        /// Shows a view model (a tab or a flyout) in its view (ReaderStartV3.Views.XxxView), bound to it
        /// </summary>
        public static IValueConverter ViewForModel { get; } = new ViewForModelConverter();

        public WindowMainView()
        {
            InitializeComponent();
        }

        private class ViewForModelConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return null;

                var view = (FrameworkElement)ViewLocator.LocateForModel(value, null, null);
                view.DataContext = value;
                return view;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
