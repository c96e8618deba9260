/*
 * Generic base for hidden filter components over a result type T: the name, nickname, description,
 * icon key and component GUID all come from attributes read from T by reflection. For example, a
 * TypeInfo Name of "Beam" gives the component name "Filter Beam".
 */
using Cyclops.GH.Helpers;
using Cyclops.Helpers;
using Cyclops.Objects.Result;
using Cyclops.Properties;
using Grasshopper.Kernel;
using System.Drawing;
using System.Reflection;
using FilterAttribute = Cyclops.Attributes.FilterAttribute;
using TypeInfoAttribute = Cyclops.Attributes.TypeInfoAttribute;

namespace Cyclops.GH.Components.Templates
{    
    public abstract class GeneratedFilterResults<T> : CyclopsComponent where T : ICyclopsResult
    {
        /// <summary>
        /// Read once for each closed generic type; if T lacks either attribute, the field is null
        /// and the constructor or ComponentGuid throws when it is dereferenced.
        /// </summary>
        protected static TypeInfoAttribute typeInfoAttribute = typeof(T).GetTypeInfo().GetCustomAttribute<TypeInfoAttribute>();
        protected static FilterAttribute filterAttribute = typeof(T).GetTypeInfo().GetCustomAttribute<FilterAttribute>();
        
        protected GeneratedFilterResults() : base
        (
            $"Filter {typeInfoAttribute.Name}",
            $"F{typeInfoAttribute.NickName}",
            $"Exposes the properties of {typeInfoAttribute.Name}",
            "Cyclops",
            "6. Utility"
        )
        {
            
        }

        protected override Bitmap Icon => ResourceHelpers.GetResource($"{Resources.PrefixFilterIcon}{typeof(T).Name}");

        public override System.Guid ComponentGuid => filterAttribute.Guid;

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
