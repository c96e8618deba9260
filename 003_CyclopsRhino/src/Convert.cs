/*
 * Converts geometry between Rhino's types and the Cyclops object model in both directions, through
 * overloaded extension methods named FromRhino and ToRhino. Simple values such as points, vectors,
 * intervals and transforms are copied field by field, and compound shapes reuse those overloads
 * for their planes, points and intervals. The IFromRhino and IToRhino entry points cast their
 * argument to dynamic, so the overload is picked from the runtime type rather than the declared
 * one. Conversions from Rhino return null for null reference input, while most conversions to
 * Rhino return a default Rhino struct instead. Shapes with no matching overload reach fallbacks
 * that throw.
 */
using System;
using System.Linq;

using Cyclops.Objects.Generic;
using Cyclops.Objects.Geometry;
using Cyclops.Objects.Primitive;

using RG = Rhino.Geometry;
using RD = Rhino.Display;
using RDocs = Rhino.DocObjects;

namespace Cyclops.Rhino3d
{
  public static class Convert
  {
    #region Identifier

    /// <summary>
    /// Casting to dynamic makes the runtime binder pick the most specific FromRhino overload for
    /// the actual subclass, so a LineCurve passed as GeometryBase reaches the LineCurve overload
    /// and not the object fallback.
    /// </summary>
    public static ICyclopsData IFromRhino(this RG.GeometryBase g)
    {
      return FromRhino(g as dynamic);
    }

    /// <summary>
    /// Same runtime dispatch for callers holding only an object; a type with no dedicated overload
    /// lands in FromRhino(object), which passes Cyclops geometry through unchanged and throws for
    /// anything else.
    /// </summary>
    public static ICyclopsData IFromRhino(this object g)
    {
      return FromRhino(g as dynamic);
    }

    #endregion

    /// <summary>
    /// T0 and T1 are copied as they are, so a decreasing Rhino interval such as (5, 2) keeps Min 5
    /// and Max 2.
    /// </summary>
    public static Interval FromRhino(this RG.Interval interval)
    {
      return new Interval()
      {
        Min = interval.T0,
        Max = interval.T1
      };
    }

    #region Vectors

    public static Vector3d FromRhino(this RG.Vector3d vector)
    {
      return new Vector3d()
      {
        X = vector.X,
        Y = vector.Y,
        Z = vector.Z
      };
    }

    public static Vector3f FromRhino(this RG.Vector3f vector)
    {
      return new Vector3f()
      {
        X = vector.X,
        Y = vector.Y,
        Z = vector.Z
      };
    }

    #endregion

    #region Points

    public static Point3f FromRhino(this RG.Point3f point)
    {
      return new Point3f()
      {
        X = point.X,
        Y = point.Y,
        Z = point.Z
      };
    }

    public static Point3d FromRhino(this RG.Point3d point)
    {
      return new Point3d()
      {
        X = point.X,
        Y = point.Y,
        Z = point.Z
      };
    }

    /// <summary>
    /// Only the control point's location is kept; its weight is discarded.
    /// </summary>
    public static Point3d FromRhino(this RG.ControlPoint point)
    {
      return new Point3d()
      {
        X = point.Location.X,
        Y = point.Location.Y,
        Z = point.Location.Z,
      };
    }

    #endregion

    #region Geometry

    /// <summary>
    /// Only the origin and the X and Y axes are passed to the Cyclops constructor.
    /// </summary>
    public static Plane FromRhino(this RG.Plane plane)
    {
      return new Plane(FromRhino(plane.Origin), FromRhino(plane.XAxis), FromRhino(plane.YAxis));
    }

    /// <summary>
    /// All sixteen entries are copied row by row, so the translation column (indices 0,3 to 2,3)
    /// and the projective bottom row survive unchanged.
    /// </summary>
    public static Transform FromRhino(this RG.Transform transform)
    {
      return new Transform()
      {
        [0, 0] = transform[0, 0],
        [0, 1] = transform[0, 1],
        [0, 2] = transform[0, 2],
        [0, 3] = transform[0, 3],

        [1, 0] = transform[1, 0],
        [1, 1] = transform[1, 1],
        [1, 2] = transform[1, 2],
        [1, 3] = transform[1, 3],

        [2, 0] = transform[2, 0],
        [2, 1] = transform[2, 1],
        [2, 2] = transform[2, 2],
        [2, 3] = transform[2, 3],

        [3, 0] = transform[3, 0],
        [3, 1] = transform[3, 1],
        [3, 2] = transform[3, 2],
        [3, 3] = transform[3, 3]
      };
    }

