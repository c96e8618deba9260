using System;
using System.Linq;
using System.Collections.Generic;

using Cyclops.Native;

namespace Cyclops.Objects;

/// <summary>
///     A cyclops scene object.
/// </summary>
[Attributes.TypeInfo("Scene", "S", "Scene containing scene objects i.e. geometry groups, lights and materials.")]
[Attributes.Param("36A0B126-9B4F-4C12-AC7B-E35667523A7D")]
[Attributes.Component("a503a211-bd61-4951-9711-542b9db87ac2", "    Manage", Attributes.Exposure.Secondary, "")]
public class Scene : BaseScene
{
    private bool _disposed;

    public static readonly SortedDictionary<string, Scene> ActiveScenes = new();

    /// <summary>
    ///     Get the name of the first active scene that is valid for the given pipeline.
    /// </summary>
    /// <param name="pipelineName">Name of the pipeline.</param>
    /// <param name="core">The Cyclops core.</param>
    public static string FirstValidSceneName(string pipelineName, CoreEdit core)
    {
        try
        {
            return ActiveScenes.First(x => core.SceneIsValidNoThrow(pipelineName, x.Value)).Key;
        }
        catch (InvalidOperationException)
        {
            throw new IndexOutOfRangeException("There is no valid Cyclops scene set up for this process.");
        }
    }

    /// <summary>
    ///     Initialize a cyclops scene.
    /// </summary>
    /// <param name="name">Name of the scene.</param>
    public Scene(string name) : base(name)
    {
        if (ActiveScenes.ContainsKey(name))
            throw new ArgumentException("A scene with the name \"" + name +
                                        "\" already exists. Please give this scene a unique name.");

        ActiveScenes.Add(name, this);

        SceneChange?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    ///     Dispose this scene.
    /// </summary>
    public override void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~Scene()
    {
        Dispose(false);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (_disposed) return;

        if (disposing)
        {
            ActiveScenes.Remove(Name);

            SceneChange?.Invoke(this, EventArgs.Empty);
        }

        _disposed = true;
    }

    /// <summary>
    ///     Activate a cyclops scene.
    /// </summary>
    /// <param name="core">The Cyclops core.</param>
    /// <param name="scene">The scene name to activate.</param>
    /// <param name="sceneObjects">The scene objects to add to the scene.</param>
    /// <exception cref="CyclopsWarningException"></exception>
    public static void ActivateAndUpdateScene(CoreEdit core, Scene scene, List<SceneObject> sceneObjects)
    {
        // test scene from defined scenes
        if (scene == null)
        {
            // if no scene and no objects
            if (sceneObjects.Count == 0)
                throw new CyclopsWarningException("Please input a scene or scene objects to run this analysis.");

            // if no scene but objects, use temporary scene
            core.ActivateTemporaryScene();
        }
            // otherwise activate
        else
            core.ActivateScene(scene);

        if (sceneObjects.Any(x => x == null))
            throw new ArgumentNullException(nameof(sceneObjects), "sceneObjects cannot contain nulls.");

        // add scene objects if necessary
        foreach (var sceneObject in sceneObjects)
            sceneObject.AddToScene(core);

        // changes will be committed in the processes
    }


    public override string ToString()
    {
        return "Scene (Name:\"" + Name + "\")";
    }

    public static event EventHandler SceneChange;
}
