using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace WPFCustomControlLibrary.Chart3D
{
    /// <summary>A surface over a uniform grid: point (row, column) has index row * columns + column.</summary>
    public class UniformSurfaceChart3D : Chart3D
    {
        private int _rows;
        private int _columns;

        public void SetGrid(int rows, int columns, double xMin, double xMax, double yMin, double yMax)
        {
            _rows = rows;
            _columns = columns;
            Vertices = new Vertex3D[rows * columns];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    Vertices[row * columns + column] = new Vertex3D
                    {
                        X = xMin + (xMax - xMin) * column / (columns - 1),
                        Y = yMin + (yMax - yMin) * row / (rows - 1)
                    };
                }
            }
        }

        /// <summary>The surface as one mesh: two triangles per grid cell, facing +z. Its brush is an image with one pixel
        /// per point in that point's colour, each point mapped to its pixel's centre, so the colours blend across each cell.</summary>
        public List<Mesh3D> GetMeshes()
        {
            var pixels = new byte[_rows * _columns * 4];
            var mesh = new Mesh3D();
            for (int index = 0; index < Vertices.Length; index++)
            {
                var vertex = Vertices[index];
                int row = index / _columns, column = index % _columns;
                mesh.Geometry.Positions.Add(new Point3D(vertex.X, vertex.Y, vertex.Z));
                mesh.Geometry.TextureCoordinates.Add(new Point((column + 0.5) / _columns, (row + 0.5) / _rows));
                pixels[index * 4] = vertex.Color.B;
                pixels[index * 4 + 1] = vertex.Color.G;
                pixels[index * 4 + 2] = vertex.Color.R;
                pixels[index * 4 + 3] = vertex.Color.A;
                if (row < _rows - 1 && column < _columns - 1)
                {
                    foreach (var corner in new[] { 0, 1, _columns + 1, 0, _columns + 1, _columns })
                    {
                        mesh.Geometry.TriangleIndices.Add(index + corner);
                    }
                }
            }
            var image = BitmapSource.Create(_columns, _rows, 96, 96, PixelFormats.Bgra32, null, pixels, _columns * 4);
            mesh.Brush = new ImageBrush(image) { ViewportUnits = BrushMappingMode.Absolute, Viewport = new Rect(0, 0, 1, 1) };
            return new List<Mesh3D> { mesh };
        }
    }
}
