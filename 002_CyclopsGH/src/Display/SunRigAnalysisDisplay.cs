/*
 * Builds a sun rig preview that is scaled and centred to fit the analysis points of a component.
 */
using System.Collections.Generic;
using System.Linq;
using Cyclops.GH.Parameters;
using Cyclops.Objects.Environment;
using Cyclops.Objects.Generic;
using Cyclops.Objects.Sampling;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Cyclops.Rhino3d;

namespace Cyclops.GH.Display
{
    public static class SunRigAnalysisDisplay
    {
        public static SunRigDisplay CreateSunRigDisplay(List<IGH_Param> parameters)
        {
            // Both a sun rig parameter and an analysis point parameter must be in the list,
            // because First throws when none matches.
            var sunRigParam = parameters.First(x => x is CyclopsPersistentParam<SunRig>);
            var samplePointParam = parameters.First(x => x is CyclopsPersistentParam<AnalysisPoint>);

            // With no points, no sun rig, or a null first sun rig item, the method returns null
            // and there is nothing to preview.
            if (samplePointParam.VolatileDataCount == 0 || sunRigParam.VolatileDataCount == 0 || sunRigParam.VolatileData.AllData(false).First() == null)
            {
                return null;
            }

            var goo = sunRigParam.VolatileData.AllData(false).First() as GH.Goos.CyclopsGhGoo<SunRig>;
            // Positions are gathered from every analysis point in every branch.
            var positions = samplePointParam.VolatileData.AllData(true).Select(x => 
                (Point3d)Convert.IToRhino(((GH.Goos.CyclopsGhGoo<AnalysisPoint>)x).Value.Position)).ToList();

            // The diagonal of the points' box sets the scale, and its centre dropped to Z = 0
            // places the rig. For example, points (0,0,2) and (3,4,2) give scale 5 and centre
            // (1.5,2,0).
            var boundingBox = new BoundingBox(positions);
            var scale = boundingBox.Diagonal.Length;
            var center = boundingBox.Center;
            center.Z = 0;

            return new SunRigDisplay(goo.Value, scale, center);
        }
    }
}
