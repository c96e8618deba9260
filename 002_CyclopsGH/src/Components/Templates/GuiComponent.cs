/*
 * Generic base for GUI components whose name, nickname, description, subcategory, GUID and
 * exposure come from attributes on T, with the category fixed to Cyclops.
 */
using System;
using System.Reflection;
using Cyclops.GH.Helpers;
using Cyclops.Helpers;
using Grasshopper.Kernel;
using Cyclops.Attributes;
using Component = Cyclops.Attributes.ComponentAttribute;

namespace Cyclops.GH.Components.Templates
{
    public abstract class GuiComponent<T> : CyclopsComponent
    {
        
        private static readonly BaseInfoAttribute _infoAttribute = typeof(T).GetTypeInfo().GetCustomAttribute<TypeInfoAttribute>(false);
        private static readonly Component _componentAttribute = typeof(T).GetTypeInfo().GetCustomAttribute<Component>(false);

        protected GuiComponent() : base(new GH_InstanceDescription(_infoAttribute.Name, _infoAttribute.NickName, _infoAttribute.Description, "Cyclops", _componentAttribute.SubCategory))
        {
        }

        public override Guid ComponentGuid => _componentAttribute.Guid;
        /// <summary>
        /// The attribute's exposure value is cast directly to GH_Exposure, so it must use the same
        /// numeric values.
        /// </summary>
        public override GH_Exposure Exposure => (GH_Exposure)_componentAttribute.Exposure;

        /// <summary>
        /// Uses T's type name, not the space-stripped component name, for the icon and
        /// documentation lookup.
        /// </summary>
        protected override string URLName => typeof(T).Name;
    }
}
