namespace Cyclops.GH.Properties
{
    /// <summary>
    /// Resources of the Grasshopper assembly; its icons and strings live in Cyclops.Properties.Resources of the adapter.
    /// </summary>
    public class Resources
    {
    }
}
