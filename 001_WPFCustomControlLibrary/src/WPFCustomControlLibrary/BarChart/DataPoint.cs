using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WPFCustomControlLibrary.BarChart
{
    /// <summary>A bar of the spectral scan: X is the frequency, Y the last value, MaxY the highest value since the last reset.
    /// Free of WPF types so the view models holding it load without WPF.</summary>
    public class DataPoint : INotifyPropertyChanged
    {
        private double _y = double.NaN;
        private double _maxY = double.NaN;

        public DataPoint(double x)
        {
            X = x;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double X { get; }

        public double Y
        {
            get => _y;
            set
            {
                _y = value;
                OnPropertyChanged();
                if (double.IsNaN(_maxY) || value > _maxY)
                {
                    MaxY = value;
                }
            }
        }

        public double MaxY
        {
            get => _maxY;
            set
            {
                _maxY = value;
                OnPropertyChanged();
            }
        }

        public string YStringFormat { get; set; }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
