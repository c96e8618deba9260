/*
 * Builds RhinoCommon geometry from pseudo-random numbers, mostly in the range [0, 1), wherever
 * sample shapes are needed. Each shape has two overloads: one draws from a caller-supplied Random,
 * and the other seeds a fresh Random so the same seed reproduces the same shape. Composite
 * builders call the simpler ones in a fixed order on one shared Random, so every value drawn
 * shifts what later calls receive. Reordering calls or arguments therefore changes the output for
 * a given seed. RandomMesh picks one of four solids and tessellates it.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyclops.Rhino3d
{
    public static class Create
    {
        public static Interval RandomInterval(Random random)
        {
            // NextDouble gives values in [0, 1), so both ends fall in that range, but the two
            // draws may come out in either order.
            var interval = new Interval(random.NextDouble(), random.NextDouble());
            // Swaps the ends when the first exceeds the second, so (0.8, 0.3) becomes (0.3, 0.8)
            // and Box and Rectangle3d get ascending extents.
            interval.MakeIncreasing();

            return interval;
        }

        /// <summary>
        /// Seeded overloads like this one start a fresh Random on each call, so the same seed gives
        /// the same output.
        /// </summary>
        public static Interval RandomInterval(int seed)
        {
            return RandomInterval(new Random(seed));
        }

        public static Point3f RandomPoint3f(Random random)
        {
            return new Point3f((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble());
        }

        public static Point3f RandomPoint3f(int seed)
        {
            return RandomPoint3f(new Random(seed));
        }

        public static Vector3f RandomVector3f(Random random)
        {
            return new Vector3f((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble());
        }

        public static Vector3f RandomVector3f(int seed)
        {
            return RandomVector3f(new Random(seed));
        }

        public static Vector3d RandomVector3d(Random random)
        {
            return new Vector3d(random.NextDouble(), random.NextDouble(), random.NextDouble());
        }

        public static Vector3d RandomVector3d(int seed)
        {
            return RandomVector3d(new Random(seed));
        }

        public static Point3d RandomPoint3d(Random random)
        {
            return new Point3d(random.NextDouble(), random.NextDouble(), random.NextDouble());
        }

        public static Point3d RandomPoint3d(int seed)
        {
            return RandomPoint3d(new Random(seed));
        }

        public static List<Point3d> RandomPoint3dList(Random random)
        {
            var list = new List<Point3d>();
            // Ten points is enough for the degree 3 to 5 curves RandomNurbsCurve asks for, which
            // need at most degree + 1 = 6 control points.
            for (int i = 0; i < 10; i++) 
            {
                list.Add(RandomPoint3d(random));
            }

            return list;
        }

        public static Plane RandomPlane(Random random)
        {
            // Draws nine doubles in a fixed order: origin, then X direction, then Y direction,
            // because C# evaluates arguments left to right.
            return new Plane(RandomPoint3d(random), RandomVector3d(random), RandomVector3d(random));
        }

        public static Plane RandomPlane(int seed)
        {
            return Create.RandomPlane(new Random(seed));
        }

        public static Transform RandomTransform(Random random)
        {
            // All sixteen entries, including the bottom row, get values in [0, 1), so the matrix
            // is in general not an affine transform.
            return new Transform() 
            { 
                [0, 0] = random.NextDouble(),
                [0, 1] = random.NextDouble(),
                [0, 2] = random.NextDouble(),
                [0, 3] = random.NextDouble(),

                [1, 0] = random.NextDouble(),
                [1, 1] = random.NextDouble(),
                [1, 2] = random.NextDouble(),
                [1, 3] = random.NextDouble(),

                [2, 0] = random.NextDouble(),
                [2, 1] = random.NextDouble(),
                [2, 2] = random.NextDouble(),
                [2, 3] = random.NextDouble(),

                [3, 0] = random.NextDouble(),
                [3, 1] = random.NextDouble(),
                [3, 2] = random.NextDouble(),
                [3, 3] = random.NextDouble(),
            };
        }

        public static Transform RandomTransform(int seed)
        {
            return RandomTransform(new Random(seed));
        }

        public static Line RandomLine(Random random)
        {
            return new Line(RandomPoint3d(random), RandomPoint3d(random));
        }

        public static Line RandomLine(int seed)
        {
            return RandomLine(new Random(seed));
        }

        public static Circle RandomCircle(Random random)
        {
            // Uses thirteen draws: nine for the plane, three for the center point and one for a
            // radius in [0, 1).
            return new Circle(RandomPlane(random), RandomPoint3d(random), random.NextDouble());
        }

        public static Circle RandomCircle(int seed)
        {
            return RandomCircle(new Random(seed));
        }

        public static Arc RandomArc(Random random)
        {
            // Radius and angle both come from [0, 1), and the angle goes to the radians parameter,
            // so every arc spans less than one radian.
            return new Arc(RandomPlane(random), random.NextDouble(), random.NextDouble());
        }

        public static Arc RandomArc(int seed)
        {
            return RandomArc(new Random(seed));
        }

        public static Ellipse RandomEllipse(Random random)
        {
            return new Ellipse(RandomPlane(random), random.NextDouble(), random.NextDouble());
        }

        public static Ellipse RandomEllipse(int seed)
        {
            return RandomEllipse(new Random(seed));
        }

        public static Rectangle3d RandomRectangle3d(Random random)
        {
            return new Rectangle3d(RandomPlane(random), RandomInterval(random), RandomInterval(random));
        }

        public static Rectangle3d RandomRectangle3d(int seed)
        {
            return RandomRectangle3d(new Random(seed));
        }

        public static PolylineCurve RandomPolylineCurve(Random random)
        {
            return new PolylineCurve(RandomPoint3dList(random));
        }

        public static PolylineCurve RandomPolylineCurve(int seed)
        {
            return RandomPolylineCurve(new Random(seed));
        }

        public static NurbsCurve RandomNurbsCurve(Random random)
        {
            var points = RandomPoint3dList(random);
            // random.Next(3, 6) excludes 6, so the degree is 3, 4 or 5, and false asks for a
            // non-periodic curve.
            return NurbsCurve.Create(false, random.Next(3, 6), points);
        }

        public static NurbsCurve RandomNurbsCurve(int seed)
        {
            return RandomNurbsCurve(new Random(seed));
        }

        public static PolyCurve RandomPolyCurve(Random random)
        {
            var polycurve = new PolyCurve();

            // Segments are appended in a fixed order on the same Random, so the arc's draws come
            // before the line's, and so on.
            polycurve.Append(RandomArc(random));
            polycurve.Append(RandomLine(random));
            polycurve.Append(RandomNurbsCurve(random));
            polycurve.Append(RandomPolylineCurve(random));
            polycurve.CleanUp();

            return polycurve;
        }

        /// <summary>
        /// Unlike the other seeded overloads, this seed defaults to 0.
        /// </summary>
        public static PolyCurve RandomPolyCurve(int seed = 0)
        {
            return RandomPolyCurve(new Random(seed));
        }

        public static Box RandomBox(Random random)
        {
            return new Box(RandomPlane(random), RandomInterval(random), RandomInterval(random), RandomInterval(random));
        }

        public static Box RandomBox(int seed)
        {
            return RandomBox(new Random(seed));
        }

        public static BoundingBox RandomBoundingBox(Random random)
        {
            // The box encloses the ten random points, so its corners lie within [0, 1) on each
            // axis.
            return new BoundingBox(RandomPoint3dList(random));
        }

        public static BoundingBox RandomBoundingBox(int seed)
        {
            return RandomBoundingBox(new Random(seed));
        }

        public static Sphere RandomSphere(Random random)
        {
            return new Sphere(RandomPlane(random), random.NextDouble());
        }

        public static Sphere RandomSphere(int seed)
        {
            return RandomSphere(new Random(seed));
        }

        public static Cylinder RandomCylinder(Random random)
        {
            // The height in [0, 1) is drawn after the thirteen draws that RandomCircle consumes.
            return new Cylinder(RandomCircle(random), random.NextDouble());
        }

        public static Cylinder RandomCylinder(int seed)
        {
            return RandomCylinder(new Random(seed));
        }

        public static Cone RandomCone(Random random)
        {
            return new Cone(RandomPlane(random), random.NextDouble(), random.NextDouble());
        }

        public static Cone RandomCone(int seed)
        {
            return RandomCone(new Random(seed));
        }
        
        public static Torus RandomTorus(Random random)
        {
            // Adding 1 puts the major radius in [1, 2) while the minor radius stays in [0, 1), so
            // the major radius always exceeds the minor one. For example, draws of 0.4 and 0.9
            // give radii 1.4 and 0.9.
            return new Torus(RandomPlane(random), random.NextDouble() + 1, random.NextDouble());
        }

        public static Torus RandomTorus(int seed)
        {
            return RandomTorus(new Random(seed));
        }

        public static Mesh RandomMesh(Random random)
        {
            // This empty mesh is replaced in every case, because random.Next(4) returns only 0 to
            // 3 and each of those values has a branch.
            var mesh = new Mesh();

            // The case is drawn before any solid, so a given seed picks the same solid and then
            // the same shape values.
            switch (random.Next(4))
            {
                case 0:
                    // Each random.Next(1, 10) gives a division count from 1 to 9. The counts are
                    // drawn only after the solid argument has been built.
                    mesh = Mesh.CreateFromBox(RandomBox(random), random.Next(1, 10), random.Next(1, 10), random.Next(1, 10));
                    break;
                case 1:
                    mesh = Mesh.CreateFromCone(RandomCone(random), random.Next(1, 10), random.Next(1, 10));
                    break;
                case 2:
                    mesh = Mesh.CreateFromCylinder(RandomCylinder(random), random.Next(1, 10), random.Next(1, 10));
                    break;
                case 3:
                    mesh = Mesh.CreateFromTorus(RandomTorus(random), random.Next(1, 10), random.Next(1, 10));
                    break;
            }

            return mesh;
        }

        public static Mesh RandomMesh(int seed)
        {
            return RandomMesh(new Random(seed));
        }
    }
}
