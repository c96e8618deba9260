using System.Collections.Generic;

namespace Cyclops.GH.Load
{
    /// <summary>
    /// The methods of a Cyclops type that its method-based component can become, keyed by method guid or name.
    /// </summary>
    public class CyclopsGhTypeInfo
    {
        public readonly Dictionary<string, CyclopsGhMethodInfo> Methods = new Dictionary<string, CyclopsGhMethodInfo>();
        public readonly Dictionary<string, CyclopsGhMethodInfo> ObsoleteMethods = new Dictionary<string, CyclopsGhMethodInfo>();
    }
}
