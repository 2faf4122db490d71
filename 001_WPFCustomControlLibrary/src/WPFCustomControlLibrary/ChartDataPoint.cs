/*
 * Holds one x/y point and raises PropertyChanged, named "X" or "Y" by CallerMemberName, each time
 * a property is set, so whatever watches the point can redraw. The constructor writes the fields
 * directly and raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WPFCustomControlLibrary
{
    /// <summary>A point of a PolylineSeries; free of WPF types so the view models holding it load without WPF.</summary>
    public class ChartDataPoint : INotifyPropertyChanged
    {
        private double _x;
        private double _y;

        public ChartDataPoint(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double X
        {
            get => _x;
            set
            {
                _x = value;
                // The setter does not compare values, so setting the same value again still raises
                // the event.
                OnPropertyChanged();
            }
        }

        public double Y
        {
            get => _y;
            set
            {
                _y = value;
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
