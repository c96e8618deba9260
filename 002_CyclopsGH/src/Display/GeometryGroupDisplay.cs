/*
 * Previews a geometry group as one joined mesh. The group's meshes are placed once for each of its
 * transforms.
 */
using System.Linq;
using Cyclops.Objects.Geometry;
using Rhino.Geometry;
using Mesh = Rhino.Geometry.Mesh;

namespace Cyclops.GH.Display
{
    public class GeometryGroupDisplay : DisplayBase
    {
        public GeometryGroupDisplay(GeometryGroup geometryGroup)
            : base()
        {
            // For an invalid group, JointMesh stays null, so the wire and shaded previews draw no
            // mesh.
            if (!geometryGroup.IsValid(out _))
            {
                return;
            }

            JointMesh = new Mesh();

            // The group's meshes are merged once. Each transform then gets a copy of the merged
            // mesh. For example, 2 geometries with 3 transforms give 3 copies of the 2-part mesh.
            // An empty transform list leaves an empty mesh.
            Mesh combinedMeshes = new Mesh();
            combinedMeshes.Append(geometryGroup.Geometries.Select(t => Rhino3d.Convert.ToRhino(t.Mesh)).ToList());

            foreach (var transform in geometryGroup.Transforms.Select(x => Rhino3d.Convert.ToRhino(x)))
            {
                // An identity transform appends the merged mesh directly, without duplicating or
                // transforming it.
                if (transform.IsIdentity)
                {
                    JointMesh.Append(combinedMeshes);
                    continue;
                }
                var duplicatedMesh = (Mesh)combinedMeshes.Duplicate();
                duplicatedMesh.Transform(transform);
                JointMesh.Append(duplicatedMesh);
            }
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