    public static Line FromRhino(this RG.Line line)
    {
      return new Line()
      {
        StartPoint = FromRhino(line.From),
        EndPoint = FromRhino(line.To)
      };
    }

    public static Line FromRhino(this RG.LineCurve line)
    {
      // A null curve object gives null, whereas the struct overload above always produces a Line.
      if (line == null) return null;
      return FromRhino(line.Line);
    }

    public static Arc FromRhino(this RG.Arc arc)
    {
      return new Arc(FromRhino(arc.Plane), arc.Radius, FromRhino(arc.AngleDomain));
    }

    public static ICurve FromRhino(this RG.ArcCurve arc)
    {
      if (arc == null) return null;
      // A closed arc curve is returned as a Circle, so callers must expect either Circle or Arc
      // through the ICurve return type.
      if (arc.IsCompleteCircle)
      {
        arc.TryGetCircle(out RG.Circle circle);
        return FromRhino(circle);
      }
      return FromRhino(arc.Arc);
    }

    public static Circle FromRhino(this RG.Circle circle)
    {
      return new Circle(FromRhino(circle.Plane), circle.Radius);
    }

    public static Ellipse FromRhino(this RG.Ellipse ellipse)
    {
      return new Ellipse(FromRhino(ellipse.Plane), ellipse.Radius1, ellipse.Radius2);
    }

    public static Rectangle FromRhino(this RG.Rectangle3d rectangle)
    {
      // The rectangle's X and Y intervals are measured along the plane's axes and are converted
      // into Cyclops intervals.
      return new Rectangle(FromRhino(rectangle.Plane), FromRhino(rectangle.X), FromRhino(rectangle.Y));
    }

    public static Polyline FromRhino(this RG.Polyline polyline)
    {
      if (polyline == null) return null;
      return new Polyline()
      {
        Points = polyline.Select(x => FromRhino(x)).ToList()
      };
    }

    public static Polyline FromRhino(this RG.PolylineCurve polyline)
    {
      if (polyline == null) return null;
      // A PolylineCurve that Rhino does not report as a polyline yields null rather than throwing.
      if (!polyline.IsPolyline()) return null;
      polyline.TryGetPolyline(out RG.Polyline p);
      return FromRhino(p);
    }

    public static ICurve FromRhino(this RG.Curve curve)
    {
      // The shape tests below run in a fixed order and the first match wins, so reordering them
      // changes which Cyclops type a curve becomes.
      if (curve == null) return null;
      var curveType = curve.GetType();

      // Only single-span linear curves become a Line; a straight curve with two or more spans
      // falls through to the later tests, for example to the polyline branch.
      if (curve.IsLinear() && curve.SpanCount < 2)
      {
        return new Line()
        {
          StartPoint = curve.PointAtStart.FromRhino(),
          EndPoint = curve.PointAtEnd.FromRhino()
        };
      }

      // Circles are tested before arcs so that a closed circular curve becomes a Circle and not an
      // Arc.
      if (curve.IsCircle())
      {
        curve.TryGetCircle(out RG.Circle circle);
        return FromRhino(circle);
      }

      // An ArcCurve is routed here by its type even when the IsArc test is not met.
      if (curve.IsArc() || typeof(RG.ArcCurve).IsAssignableFrom(curveType))
      {
        curve.TryGetArc(out RG.Arc arc);
        return FromRhino(arc);
      }

      if (curve.IsPolyline() || typeof(RG.PolylineCurve).IsAssignableFrom(curveType))
      {
        curve.TryGetPolyline(out RG.Polyline polyline);
        return FromRhino(polyline);
      }

      // Only closed ellipses are converted; an open elliptical segment falls through to the
      // exception below.
      if (curve.IsClosed && curve.IsEllipse())
      {
        curve.TryGetEllipse(out RG.Ellipse ellipse);
        return FromRhino(ellipse);
      }

      // Curves matching none of the shapes above, such as free-form or composite curves, stop here
      // with NotSupportedException.
      throw new NotSupportedException("Conversion of " + curveType.Name + " to Cyclops is not supported: Cyclops has no NURBS or poly curve, only lines, circles, arcs, ellipses and polylines.");
    }

    public static BoundingBox FromRhino(this RG.BoundingBox boundingBox)
    {
      return new BoundingBox()
      {
        Min = FromRhino(boundingBox.Min),
        Max = FromRhino(boundingBox.Max)
      };
    }

    public static Box FromRhino(this RG.Box box)
    {
      // The box is rebuilt from its plane and three intervals, one per plane axis.
      return new Box(box.Plane.FromRhino(), box.X.FromRhino(), box.Y.FromRhino(), box.Z.FromRhino());
    }

