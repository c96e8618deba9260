/*
 * Value-list component that turns into a picker for one registered enum type. RegisterEnumType
 * fills two static maps, one keyed by display name and one keyed by type, and these must be filled
 * before a typed constructor, the menu or a file read uses them. An untransformed instance lists
 * the registered names in its right-click menu, and picking one calls TransformComponent to fill
 * the list with the enum's members. The chosen name is saved with the document and triggers the
 * same transformation on read.
 */
using Cyclops.Attributes;
using Cyclops.Helpers;
using Cyclops.Objects.Generic;
using Cyclops.Serialization;
using Cyclops.GH.Parameters;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Cyclops.GH.Helpers;

namespace Cyclops.GH.Components.Templates {
    public sealed class EnumComponent : CyclopsValueList {
        private static readonly Dictionary<string, Type> _enumTypeRegistry = new Dictionary<string, Type>();
        /// <summary>
        /// For each enum type, this holds its type attribute and a map from member name to that
        /// member's attribute, which may be null.
        /// </summary>
        private static readonly Dictionary<Type, (TypeInfoAttribute, Dictionary<string, PropertyInfoAttribute>)> _enumTypeProperties = new Dictionary<Type, (TypeInfoAttribute, Dictionary<string, PropertyInfoAttribute>)>();
        /// <summary>
        /// Null until a type is chosen; TransformComponent sets it once and ignores later calls.
        /// </summary>
        private string _enumName;
        public static void RegisterEnumType<T>() where T : Enum {
            // The name map overwrites duplicates, but Add on the type map throws if the same enum
            // type is registered twice.
            _enumTypeRegistry[EnumParam<T>.TypeInfoAttribute.Name] = typeof(T);
            _enumTypeProperties.Add(typeof(T), (EnumParam<T>.TypeInfoAttribute, EnumParam<T>.PropertyInfoAttributes));
        }
        public EnumComponent() {
            Name = "Cyclops Enum";
            NickName = "Cyclops Enum";
            Description = "Create a Cyclops enum. You can choose the enum type by right-clicking on this component.";
            Category = "Cyclops";
            SubCategory = "Utility";
            // The list is emptied so that nothing can be picked until an enum type is chosen.
            CreateAttributes();

            // Clear any values from the base class.
            ListItems.Clear();
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Right-click this component to choose the enum type.");
        }
        /// <summary>
        /// Only registered types are accepted; others throw ArgumentException.
        /// </summary>
        public EnumComponent(Type enumType) {
            if (_enumTypeProperties.ContainsKey(enumType)) {
                TransformComponent(enumType);
                return;
            }
            throw new ArgumentException(enumType.Name + " is not a registered enum.");
        }
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid => new Guid("b4e6baaa-a7de-43e0-93aa-ab6511ffc75b");
        /// <summary>
        /// Appends additional menu option to the component's right-click dropdown.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {
            // This is the base component being instantiated and not a generated enum - add the enum types to the right-click menu for the user to select.
            if (_enumName != null) return;
            // Each registered name becomes a menu item whose AccessibleName carries the key that
            // Menu_DoClick looks up.
            foreach (string key in _enumTypeRegistry.Keys) {
                var item = new ToolStripMenuItem(key) { AccessibleName = key };
                item.Click += Menu_DoClick;
                string desc = _enumTypeProperties[_enumTypeRegistry[key]].Item1.Description;
                // The tooltip is set only when the enum type has a description.
                if (desc is not null) item.ToolTipText = desc;
                menu.Items.Add(item);
            }
        }
        private void Menu_DoClick(Object sender, EventArgs e) {
            if (!(sender is ToolStripMenuItem item)) return;
            TransformComponent(_enumTypeRegistry[item.AccessibilityObject.Name]);
        }
        
        private void TransformComponent(Type enumType) {
            if (_enumName != null) return; // Already transformed

            var attribute = _enumTypeProperties[enumType].Item1;
            _enumName = attribute.Name;
            Description = attribute.Description;
            Name = attribute.Name;
            NickName = attribute.Name;
            var listItems = new List<ListValue>();
            // The member name is always the value, and the attribute only supplies the label and
            // description; e.g. member "Steel" with attribute name "Structural Steel" lists as
            // "Structural Steel" with value "Steel".
            foreach (var prop in _enumTypeProperties[enumType].Item2) {
                if (prop.Value is not null) {
                    listItems.Add(new ListValue {
                        Name = prop.Value.Name, 
                        Value = prop.Key,
                        Description = prop.Value.Description
                    });
                }
                else {
                    listItems.Add(new ListValue { Name = prop.Key, Value = prop.Key });
                }
            }
            SetValueList(listItems);
            // Expiring the solution makes the component recompute with its new list.
            ExpireSolution(true);
        }
        public override bool Write(GH_IWriter writer) {
            // Only transformed components store the enum name; the base class writes the rest.
            if (_enumName != null) writer.SetString("CyclopsEnumComponent", _enumName);
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader) {
            string name = null;
            reader.TryGetString("CyclopsEnumComponent", ref name);
            // The stored name must be registered or the lookup throws, and the transformation runs
            // before base.Read.
            if (name != null) TransformComponent(_enumTypeRegistry[name]);
            return base.Read(reader);
        }
    }
}
