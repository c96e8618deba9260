/*
 * Merges the point and arrow previews of many analysis point goos into one scaled display. Goos
 * whose display object is not an AnalysisPointDisplay add nothing.
 */
using System.Collections.Generic;
using Cyclops.GH.Goos;
using Cyclops.Objects.Sampling;

namespace Cyclops.GH.Display
{
    public class AnalysisPointParamDisplay: DisplayScaled
    {
        public AnalysisPointParamDisplay(IEnumerable<CyclopsGhGoo<AnalysisPoint>> analysisPoints)
        {
            foreach (var goo in analysisPoints)
            {
                if (goo.DisplayObject is AnalysisPointDisplay pointDisplay)
                {
                    Positions.AddRange(pointDisplay.Positions);
                    Directions.AddRange(pointDisplay.Directions);
                }
            }
        }
    }
}
