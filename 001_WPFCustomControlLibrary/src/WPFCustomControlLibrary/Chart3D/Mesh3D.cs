using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFCustomControlLibrary.Chart3D
{
    /// <summary>A piece of a chart's model: its geometry and the brush of its front faces (null: the model's material).</summary>
    public class Mesh3D
    {
        public MeshGeometry3D Geometry { get; } = new MeshGeometry3D();
        public Brush Brush { get; set; }
    }
}
