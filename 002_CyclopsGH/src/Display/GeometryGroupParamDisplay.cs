/*
 * Joins the meshes of many geometry group goos into one mesh. Goos whose display object is not a
 * GeometryGroupDisplay add nothing.
 */
using System.Collections.Generic;
using Cyclops.GH.Goos;
using Cyclops.Objects.Geometry;

namespace Cyclops.GH.Display
{
    public class GeometryGroupParamDisplay : DisplayBase
    {
        public GeometryGroupParamDisplay(IEnumerable<CyclopsGhGoo<GeometryGroup>> geometryGroups)
        {
            JointMesh = new Rhino.Geometry.Mesh();

            foreach (var goo in geometryGroups)
            {
                if (goo.DisplayObject is GeometryGroupDisplay geoGroupDisplay)
                {
                    // A child built from an invalid group carries a null JointMesh.
                    JointMesh.Append(geoGroupDisplay.JointMesh);
                }
            }
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
