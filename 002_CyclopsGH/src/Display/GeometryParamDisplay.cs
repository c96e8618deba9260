/*
 * Joins the meshes of many geometry goos into one mesh for a single preview. The result always
 * reports valid.
 */
using System.Collections.Generic;
using Cyclops.GH.Goos;
using Cyclops.Objects.Geometry;
using Mesh = Rhino.Geometry.Mesh;

namespace Cyclops.GH.Display
{
    public class GeometryParamDisplay : DisplayBase
    {
        public GeometryParamDisplay(IEnumerable<CyclopsGhGoo<Geometry>> geometries)
        {
            JointMesh = new Mesh();
            foreach (var goo in geometries)
            {
                // Null goos, and goos whose display object is not a GeometryDisplay, are skipped.
                if (goo == null || !(goo.DisplayObject is GeometryDisplay geoDisplay))
                {
                    continue;
                }
                JointMesh.Append(geoDisplay.JointMesh);
            }
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
