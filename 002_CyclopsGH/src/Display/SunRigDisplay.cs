/*
 * Previews a sun rig in orthographic projection around a position at a given scale. The rig
 * supplies sun positions as points, and analemmas, day curves, the cut-off curve and compass lines
 * as curves.
 */
using System.Collections.Generic;
using System.Linq;
using Cyclops.Objects.Enums;
using Cyclops.Objects.Environment;
using Cyclops.Objects.Geometry;
using Grasshopper;
using Point3d = Rhino.Geometry.Point3d;
using Cyclops.Rhino3d;

namespace Cyclops.GH.Display
{
    public class SunRigDisplay: DisplayScaled
    {
        public SunRigDisplay(SunRig sunRig, double scale, Point3d position)
        {
            var cPosition = position.FromRhino();
            
            Positions.AddRange(sunRig.GetSunPositions(cPosition, scale, HemisphereProjection.Orthographic).Select(x => x.ToRhino()).ToList());
            Curves.AddRange(sunRig.GetAnalemmas(cPosition, scale, HemisphereProjection.Orthographic).Select(x => x.ToRhino()).ToList());
            Curves.AddRange(sunRig.GetDayCurves(cPosition, scale, HemisphereProjection.Orthographic).Select(x => x.IToRhino()).ToList());
            Curves.Add(sunRig.GetCutOffCurve(cPosition, scale, HemisphereProjection.Orthographic).IToRhino());

            // The compass also returns its labels through the out parameter, and these become the
            // display's texts.
            Curves.AddRange(sunRig.GetCompass(cPosition, scale, out var texts, HemisphereProjection.Orthographic).Select(x => x.IToRhino()).ToList());
            Texts.AddRange(texts.Select(x => x.ToRhino()).ToList());
        }

        /// <summary>
        /// By default, the current plane preview size is the scale and the world origin is the
        /// centre.
        /// </summary>
        public SunRigDisplay(SunRig sunRig):this(sunRig, GetPlanePreviewSize(), new Point3d())
        {
        }
    }
}
