/*
 * Base for objects that a CoreEdit places into a scene. Each subclass must add and remove itself,
 * report its own validity and define tolerance-based equality.
 */
using System;

using Cyclops.Attributes;
using Cyclops.Interface;
using Cyclops.Objects.Generic;
using Cyclops.Native;

namespace Cyclops.Objects;

/// <summary>
///     Abstract scene object.
/// </summary>
[TypeInfo("Scene Object", "O",
    "Objects that can be added to the scene. This can be either materials, lights or geometry groups.")]
[Param("41DA0D6C-8A63-4359-87EA-BB1A66215A2C")]
public abstract class SceneObject : CyclopsObject, IIsValid, IEpsilonEquatable<SceneObject>
{
    /// <summary>
    ///     Abstract add to scene method.
    /// </summary>
    /// <param name="core">The Cyclops core.</param>
    public abstract void AddToScene(CoreEdit core);

    public abstract bool RemoveFromScene(CoreEdit core);

    /// <summary>
    /// Arguments that are not scene objects become null before they reach the abstract overload, so
    /// each override must handle a null other.
    /// </summary>
    public bool EpsilonEquals(object other, double epsilon) => EpsilonEquals(other as SceneObject, epsilon);
    public abstract bool EpsilonEquals(SceneObject other, double epsilon);

    public override string ToString()
    {
        return nameof(SceneObject);
    }

    public abstract bool IsValid(out Exception exception);
}
