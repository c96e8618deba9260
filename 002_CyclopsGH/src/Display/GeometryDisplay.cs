/*
 * Previews a single Cyclops geometry as its mesh, converted to Rhino. It always reports valid
 * because it does not depend on the preview size.
 */
using Cyclops.Objects.Geometry;
using Rhino.Geometry;
using Mesh = Rhino.Geometry.Mesh;

namespace Cyclops.GH.Display
{
    public class GeometryDisplay : DisplayBase
    {
        public GeometryDisplay(Geometry geometry)
        {
            JointMesh = new Mesh();

            JointMesh.Append(Rhino3d.Convert.ToRhino(geometry.Mesh));
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