    public static Cyclops.Objects.Geometry.Face FromRhino(this RG.MeshFace f)
    {
      // Quads carry all four indices; triangles set only A, B and C and leave D at its default
      // value.
      if (!f.IsTriangle)
      {
        return new Cyclops.Objects.Geometry.Face()
        {
          A = f.A,
          B = f.B,
          C = f.C,
          D = f.D
        };
      }
      return new Cyclops.Objects.Geometry.Face()
      {
        A = f.A,
        B = f.B,
        C = f.C,
      };
    }

    public static Cyclops.Objects.Geometry.Mesh FromRhino(this RG.Mesh m)
    {
      return new Cyclops.Objects.Geometry.Mesh()
      {
        Vertices = m.Vertices.Select(v => FromRhino(v)).ToList(),
        Faces = m.Faces.Select(face => FromRhino(face)).ToList(),
        Colors = m.VertexColors.ToList(),
        Normals = m.Normals.Select(v => FromRhino(v)).ToList()
      };
    }

    #endregion

    public static IGeometry FromRhino(this object obj)
    {
      // Fallback overload: input that is already Cyclops geometry is returned as is, and null maps
      // to null.
      if (obj is IGeometry geometry) return geometry;
      if (obj == null) return null;
      throw new ArgumentException("Conversion of type " + obj.GetType() + " to Cyclops is not implemented yet.");
    }

    public static Text3d FromRhino(this RD.Text3d t)
    {
      return new Text3d()
      {
        Bold = t.Bold,
        Italic = t.Italic,
        HorizontalAlignment = t.HorizontalAlignment.FromRhino(),
        VerticalAlignment = t.VerticalAlignment.FromRhino(),
        Height = t.Height,
        FontFace = t.FontFace,
        Plane = t.TextPlane.FromRhino(),
        Text = t.Text
      };
    }

    public static Text3d.TextHorizontalAlignment FromRhino(this RDocs.TextHorizontalAlignment a)
    {
      switch (a)
      {
        case RDocs.TextHorizontalAlignment.Left:
          return Text3d.TextHorizontalAlignment.Left;
        case RDocs.TextHorizontalAlignment.Center:
          return Text3d.TextHorizontalAlignment.Center;
        case RDocs.TextHorizontalAlignment.Right:
          return Text3d.TextHorizontalAlignment.Right;
        // Auto, like any other value not listed, is mapped to Left.
        case RDocs.TextHorizontalAlignment.Auto:
          return Text3d.TextHorizontalAlignment.Left;
        default:
          return Text3d.TextHorizontalAlignment.Left;
      }
    }

    public static Text3d.TextVerticalAlignment FromRhino(this RDocs.TextVerticalAlignment a)
    {
      switch (a)
      {
        case RDocs.TextVerticalAlignment.Top:
          return Text3d.TextVerticalAlignment.Top;
        // Cyclops has three vertical alignments, so the finer Rhino values collapse into them;
        // BottomOfTop becomes Middle and comes back from ToRhino as Middle, not BottomOfTop.
        case RDocs.TextVerticalAlignment.MiddleOfTop:
        case RDocs.TextVerticalAlignment.BottomOfTop:
        case RDocs.TextVerticalAlignment.Middle:
        case RDocs.TextVerticalAlignment.MiddleOfBottom:
          return Text3d.TextVerticalAlignment.Middle;
        case RDocs.TextVerticalAlignment.Bottom:
        case RDocs.TextVerticalAlignment.BottomOfBoundingBox:
          return Text3d.TextVerticalAlignment.Bottom;
        default:
          return Text3d.TextVerticalAlignment.Top;
      }
    }

    #region To Rhino 

    public static object IToRhino(this ICyclopsData o)
    {
      // Null is checked first, and then the runtime type of the Cyclops object picks the ToRhino
      // overload.
      return o == null? null : ToRhino(o as dynamic);
    }

    public static RG.Interval ToRhino(this Interval interval)
    {
      return new RG.Interval(interval.Min, interval.Max);
    }

    #region Vectors

    public static RG.Vector3d ToRhino(this Vector3d vector)
    {
      return new RG.Vector3d(vector.X, vector.Y, vector.Z);
    }

    public static RG.Vector3f ToRhino(this Vector3f vector)
    {
      return new RG.Vector3f(vector.X, vector.Y, vector.Z);
    }

    #endregion

    #region Points

    public static RG.Point3f ToRhino(this Point3f point)
    {
      return new RG.Point3f(point.X, point.Y, point.Z);
    }

