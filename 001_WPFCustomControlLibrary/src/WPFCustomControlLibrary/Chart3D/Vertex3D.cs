using System.Windows.Media;

namespace WPFCustomControlLibrary.Chart3D
{
    /// <summary>A data point of a Chart3D with the colour it is drawn in.</summary>
    public class Vertex3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Color Color { get; set; }
    }
}
