using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace WPFCustomControlLibrary.Chart3D
{
    /// <summary>The matrix from data coordinates to the view: projection (data box to a box around the origin), then the
    /// rotation set by dragging with the left button, then the zoom set by the mouse wheel.</summary>
    public class TransformMatrix
    {
        private const double ZoomStep = 1.1;

        private Matrix3D _projection = Matrix3D.Identity;
        private Matrix3D _view;
        private double _zoom;
        private bool _isRotating;
        private Point _lastPoint;

        public TransformMatrix()
        {
            ResetView();
        }

        public Matrix3D TotalMatrix
        {
            get
            {
                var matrix = _projection;
                matrix.Append(_view);
                matrix.Scale(new Vector3D(_zoom, _zoom, _zoom));
                return matrix;
            }
        }

        /// <summary>Maps x and y of the data box to -0.5..0.5 and z to a height of zScale, centred on the origin.</summary>
        public void CalculateProjectionMatrix(double xMin, double xMax, double yMin, double yMax, double zMin, double zMax, double zScale)
        {
            _projection = Matrix3D.Identity;
            _projection.Translate(new Vector3D(-(xMin + xMax) / 2, -(yMin + yMax) / 2, -(zMin + zMax) / 2));
            _projection.Scale(new Vector3D(1 / (xMax - xMin), 1 / (yMax - yMin), zScale / (zMax - zMin)));
        }

        /// <summary>The first view: turned 30° about z, then tilted so that z points up and the x-y plane is seen from above.</summary>
        public void ResetView()
        {
            _view = Matrix3D.Identity;
            _view.Rotate(new Quaternion(new Vector3D(0, 0, 1), 30));
            _view.Rotate(new Quaternion(new Vector3D(1, 0, 0), -60));
            _zoom = 1;
        }

        public void OnMouseWheel(MouseWheelEventArgs e)
        {
            _zoom = e.Delta > 0 ? _zoom * ZoomStep : _zoom / ZoomStep;
        }

        public void OnLeftButtonDown(Point point)
        {
            _isRotating = true;
            _lastPoint = point;
        }

        public void OnLeftButtonUp()
        {
            _isRotating = false;
        }

        /// <summary>While rotating, a drag across the viewport's width turns the chart 180° about the screen's vertical axis,
        /// one across its height 180° about the horizontal axis.</summary>
        public void OnMouseMove(Point point, Viewport3D viewport3D)
        {
            if (!_isRotating)
            {
                return;
            }
            var delta = point - _lastPoint;
            _lastPoint = point;
            _view.Rotate(new Quaternion(new Vector3D(0, 1, 0), delta.X / viewport3D.ActualWidth * 180));
            _view.Rotate(new Quaternion(new Vector3D(1, 0, 0), delta.Y / viewport3D.ActualHeight * 180));
        }
    }
}
