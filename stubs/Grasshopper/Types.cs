// Stand-in for the Grasshopper host: the data types (goo) and parameters Cyclops wraps; only what Cyclops calls.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(out Q target);
        object ScriptVariable();
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo()
        {
        }

        protected GH_Goo(T value)
        {
            m_value = value;
        }

        public virtual T Value
        {
            get => m_value;
            set => m_value = value;
        }

        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }

        public abstract IGH_Goo Duplicate();

        public abstract override string ToString();

        public virtual bool CastFrom(object source)
        {
            if (!GH_Cast.To(source, typeof(T), out var result)) return false;
            Value = (T)result;
            return true;
        }

        public virtual bool CastTo<Q>(ref Q target)
        {
            if (!GH_Cast.To(Value, typeof(Q), out var result)) return false;
            target = (Q)result;
            return true;
        }

        bool IGH_Goo.CastTo<Q>(out Q target)
        {
            target = default;
            return CastTo(ref target);
        }

        public virtual object ScriptVariable() => Value;

        public virtual bool Write(GH_IWriter writer) => true;

        public virtual bool Read(GH_IReader reader) => true;
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number()
        {
        }

        public GH_Number(double value) : base(value)
        {
        }

        public override bool IsValid => !double.IsNaN(Value);
        public override string TypeName => "Number";
        public override string TypeDescription => "A double precision number";
        public override IGH_Goo Duplicate() => new GH_Number(Value);
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        public override bool Write(GH_IWriter writer)
        {
            writer.SetDouble("number", Value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = reader.GetDouble("number");
            return true;
        }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer()
        {
        }

        public GH_Integer(int value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "A 32-bit integer";
        public override IGH_Goo Duplicate() => new GH_Integer(Value);
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("integer", Value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = reader.GetInt32("integer");
            return true;
        }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean()
        {
        }

        public GH_Boolean(bool value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override string TypeDescription => "A true or false value";
        public override IGH_Goo Duplicate() => new GH_Boolean(Value);
        public override string ToString() => Value ? "True" : "False";

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("boolean", Value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = reader.GetBoolean("boolean");
            return true;
        }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String()
        {
        }

        public GH_String(string value) : base(value)
        {
        }

        public override bool IsValid => Value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "A text string";
        public override IGH_Goo Duplicate() => new GH_String(Value);
        public override string ToString() => Value;

        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("text", Value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = reader.GetString("text");
            return true;
        }
    }

    public class GH_Point : GH_Goo<Point3d>
    {
        public GH_Point()
        {
        }

        public GH_Point(Point3d value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Point";
        public override string TypeDescription => "A 3D point";
        public override IGH_Goo Duplicate() => new GH_Point(Value);
        public override string ToString() => GH_Cast.Format(Value.X, Value.Y, Value.Z);

        public override bool Write(GH_IWriter writer) => GH_Cast.WriteXyz(writer, Value.X, Value.Y, Value.Z);

        public override bool Read(GH_IReader reader)
        {
            Value = new Point3d(reader.GetDouble("x"), reader.GetDouble("y"), reader.GetDouble("z"));
            return true;
        }
    }

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector()
        {
        }

        public GH_Vector(Vector3d value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Vector";
        public override string TypeDescription => "A 3D vector";
        public override IGH_Goo Duplicate() => new GH_Vector(Value);
        public override string ToString() => GH_Cast.Format(Value.X, Value.Y, Value.Z);

        public override bool Write(GH_IWriter writer) => GH_Cast.WriteXyz(writer, Value.X, Value.Y, Value.Z);

        public override bool Read(GH_IReader reader)
        {
            Value = new Vector3d(reader.GetDouble("x"), reader.GetDouble("y"), reader.GetDouble("z"));
            return true;
        }
    }

    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval()
        {
        }

        public GH_Interval(Interval value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Domain";
        public override string TypeDescription => "A numeric interval";
        public override IGH_Goo Duplicate() => new GH_Interval(Value);
        public override string ToString() => $"{Value.T0.ToString(CultureInfo.InvariantCulture)} To {Value.T1.ToString(CultureInfo.InvariantCulture)}";

        public override bool Write(GH_IWriter writer)
        {
            writer.SetDouble("t0", Value.T0);
            writer.SetDouble("t1", Value.T1);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = new Interval(reader.GetDouble("t0"), reader.GetDouble("t1"));
            return true;
        }
    }

    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour()
        {
        }

        public GH_Colour(Color value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override string TypeDescription => "An ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(Value);
        public override string ToString() => $"{Value.R},{Value.G},{Value.B}";

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("argb", Value.ToArgb());
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = Color.FromArgb(reader.GetInt32("argb"));
            return true;
        }
    }

    public class GH_Time : GH_Goo<DateTime>
    {
        public GH_Time()
        {
        }

        public GH_Time(DateTime value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Time";
        public override string TypeDescription => "A date and time";
        public override IGH_Goo Duplicate() => new GH_Time(Value);
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("ticks", Value.Ticks.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = new DateTime(long.Parse(reader.GetString("ticks"), CultureInfo.InvariantCulture));
            return true;
        }
    }

    // Geometry, transforms and wrapped objects are not written to archives here.
    public class GH_Mesh : GH_Goo<Mesh>
    {
        public GH_Mesh()
        {
        }

        public GH_Mesh(Mesh value) : base(value)
        {
        }

        public override bool IsValid => Value != null;
        public override string TypeName => "Mesh";
        public override string TypeDescription => "A polygon mesh";
        /// <summary>
        /// The copy shares the same Mesh object with this goo, so changing one changes the other.
        /// This is unlike Grasshopper, where Duplicate copies the mesh geometry.
        /// </summary>
        public override IGH_Goo Duplicate() => new GH_Mesh(Value);
        public override string ToString() => Value == null ? "Null Mesh" : $"Mesh (V:{Value.Vertices.Count} F:{Value.Faces.Count})";
    }

    public class GH_Curve : GH_Goo<Curve>
    {
        public GH_Curve()
        {
        }

        public GH_Curve(Curve value) : base(value)
        {
        }

        public override bool IsValid => Value != null;
        public override string TypeName => "Curve";
        public override string TypeDescription => "A curve";
        /// <summary>
        /// The copy shares the same Curve object with this goo, so changing one changes the other.
        /// This is unlike Grasshopper, where Duplicate copies the curve geometry.
        /// </summary>
        public override IGH_Goo Duplicate() => new GH_Curve(Value);
        public override string ToString() => Value == null ? "Null Curve" : "Curve";
    }

    public class GH_Transform : GH_Goo<Transform>
    {
        public GH_Transform()
        {
        }

        public GH_Transform(Transform value) : base(value)
        {
        }

        public override bool IsValid => true;
        public override string TypeName => "Transform";
        public override string TypeDescription => "A 4x4 transformation matrix";
        public override IGH_Goo Duplicate() => new GH_Transform(Value);
        public override string ToString() => "Transform";
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper()
        {
        }

        public GH_ObjectWrapper(object value) : base(value)
        {
        }

        public override bool IsValid => Value != null;
        public override string TypeName => Value == null ? "Null" : Value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(Value);
        public override string ToString() => Value?.ToString() ?? "Null";
    }

    // The conversions between plain values and goo, as Grasshopper makes them for these simple types.
    internal static class GH_Cast
    {
        internal static bool To(object source, Type type, out object result)
        {
            result = null;
            if (source is IGH_Goo goo)
            {
                if (type.IsInstanceOfType(source))
                {
                    result = source;
                    return true;
                }
                source = goo.ScriptVariable();
            }
            if (source == null) return false;
            if (type.IsInstanceOfType(source))
            {
                result = source;
                return true;
            }
            if (type == typeof(IGH_Goo))
            {
                result = ToGoo(source);
                return true;
            }
            if (typeof(IGH_Goo).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return false;
                var target = (IGH_Goo)Activator.CreateInstance(type);
                if (!target.CastFrom(source)) return false;
                result = target;
                return true;
            }
            result = Convert(source, type);
            return result != null;
        }

        private static object Convert(object source, Type type)
        {
            var text = source as string;
            double? number = null;
            if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed)) number = parsed;
            else if (source is IConvertible && !(source is string) && !(source is DateTime))
            {
                try
                {
                    number = System.Convert.ToDouble(source, CultureInfo.InvariantCulture);
                }
                catch (InvalidCastException)
                {
                }
            }
            if (type == typeof(double)) return number;
            if (type == typeof(int)) return number.HasValue ? (object)(int)Math.Round(number.Value) : null;
            if (type == typeof(bool))
            {
                if (text == null) return number.HasValue ? (object)(number.Value != 0) : null;
                switch (text.Trim().ToLowerInvariant())
                {
                    case "true":
                    case "yes":
                        return true;
                    case "false":
                    case "no":
                        return false;
                }
                return number.HasValue ? (object)(number.Value != 0) : null;
            }
            if (type == typeof(string)) return source is IConvertible ? System.Convert.ToString(source, CultureInfo.InvariantCulture) : source.ToString();
            if (type == typeof(Interval)) return number.HasValue ? (object)new Interval(0, number.Value) : null;
            if (type == typeof(Point3d))
            {
                if (source is Point3f pf) return new Point3d(pf.X, pf.Y, pf.Z);
                if (source is Vector3d v) return new Point3d(v.X, v.Y, v.Z);
            }
            if (type == typeof(Vector3d))
            {
                if (source is Vector3f vf) return new Vector3d(vf.X, vf.Y, vf.Z);
                if (source is Point3d p) return new Vector3d(p.X, p.Y, p.Z);
            }
            if (type == typeof(Color) && text != null)
            {
                var parts = text.Split(',').Select(s => int.TryParse(s.Trim(), out var i) ? i : -1).ToArray();
                if (parts.Length == 3 && parts.All(i => i >= 0 && i < 256)) return Color.FromArgb(parts[0], parts[1], parts[2]);
                var named = Color.FromName(text.Trim());
                return named.IsKnownColor ? (object)named : null;
            }
            if (type == typeof(DateTime) && text != null) return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? (object)time : null;
            return null;
        }

        internal static IGH_Goo ToGoo(object value)
        {
            switch (value)
            {
                case IGH_Goo goo: return goo;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Point3d p: return new GH_Point(p);
                case Vector3d v: return new GH_Vector(v);
                case Interval t: return new GH_Interval(t);
                case Color c: return new GH_Colour(c);
                case DateTime dt: return new GH_Time(dt);
                case Mesh m: return new GH_Mesh(m);
                case Curve crv: return new GH_Curve(crv);
                case Transform x: return new GH_Transform(x);
                default: return new GH_ObjectWrapper(value);
            }
        }

        internal static string Format(double x, double y, double z) => string.Join(",", new[] { x, y, z }.Select(d => d.ToString(CultureInfo.InvariantCulture)));

        internal static bool WriteXyz(GH_IWriter writer, double x, double y, double z)
        {
            writer.SetDouble("x", x);
            writer.SetDouble("y", y);
            writer.SetDouble("z", z);
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base(new GH_InstanceDescription("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("4e69c14b-551e-4b93-8df0-0eb59aa8074e");
    }

    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base(new GH_InstanceDescription("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("b51615d6-6488-480a-92dd-53c199dd99a9");
    }

    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base(new GH_InstanceDescription("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("5c7ee13f-45e0-4bef-9156-3cd464ffbf82");
    }

    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base(new GH_InstanceDescription("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("e19c4894-1d39-4361-af13-1613ff439546");
    }

    public class Param_Colour : GH_PersistentParam<GH_Colour>
    {
        public Param_Colour() : base(new GH_InstanceDescription("Colour", "Col", "Contains a collection of colours", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("975e1e7c-d1f9-4980-8192-5f489d697b95");
    }

    public class Param_Time : GH_PersistentParam<GH_Time>
    {
        public Param_Time() : base(new GH_InstanceDescription("Time", "Time", "Contains a collection of dates and times", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("03589cda-5bb0-493d-8ffd-978f40f54ed7");
    }

    public class Param_Interval : GH_PersistentParam<GH_Interval>
    {
        public Param_Interval() : base(new GH_InstanceDescription("Domain", "Dom", "Contains a collection of numeric domains", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("63c24ed8-1130-4499-9892-167d700daaae");
    }

    public class Param_Point : GH_PersistentParam<GH_Point>
    {
        public Param_Point() : base(new GH_InstanceDescription("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry"))
        {
        }

        public override Guid ComponentGuid => new Guid("3559912b-d2d9-4041-8b9b-1d75f477760b");
    }

    public class Param_Vector : GH_PersistentParam<GH_Vector>
    {
        public Param_Vector() : base(new GH_InstanceDescription("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Params", "Geometry"))
        {
        }

        public override Guid ComponentGuid => new Guid("a89bb5ba-839e-41c4-9ad8-b2c90fce820e");
    }

    public class Param_Mesh : GH_PersistentParam<GH_Mesh>
    {
        public Param_Mesh() : base(new GH_InstanceDescription("Mesh", "M", "Contains a collection of polygon meshes", "Params", "Geometry"))
        {
        }

        public override Guid ComponentGuid => new Guid("2b844576-2ce3-484b-a788-97a35f732391");
    }

    public class Param_Curve : GH_PersistentParam<GH_Curve>
    {
        public Param_Curve() : base(new GH_InstanceDescription("Curve", "Crv", "Contains a collection of curves", "Params", "Geometry"))
        {
        }

        public override Guid ComponentGuid => new Guid("fde4a97d-f03b-4108-b103-c4d7964fe3f2");
    }

    public class Param_Transform : GH_PersistentParam<GH_Transform>
    {
        public Param_Transform() : base(new GH_InstanceDescription("Transform", "X", "Contains a collection of transformations", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("e121e6b5-edf9-46e3-861f-aa39b595ad61");
    }

    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base(new GH_InstanceDescription("Data", "D", "Contains a collection of generic data", "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid => new Guid("3e6040d9-e1c8-4976-aba7-bb81dfb933e9");
    }
}
