using System;

using Cyclops.Native;
using Cyclops.Attributes;
using Cyclops.Objects.Generic;

namespace Cyclops.Objects;

/// <summary>
///     The base scene class from which all cyclops scenes are derived.
/// </summary>
public class BaseScene : IDisposable, ICyclopsData
{
    /// <summary>
    /// Set by either Dispose path so later calls, including the finalizer, do nothing.
    /// </summary>
    private bool _disposed;
    public readonly string Name;
    /// <summary>
    /// A new GUID per instance, so two scenes with the same Name still get different Ids.
    /// </summary>
    public readonly string Id = Guid.NewGuid().ToString();

    public BaseScene(string name)
    {
        Name = name;
    }

    /// <summary>
    ///     Dispose this scene.
    /// </summary>
    public virtual void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    ///     Dispose this scene using the core.
    /// </summary>
    public void Dispose(CoreEdit core)
    {
        if (_disposed) return;

        // Uses the caller's edit instead of opening its own CoreEdit.
        core.RemoveScene(this);

        _disposed = true;
    }

    ~BaseScene()
    {
        Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed) return;

        // Removal is skipped when the core is not started, but the scene is still marked disposed.
        if (Core.Started)
        {
            using var edit = new CoreEdit();
            edit.RemoveScene(this);
        }

        _disposed = true;
    }
}