    public static RG.Point3d ToRhino(this Point3d point)
    {
      return new RG.Point3d(point.X, point.Y, point.Z);
    }

    #endregion

    #region Geometry

    public static RG.Plane ToRhino(this Plane plane)
    {
      // A null Cyclops plane gives the default Rhino Plane struct rather than null, as do the
      // other struct-returning overloads below when given null.
      if (plane == null) return new RG.Plane();
      return new RG.Plane(plane.Origin.ToRhino(), plane.XAxis.ToRhino(), plane.YAxis.ToRhino());
    }

    public static RG.Transform ToRhino(this Transform transform)
    {
      if (transform == null) return new RG.Transform();
      return new RG.Transform()
      {
        [0, 0] = transform[0, 0],
        [0, 1] = transform[0, 1],
        [0, 2] = transform[0, 2],
        [0, 3] = transform[0, 3],

        [1, 0] = transform[1, 0],
        [1, 1] = transform[1, 1],
        [1, 2] = transform[1, 2],
        [1, 3] = transform[1, 3],

        [2, 0] = transform[2, 0],
        [2, 1] = transform[2, 1],
        [2, 2] = transform[2, 2],
        [2, 3] = transform[2, 3],

        [3, 0] = transform[3, 0],
        [3, 1] = transform[3, 1],
        [3, 2] = transform[3, 2],
        [3, 3] = transform[3, 3]
      };
    }

    public static RG.Line ToRhino(this Line line)
    {
      if (line == null) return new RG.Line();
      return new RG.Line(line.StartPoint.ToRhino(), line.EndPoint.ToRhino());
    }

    public static RG.Arc ToRhino(this Arc arc)
    {
      if (arc == null) return new RG.Arc();
      // The arc is built from its plane, angle domain and radius.
      return new RG.Arc()
      {
        Plane = arc.Plane.ToRhino(),
        AngleDomain = arc.AngleDomain.ToRhino(),
        Radius = arc.Radius
      };
    }

    public static RG.Circle ToRhino(this Circle circle)
    {
      if (circle == null) return new RG.Circle();
      return new RG.Circle(circle.Plane.ToRhino(), circle.Radius);
    }

    public static RG.Ellipse ToRhino(this Ellipse ellipse)
    {
      if (ellipse == null) return new RG.Ellipse();
      return new RG.Ellipse(ellipse.Plane.ToRhino(), ellipse.XRadius, ellipse.YRadius);
    }

    public static RG.Rectangle3d ToRhino(this Rectangle rectangle)
    {
      if (rectangle == null) return new RG.Rectangle3d();
      return new RG.Rectangle3d(rectangle.Plane.ToRhino(), rectangle.X.ToRhino(), rectangle.Y.ToRhino());
    }

    public static RG.PolylineCurve ToRhino(this Cyclops.Objects.Geometry.Polyline polyline)
    {
      // The polyline is enumerated directly as its points, and each point is converted to a
      // Point3d before the PolylineCurve is built.
      return new RG.PolylineCurve(polyline.Select(x => x.ToRhino()));
    }

    public static RG.Box ToRhino(this Box box)
    {
      if (box == null) return new RG.Box();
      return new RG.Box(box.Plane.ToRhino(), box.X.ToRhino(), box.Y.ToRhino(), box.Z.ToRhino());
    }

    public static RG.BoundingBox ToRhino(this BoundingBox box)
    {
      if (box == null) return new RG.BoundingBox();
      return new RG.BoundingBox(box.Min.ToRhino(), box.Max.ToRhino());
    }

    public static RG.MeshFace ToRhino(this Cyclops.Objects.Geometry.Face face)
    {
      // A face that IsQuad does not report as a quad becomes a triangle from A, B and C; D is
      // ignored.
      if (!face.IsQuad()) return new RG.MeshFace(face.A, face.B, face.C);
      return new RG.MeshFace(face.A, face.B, face.C, face.D);
    }

    public static RG.Mesh ToRhino(this Cyclops.Objects.Geometry.Mesh mesh)
    {
      var rmesh = new RG.Mesh();
      rmesh.Vertices.AddVertices(mesh.Vertices.Select(x => x.ToRhino()));
      rmesh.Faces.AddFaces(mesh.Faces.Select(x => x.ToRhino()));
      // Colors and normals are assigned only when present, so an empty list leaves the new Rhino
      // mesh without vertex colors or normals instead of setting empty arrays.
      if (mesh.Colors.Any())
      {
        rmesh.VertexColors.SetColors(mesh.Colors.ToArray());
      }
      if (mesh.Normals.Any())
      {
        rmesh.Normals.SetNormals(mesh.Normals.Select(x => x.ToRhino()).ToArray());
      }
      return rmesh;
    }

