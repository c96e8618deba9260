/*
 * Models a sample location as a position paired with a direction that is checked and normalized on
 * every assignment. Both constructors and the random factories go through the property setters, so
 * a rejected direction makes construction throw. Exact Equals and GetHashCode compare both fields,
 * and EpsilonEquals compares them within a tolerance.
 */
using System;
using System.Collections.Generic;

using Cyclops.Attributes;
using Cyclops.Interface;
using Cyclops.Objects.Generic;
using Cyclops.Objects.Geometry;

namespace Cyclops.Objects.Sampling;

/// <summary>
///     An analysis point with a position and a direction.
/// </summary>
[TypeInfo("Analysis Point", "AP", "An analysis point with a position and a direction.")]
[Param("73E6A143-E58B-44DF-9910-1897EB644414")]
[Component("c3af9523-d58c-4461-848c-b26657382b91", "   Objects", Exposure.Quarternary, "AP, Sensor")]
public class AnalysisPoint : CyclopsObject, IEquatable<AnalysisPoint>, IEpsilonEquatable<AnalysisPoint>, IPreview
{
    private Point3d _position;
    /// <summary>
    /// Holds the direction as left by Normalize in the setter. Equals, EpsilonEquals and
    /// GetHashCode read this field directly.
    /// </summary>
    private Vector3d _direction;

    /// <summary>
    ///     Construct an analysis point.
    /// </summary>
    public AnalysisPoint()
    {
        // Goes through the setter, so the default point faces along the Z axis and is normalized
        // like any other direction.
        Direction = Vector3d.ZAxis;
    }

    /// <summary>
    ///     Construct an analysis point from a position and a direction.
    /// </summary>
    /// <param name="position">Position of the analysis point .</param>
    /// <param name="direction">Direction of the analysis point .</param>
    [MethodInfo("Analysis Point", "AP", "Construct an analysis point from a position and a direction.", false)]
    public AnalysisPoint(Point3d position, Vector3d direction)
    {
        Position = position;
        Direction = direction;
    }

    /// <summary>
    ///     Position of the analysis point.
    /// </summary>
    [PropertyInfo("Position", "P", "Position of the analysis point.")]
    public virtual Point3d Position
    {
        get => _position;

        set => _position = value;
    }

    /// <summary>
    ///     Direction of the analysis point.
    /// </summary>
    [PropertyInfo("Direction", "D", "Direction of the analysis point.")]
    public virtual Vector3d Direction
    {
        get => _direction;

        set
        {
            // When Normalize rejects the vector, ArgumentOutOfRangeException is raised before
            // assignment, so the previous direction stays in place.
            if (!value.Normalize())
                throw new ArgumentOutOfRangeException(nameof(value), "Direction is 0 length.");
            _direction = value;
        }
    }

    /// <summary>
    /// Anything that is not an AnalysisPoint becomes null here, and the typed overload answers null
    /// with false.
    /// </summary>
    public bool EpsilonEquals(object other, double epsilon) => EpsilonEquals(other as AnalysisPoint, epsilon);

    public bool EpsilonEquals(AnalysisPoint other, double epsilon)
    {
        return other != null
               && _position.EpsilonEquals(other._position, epsilon)
               && _direction.EpsilonEquals(other._direction, epsilon);
    }

    public bool Equals(AnalysisPoint other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return object.Equals(_position, other._position) && object.Equals(_direction, other._direction);
    }

    public static explicit operator AnalysisPoint(Point3d position)
    {
        return new AnalysisPoint(position, Vector3d.ZAxis);
    }

    public static implicit operator Point3d(AnalysisPoint a)
    {
        return a.Position;
    }

    public static implicit operator Vector3d(AnalysisPoint a)
    {
        return a.Direction;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // This needs an exact type match, so a derived instance never equals a plain
        // AnalysisPoint, even when the fields are equal.
        if (obj.GetType() != GetType()) return false;
        return Equals((AnalysisPoint)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing. Points that
            // are only epsilon-equal may still hash differently.
            return (_position.GetHashCode() * 397) ^ _direction.GetHashCode();
        }
    }

    public override string ToString()
    {
        return $"{nameof(AnalysisPoint)} (Pos:{Position}  Dir:{Direction})";
    }

    public static AnalysisPoint Random(Random random) => new(Point3d.Random(random), Vector3d.Random(random));

    /// <summary>
    /// Builds a new generator from the seed on each call, so repeated calls with the same seed
    /// start from the same generator state.
    /// </summary>
    public static AnalysisPoint Random(int seed) => Random(new Random(seed));

    public static List<AnalysisPoint> RandomList(Random random, int size)
    {
        var points = new List<AnalysisPoint>();
        // A size of zero or less skips the loop and returns an empty list. All points share the
        // one generator, so each draw continues its sequence.
        for (var i = 0; i < size; i++) points.Add(Random(random));
        return points;
    }

    public static List<AnalysisPoint> RandomList(int seed, int size) => RandomList(new Random(seed), size);
}
