using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFCustomControlLibrary.Chart3D
{
    /// <summary>The data points of a 3D chart, their ranges and the meshes of the axes.</summary>
    public class Chart3D
    {
        private const double AxisThickness = 0.005;

        protected Vertex3D[] Vertices = new Vertex3D[0];
        private Point3D _axesOrigin;
        private Vector3D _axesSize;

        public Vertex3D this[int index] => Vertices[index];

        public double XMin { get; private set; }
        public double XMax { get; private set; }
        private double YMin { get; set; }
        private double YMax { get; set; }
        public double ZMin { get; private set; }
        public double ZMax { get; private set; }

        public int GetDataNo()
        {
            return Vertices.Length;
        }

        public void GetDataRange()
        {
            XMin = Vertices.Min(c => c.X);
            XMax = Vertices.Max(c => c.X);
            YMin = Vertices.Min(c => c.Y);
            YMax = Vertices.Max(c => c.Y);
            ZMin = Vertices.Min(c => c.Z);
            ZMax = Vertices.Max(c => c.Z);
        }

        /// <summary>Places the three axes along the edges of the data range, starting at its lowest corner.</summary>
        public void SetAxes()
        {
            _axesOrigin = new Point3D(XMin, YMin, ZMin);
            _axesSize = new Vector3D(XMax - XMin, YMax - YMin, ZMax - ZMin);
        }

        /// <summary>Adds one thin black box per axis; its thickness is a share of each range, so it looks alike after scaling.</summary>
        public void AddAxesMeshes(List<Mesh3D> meshes)
        {
            var thickness = _axesSize * AxisThickness;
            meshes.Add(Box(_axesOrigin, new Vector3D(_axesSize.X, thickness.Y, thickness.Z)));
            meshes.Add(Box(_axesOrigin, new Vector3D(thickness.X, _axesSize.Y, thickness.Z)));
            meshes.Add(Box(_axesOrigin, new Vector3D(thickness.X, thickness.Y, _axesSize.Z)));
        }

        private static Mesh3D Box(Point3D origin, Vector3D size)
        {
            // corner i: bit 0 = x, bit 1 = y, bit 2 = z; faces listed counter-clockwise seen from outside
            int[] faces = { 0, 2, 3, 1, 4, 5, 7, 6, 0, 1, 5, 4, 2, 6, 7, 3, 0, 4, 6, 2, 1, 3, 7, 5 };
            var mesh = new Mesh3D { Brush = Brushes.Black };
            for (int i = 0; i < 8; i++)
            {
                mesh.Geometry.Positions.Add(new Point3D(origin.X + (i & 1) * size.X, origin.Y + (i >> 1 & 1) * size.Y, origin.Z + (i >> 2) * size.Z));
            }
            for (int face = 0; face < faces.Length; face += 4)
            {
                foreach (var corner in new[] { 0, 1, 2, 0, 2, 3 })
                {
                    mesh.Geometry.TriangleIndices.Add(faces[face + corner]);
                }
            }
            return mesh;
        }
    }
}
