using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFCustomControlLibrary.Chart3D
{
    /// <summary>Puts a chart's meshes into a Viewport3D as one ModelVisual3D.</summary>
    public class Model3D
    {
        /// <summary>Builds one GeometryModel3D per mesh (front: the mesh's brush, else the material; back: the material) in a
        /// Model3DGroup whose Transform is an empty Transform3DGroup for the view matrix. Replaces the visual at modelIndex,
        /// or adds it when there is none yet; returns its index. Without a viewport nothing is drawn.</summary>
        public int UpdateModel(List<Mesh3D> meshes, Material material, int modelIndex, Viewport3D viewport3D)
        {
            if (viewport3D == null)
            {
                return modelIndex;
            }
            var group = new Model3DGroup { Transform = new Transform3DGroup() };
            foreach (var mesh in meshes)
            {
                group.Children.Add(new GeometryModel3D(mesh.Geometry, mesh.Brush == null ? material : new DiffuseMaterial(mesh.Brush)) { BackMaterial = material });
            }
            var modelVisual = new ModelVisual3D { Content = group };
            if (modelIndex < 0 || modelIndex >= viewport3D.Children.Count)
            {
                viewport3D.Children.Add(modelVisual);
                return viewport3D.Children.Count - 1;
            }
            viewport3D.Children[modelIndex] = modelVisual;
            return modelIndex;
        }
    }
}