    public static RG.Curve IToRhino(this Cyclops.Objects.Geometry.ICurve curve)
    {
      if (curve == null) return null;
      // Several ToRhino overloads return structs such as Arc, Circle, Ellipse and Line, which are
      // not Curve objects, so the result is inspected and wrapped below.
      object g = ToRhino(curve as dynamic);
      switch (g)
      {
        // A polyline already comes back as a PolylineCurve and is returned directly.
        case RG.Curve crv:
          return crv;
        case RG.Arc arc:
          return new RG.ArcCurve(arc);
        case RG.Circle c:
          // Full circles are stored as an ArcCurve, the same type that FromRhino turns back into a
          // Circle when it is a complete circle.
          return new RG.ArcCurve(c);
        case RG.Ellipse ellipse:
          // Ellipses have no dedicated curve class here and are returned as a NURBS curve, which
          // the curve overload of FromRhino accepts only while it is closed and still recognized
          // as an ellipse.
          return ellipse.ToNurbsCurve();
        case RG.Line line:
          return new RG.LineCurve(line);
        default:
          return ToRhino(curve as dynamic);
      }
    }

    public static RD.Text3d ToRhino(this Cyclops.Objects.Geometry.Text3d t)
    {
      return new RD.Text3d(t.Text)
      {
        Bold = t.Bold,
        Italic = t.Italic,
        HorizontalAlignment = t.HorizontalAlignment.ToRhino(),
        VerticalAlignment = t.VerticalAlignment.ToRhino(),
        Height = t.Height,
        FontFace = t.FontFace,
        TextPlane = t.Plane.ToRhino()
      };
    }

    public static RDocs.TextHorizontalAlignment ToRhino(this Cyclops.Objects.Geometry.Text3d.TextHorizontalAlignment a)
    {
      switch (a)
      {
        case Cyclops.Objects.Geometry.Text3d.TextHorizontalAlignment.Left:
          return RDocs.TextHorizontalAlignment.Left;
        case Cyclops.Objects.Geometry.Text3d.TextHorizontalAlignment.Center:
          return RDocs.TextHorizontalAlignment.Center;
        case Cyclops.Objects.Geometry.Text3d.TextHorizontalAlignment.Right:
          return RDocs.TextHorizontalAlignment.Right;
        // Any value other than the three listed falls back to Left.
        default:
          return RDocs.TextHorizontalAlignment.Left;
      }
    }

    public static RDocs.TextVerticalAlignment ToRhino(this Cyclops.Objects.Geometry.Text3d.TextVerticalAlignment a)
    {
      switch (a)
      {
        case Cyclops.Objects.Geometry.Text3d.TextVerticalAlignment.Top:
          return RDocs.TextVerticalAlignment.Top;
        case Cyclops.Objects.Geometry.Text3d.TextVerticalAlignment.Middle:
          return RDocs.TextVerticalAlignment.Middle;
        case Cyclops.Objects.Geometry.Text3d.TextVerticalAlignment.Bottom:
          return RDocs.TextVerticalAlignment.Bottom;
        default:
          return RDocs.TextVerticalAlignment.Top;
      }
    }

    #endregion

    #endregion

    #region Helpers

    /// <summary>
    /// Distance limit in model units under which two points count as the same vertex.
    /// </summary>
    const double Tolerance = 1e-9;

    /// <summary>
    /// Returns the index of the first existing vertex within Tolerance of the point, or adds the
    /// point and returns the new last index; for example a point 5e-10 away from vertex 3 returns 3
    /// and adds nothing. The search is linear, so its cost grows with the brep's vertex count.
    /// </summary>
    static int AddVertex(this RG.Brep brep, RG.Point3d point)
    {
      var index = -1;
      for (var i = 0; i < brep.Vertices.Count; i++)
      {
        if (point.DistanceTo(brep.Vertices[i].Location) <= Tolerance)
        {
          index = i;
          break;
        }
      }

      if (index != -1) return index;

      brep.Vertices.Add(point, Tolerance);
      index = brep.Vertices.Count - 1;

      return index;
    }

    /// <summary>
    /// Fallback reached by dynamic dispatch when no ToRhino overload matches the Cyclops type: null
    /// gives null and any other object throws ArgumentException naming its type.
    /// </summary>
    static object ToRhino(this IGeometry obj)
    {
      if (obj == null) return null;
      throw new ArgumentException("Conversion of type " + obj.GetType() + " to Rhino is not implemented yet.");
    }

    #endregion
  }
}
