/*
 * Previews a hemisphere as a mesh in orthographic projection, at a given scale and position.
 */
using Cyclops.Objects.Enums;
using Cyclops.Objects.Environment;
using Rhino.Geometry;
using Cyclops.Rhino3d;

namespace Cyclops.GH.Display
{
    public class HemisphereDisplay: DisplayScaled
    {
        public HemisphereDisplay(Hemisphere hemisphere, double scale, Point3d position)
        {
            JointMesh = hemisphere.ToMesh(HemisphereProjection.Orthographic, scale, (Objects.Geometry.Point3f)position.FromRhino()).ToRhino();
        }

        /// <summary>
        /// By default, the current plane preview size is the scale and the world origin is the
        /// centre.
        /// </summary>
        public HemisphereDisplay(Hemisphere hemisphere) : this(hemisphere, GetPlanePreviewSize(), new Point3d())
        {
        }
    }
}
