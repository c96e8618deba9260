// Stand-in for the Rhino host's RhinoCommon assembly: only the types and members Cyclops calls; nothing renders.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract partial class GeometryBase
    {
        /// <summary>
        /// Imitates RhinoCommon geometry with plain in-memory data: curves keep only their defining
        /// points and answer shape queries from them, and meshes are lists of vertices, faces,
        /// normals and colours that the Create methods fill by sampling each surface over a (u, v)
        /// grid. Duplicate here is a shallow MemberwiseClone, whereas RhinoCommon returns an
        /// independent deep copy. Only Mesh overrides it with a real copy, so a duplicated
        /// NurbsCurve or PolyCurve still shares its point or segment list with the original.
        /// </summary>
        public virtual GeometryBase Duplicate() => (GeometryBase)MemberwiseClone();

        /// <summary>
        /// Every type except Mesh inherits this, so transforming a curve leaves it unchanged and
        /// reports false, unlike RhinoCommon, which moves the geometry and returns true on success.
        /// </summary>
        public virtual bool Transform(Transform xform) => false;
    }

    public abstract partial class Curve : GeometryBase
    {
        public abstract Point3d PointAtStart { get; }
        public abstract Point3d PointAtEnd { get; }
        public virtual int SpanCount => 1;
        public bool IsClosed => PointAtStart.DistanceTo(PointAtEnd) < 1e-9;

        public virtual bool IsLinear() => false;

        public bool IsPolyline() => TryGetPolyline(out _);

        public virtual bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            return false;
        }

        public bool IsCircle() => TryGetCircle(out _);

        public virtual bool TryGetCircle(out Circle circle)
        {
            circle = default;
            return false;
        }

        public bool IsArc() => TryGetArc(out _);

        public virtual bool TryGetArc(out Arc arc)
        {
            arc = default;
            return false;
        }

        public bool IsEllipse() => TryGetEllipse(out _);

        public virtual bool TryGetEllipse(out Ellipse ellipse)
        {
            ellipse = default;
            return false;
        }

        // The box in the plane's coordinates, around points that enclose the curve.
        public BoundingBox GetBoundingBox(Plane plane)
        {
            return new BoundingBox(Outline().Select(p => p - plane.Origin).Select(v => new Point3d(v * plane.XAxis, v * plane.YAxis, v * plane.ZAxis)));
        }

        internal abstract IEnumerable<Point3d> Outline();
    }

    public class LineCurve : Curve
    {
        public LineCurve(Line line)
        {
            Line = line;
        }

        public Line Line { get; set; }
        public override Point3d PointAtStart => Line.From;
        public override Point3d PointAtEnd => Line.To;

        public override bool IsLinear() => true;

        internal override IEnumerable<Point3d> Outline() => new[] { Line.From, Line.To };
    }

    public class ArcCurve : Curve
    {
        public ArcCurve(Arc arc)
        {
            Arc = arc;
        }

        public ArcCurve(Circle circle) : this(new Arc(circle.Plane, circle.Radius, 2 * Math.PI))
        {
        }

        public Arc Arc { get; }
        public bool IsCompleteCircle => Math.Abs(Math.Abs(Arc.AngleDomain.T1 - Arc.AngleDomain.T0) - 2 * Math.PI) < 1e-12;
        public override Point3d PointAtStart => Arc.PointAt(Arc.AngleDomain.T0);
        public override Point3d PointAtEnd => Arc.PointAt(Arc.AngleDomain.T1);

        public override bool TryGetCircle(out Circle circle)
        {
            circle = IsCompleteCircle ? new Circle(Arc.Plane, Arc.Radius) : default;
            return IsCompleteCircle;
        }

        public override bool TryGetArc(out Arc arc)
        {
            arc = Arc;
            return true;
        }

        internal override IEnumerable<Point3d> Outline() => Enumerable.Range(0, 65).Select(i => Arc.PointAt(Arc.AngleDomain.ParameterAt(i / 64.0)));
    }

    public class PolylineCurve : Curve
    {
        private readonly Polyline _points;

        public PolylineCurve(IEnumerable<Point3d> points)
        {
            _points = new Polyline(points);
        }

        public override Point3d PointAtStart => _points[0];
        public override Point3d PointAtEnd => _points[_points.Count - 1];
        public override int SpanCount => _points.Count - 1;

        public override bool IsLinear() => _points.Count == 2;

        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(_points);
            return true;
        }

        internal override IEnumerable<Point3d> Outline() => _points;
    }

    // Control points and degree only; knots and weights are not kept.
    public class NurbsCurve : Curve
    {
        private readonly List<Point3d> _points;

        private NurbsCurve(int degree, IEnumerable<Point3d> points)
        {
            Degree = degree;
            _points = points.ToList();
        }

        public int Degree { get; }
        public override Point3d PointAtStart => _points[0];
        public override Point3d PointAtEnd => _points[_points.Count - 1];
        public override int SpanCount => _points.Count - Degree;

        /// <summary>
        /// The periodic flag is ignored, unlike RhinoCommon, where true builds a closed periodic
        /// curve, so the same points give the same open curve either way.
        /// </summary>
        public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points) => new NurbsCurve(degree, points);

        public override bool IsLinear() => Degree == 1 && _points.Count == 2;

        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = Degree == 1 ? new Polyline(_points) : null;
            return Degree == 1;
        }

        // Recognises the control points made by Ellipse.ToNurbsCurve.
        public override bool TryGetEllipse(out Ellipse ellipse)
        {
            ellipse = default;
            if (Degree != 2 || _points.Count != 9) return false;
            var center = _points[0] + (_points[4] - _points[0]) * 0.5;
            var candidate = new Ellipse(new Plane(center, _points[0] - center, _points[2] - center), _points[0].DistanceTo(center), _points[2].DistanceTo(center));
            var expected = candidate.ToNurbsCurve()._points;
            for (var i = 0; i < 9; i++)
            {
                if (!(expected[i].DistanceTo(_points[i]) <= 1e-9)) return false;
            }
            ellipse = candidate;
            return true;
        }

        internal override IEnumerable<Point3d> Outline() => _points;
    }

    public class PolyCurve : Curve
    {
        private readonly List<Curve> _segments = new List<Curve>();

        public override Point3d PointAtStart => _segments[0].PointAtStart;
        public override Point3d PointAtEnd => _segments[_segments.Count - 1].PointAtEnd;
        public override int SpanCount => _segments.Sum(s => s.SpanCount);

        public bool Append(Arc arc) => Append(new ArcCurve(arc));

        public bool Append(Line line) => Append(new LineCurve(line));

        public bool Append(Curve curve)
        {
            _segments.Add(curve);
            return true;
        }

        public bool CleanUp() => true;

        internal override IEnumerable<Point3d> Outline() => _segments.SelectMany(s => s.Outline());
    }

    public partial class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
        public MeshVertexNormalList Normals { get; } = new MeshVertexNormalList();
        public MeshVertexColorList VertexColors { get; } = new MeshVertexColorList();

        public void Append(Mesh other)
        {
            if (other == null) return;
            var offset = Vertices.Count;
            Faces.AddRange(other.Faces.Select(f => new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset)).ToList());
            Vertices.AddRange(other.Vertices);
            Normals.AddRange(other.Normals);
            VertexColors.AddRange(other.VertexColors);
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            foreach (var mesh in meshes)
            {
                Append(mesh);
            }
        }

        public BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.Select(v => new Point3d(v.X, v.Y, v.Z)));

        public override GeometryBase Duplicate()
        {
            var mesh = new Mesh();
            mesh.Append(this);
            return mesh;
        }

        /// <summary>
        /// Only vertex positions move and Normals are left as they were, unlike RhinoCommon, which
        /// transforms vertex normals along with the vertices.
        /// </summary>
        public override bool Transform(Transform xform)
        {
            for (var i = 0; i < Vertices.Count; i++)
            {
                var p = xform * new Point3d(Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                Vertices[i] = new Point3f((float)p.X, (float)p.Y, (float)p.Z);
            }
            return true;
        }

        public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
        {
            var mesh = new Mesh();
            mesh.Append(new[]
            {
                Grid(yCount, xCount, (a, b) => box.PointAt(b, a, 0)),
                Grid(xCount, yCount, (a, b) => box.PointAt(a, b, 1)),
                Grid(xCount, zCount, (a, b) => box.PointAt(a, 0, b)),
                Grid(zCount, xCount, (a, b) => box.PointAt(b, 1, a)),
                Grid(zCount, yCount, (a, b) => box.PointAt(0, b, a)),
                Grid(yCount, zCount, (a, b) => box.PointAt(1, a, b))
            });
            return mesh;
        }

        public static Mesh CreateFromCylinder(Cylinder cylinder, int vertical, int around)
        {
            var c = cylinder.BaseCircle;
            return Grid(around, vertical, (a, b) => c.Plane.PointAt(c.Radius * Math.Cos(2 * Math.PI * a), c.Radius * Math.Sin(2 * Math.PI * a), cylinder.Height * b));
        }

        public static Mesh CreateFromCone(Cone cone, int vertical, int around)
        {
            return Grid(around, vertical, (a, b) => cone.Plane.PointAt(cone.Radius * (1 - b) * Math.Cos(2 * Math.PI * a), cone.Radius * (1 - b) * Math.Sin(2 * Math.PI * a), cone.Height * (1 - b)));
        }

        public static Mesh CreateFromTorus(Torus torus, int vertical, int around)
        {
            return Grid(around, vertical, (a, b) =>
            {
                var r = torus.MajorRadius + torus.MinorRadius * Math.Cos(2 * Math.PI * b);
                return torus.Plane.PointAt(r * Math.Cos(2 * Math.PI * a), r * Math.Sin(2 * Math.PI * a), torus.MinorRadius * Math.Sin(2 * Math.PI * b));
            });
        }

        // Quads over a (u, v) grid in [0, 1]^2; seams are not welded.
        private static Mesh Grid(int uCount, int vCount, Func<double, double, Point3d> pointAt)
        {
            var mesh = new Mesh();
            for (var i = 0; i <= uCount; i++)
            {
                for (var j = 0; j <= vCount; j++)
                {
                    var p = pointAt((double)i / uCount, (double)j / vCount);
                    mesh.Vertices.Add(new Point3f((float)p.X, (float)p.Y, (float)p.Z));
                }
            }
            for (var i = 0; i < uCount; i++)
            {
                for (var j = 0; j < vCount; j++)
                {
                    var k = i * (vCount + 1) + j;
                    mesh.Faces.Add(new MeshFace(k, k + vCount + 1, k + vCount + 2, k + 1));
                }
            }
            return mesh;
        }
    }

    public class Brep : GeometryBase
    {
        public BrepVertexList Vertices { get; } = new BrepVertexList();
    }

    public class BrepVertex
    {
        public Point3d Location { get; internal set; }
    }

    public class MeshingParameters
    {
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : List<Point3f>
    {
        public void AddVertices(IEnumerable<Point3f> vertices) => AddRange(vertices);
    }

    public class MeshFaceList : List<MeshFace>
    {
        public void AddFaces(IEnumerable<MeshFace> faces) => AddRange(faces);
    }

    public class MeshVertexNormalList : List<Vector3f>
    {
        public bool SetNormals(Vector3f[] normals)
        {
            Clear();
            AddRange(normals);
            return true;
        }
    }

    public class MeshVertexColorList : List<Color>
    {
        public bool SetColors(Color[] colors)
        {
            Clear();
            AddRange(colors);
            return true;
        }
    }

    public class BrepVertexList : List<BrepVertex>
    {
        /// <summary>
        /// The vertexTolerance argument is ignored and not stored on the vertex, unlike
        /// RhinoCommon, which keeps it as that vertex's tolerance.
        /// </summary>
        public BrepVertex Add(Point3d point, double vertexTolerance)
        {
            var vertex = new BrepVertex { Location = point };
            Add(vertex);
            return vertex;
        }
    }
}
