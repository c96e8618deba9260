namespace Cyclops.GH.Helpers;

/// <summary>
/// A Grasshopper object that records the Cyclops version it was made with.
/// </summary>
public interface IVersionedComponent
{
    /// <summary>
    /// No format is enforced on the version string.
    /// </summary>
    string Version { get; set; }
}
