/*
 * Holds the preview geometry shared by every Cyclops display: curves, lines, direction arrows,
 * points, 3D texts and one joined mesh. Subclasses fill these public lists and the mesh in their
 * constructors. The two Display overloads then draw them for Grasshopper's wire and shaded
 * previews. The bounding box is computed lazily from all of these and cached. BakeGeometry adds
 * everything to a Rhino document as one group.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Mesh = Rhino.Geometry.Mesh;
using Plane = Rhino.Geometry.Plane;

namespace Cyclops.GH.Display
{
    public abstract class DisplayBase
    {
        public readonly List<Curve> Curves = new List<Curve>();
        public readonly List<Line> Lines = new List<Line>();
        public readonly List<Line> Directions = new List<Line>();
        public readonly List<Point3d> Positions = new List<Point3d>();
        public readonly List<Text3d> Texts = new List<Text3d>();
        public Mesh JointMesh;
        /// <summary>
        /// The box starts as Empty, which is invalid, so the first access forces a computation.
        /// </summary>
        private BoundingBox _boundingBox = BoundingBox.Empty;
        public abstract bool IsValid();

        /// <summary>
        /// Once a valid box is cached, it is reused. Geometry added to the lists after that first
        /// access is not reflected. If the display holds no geometry, the box stays invalid and is
        /// recomputed on every access.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                if (!_boundingBox.IsValid)
                {
                    _boundingBox = GetBoundingBox();
                }
                return _boundingBox;
            }
        }

        public void Display(GH_PreviewWireArgs args)
        {
            if (args == null) return;

            // Draws lines, then curves, arrows, points and texts in the wire colour. Empty lists
            // are skipped.
            if (Lines.Count > 0)
                args.Pipeline.DrawLines(Lines, args.Color);

            foreach (var curve in Curves)
            {
                args.Pipeline.DrawCurve(curve, args.Color);
            }

            if (Directions.Count > 0)
                args.Pipeline.DrawArrows(Directions, args.Color);

            if (Positions.Count > 0)
            {
                args.Pipeline.DrawPoints(Positions, CentralSettings.PreviewPointStyle,
                    CentralSettings.PreviewPointRadius, args.Color);
            }

            foreach (var text in Texts)
            {
                args.Pipeline.Draw3dText(text, args.Color);
            }

            // Mesh edges are drawn only when the global preview setting enables them.
            if (CentralSettings.PreviewMeshEdges && JointMesh != null)
            {
                args.Pipeline.DrawMeshWires(JointMesh, args.Color);
            }
        }

        /// <summary>
        /// The shaded pass draws only the joined mesh, using the material supplied by Grasshopper.
        /// </summary>
        public void Display(GH_PreviewMeshArgs args)
        {
            if (JointMesh != null)
            {
                args?.Pipeline.DrawMeshShaded(JointMesh, args.Material);
            }
        }

        private BoundingBox GetBoundingBox()
        {
            var bounding = BoundingBox.Empty;

            if (Positions.Count > 0)
            {
                bounding.Union(new BoundingBox(Positions));
            }

            if (JointMesh != null)
            {
                bounding.Union(JointMesh.GetBoundingBox(true));
            }

            foreach (var curve in Curves)
            {
                // Curve boxes are taken aligned to the world XY plane, which matches the
                // axis-aligned box built here.
                bounding.Union(curve.GetBoundingBox(Plane.WorldXY));
            }

            foreach (var line in Lines)
            {
                bounding.Union(line.BoundingBox);
            }

            foreach (var text in Texts)
            {
                bounding.Union(text.BoundingBox);
            }

            foreach (var vector in Directions)
            {
                bounding.Union(vector.BoundingBox);
            }

            return bounding;
        }

        public void BakeGeometry(RhinoDoc doc, ObjectAttributes att)
        {
            var guids = Curves.Select(curve => doc.Objects.AddCurve(curve, att)).ToList();
            guids.AddRange(Lines.Select(line => doc.Objects.AddLine(line, att)));

            // A duplicate of the attributes gets the end arrowhead, so the caller's attributes and
            // the other baked objects keep their original decoration.
            var vectorAttributes = att.Duplicate();
            vectorAttributes.ObjectDecoration = ObjectDecoration.EndArrowhead;
            guids.AddRange(Directions.Select(line => doc.Objects.AddLine(line, vectorAttributes)));

            guids.AddRange(doc.Objects.AddPoints(Positions, att));
            guids.AddRange(Texts.Select(text => doc.Objects.AddText(text, att)));
            if (JointMesh != null) guids.Add(doc.Objects.AddMesh(JointMesh, att));

            // All added object ids are put into one new group, so the baked preview can be
            // selected as a unit.
            doc.Groups.Add(guids);
        }
    }
}
