/*
 * Previews one analysis point as a dot at its position plus an arrow along its direction, scaled
 * by the plane preview size.
 */
using Cyclops.Objects.Sampling;

namespace Cyclops.GH.Display
{
    public class AnalysisPointDisplay: DisplayScaled
    {
        public AnalysisPointDisplay(AnalysisPoint analysisPoint)
        {
            Positions.Add(Rhino3d.Convert.ToRhino(analysisPoint.Position));
            // The direction is scaled as given, with no normalising. For example, direction
            // (0,0,1) with size 2 ends the arrow 2 units above the point.
            Directions.Add(new Rhino.Geometry.Line(Positions[0], Positions[0] + Rhino3d.Convert.ToRhino(analysisPoint.Direction) * PlanePreviewSize));
        }
    }
}
