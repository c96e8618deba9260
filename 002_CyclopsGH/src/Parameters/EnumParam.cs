/*
 * Text parameter that lets the user pick one name of enum T from its context menu, or generate an
 * EnumComponent to feed it. The static constructor records the PropertyInfoAttribute of each enum
 * name when it has a description. Menu items are built from those names and use the descriptions
 * as tooltips. Choices are stored as the name string in persistent data and can only be made while
 * nothing is wired in.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cyclops.Attributes;
using Cyclops.GH.Components.Templates;
using Cyclops.Helpers;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Cyclops.GH.Parameters
{
    public class EnumParam<T> : Param_String, IEnumParam where T : Enum
    {
        public static readonly Dictionary<string, PropertyInfoAttribute> PropertyInfoAttributes;
        public static readonly TypeInfoAttribute TypeInfoAttribute;

        static EnumParam()
        {
            // Runs once per closed T; names with no attribute or no Description map to null.
            PropertyInfoAttributes = new Dictionary<string, PropertyInfoAttribute>();
            TypeInfoAttribute = typeof(T).GetCustomAttribute<TypeInfoAttribute>(false);
            var names = Enum.GetNames(typeof(T));
            foreach (var name in names)
            {
                var member = typeof(T).GetMember(name)[0];
                var attribute = member.GetCustomAttribute<PropertyInfoAttribute>(false);
                if (attribute is { Description: not null })
                    PropertyInfoAttributes.Add(name, attribute);
                else
                    PropertyInfoAttributes.Add(name, null);
            }
        }

        /// <summary>
        /// The same fixed ComponentGuid is used for every T.
        /// </summary>
        public override Guid ComponentGuid => new Guid("FD4C5A81-6588-4198-BE68-9512BF7C5D9A");

        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendWireDisplay(menu);
            Menu_AppendDisconnectWires(menu);
            Menu_AppendPrincipalParameter(menu);
            Menu_AppendReverseParameter(menu);
            Menu_AppendFlattenParameter(menu);
            Menu_AppendGraftParameter(menu);
            Menu_AppendSimplifyParameter(menu);
            Menu_AppendSeparator(menu);
            foreach (var option in PropertyInfoAttributes.Keys)
            {
                var item = new System.Windows.Forms.ToolStripMenuItem(option);
                item.Click += Menu_DoClick_SelectValue;
                var attribute = PropertyInfoAttributes[option];
                if (attribute is { Description: not null }) item.ToolTipText = attribute.Description;
                // With no wires, the item matching the first persistent value is ticked; with
                // wires, every option is disabled.
                if (SourceCount == 0)
                {
                    var current = PersistentData.get_FirstItem(false);
                    if (current != null && current.Value == option) item.Checked = true;
                }
                else
                {
                    item.Enabled = false;
                }

                menu.Items.Add(item);
            }

            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Generate missing input", Menu_DoClick_GenerateInput,
                ResourceHelpers.GetResource("Enum_16"));
        }

        private void Menu_DoClick_SelectValue(object sender, EventArgs e)
        {
            if (SourceCount == 0)
            {
                var selection = ((System.Windows.Forms.ToolStripMenuItem)sender).Text;
                var old = PersistentData.get_FirstItem(false);
                // Selecting the current name again does nothing, which avoids a needless
                // recompute.
                if (old != null && old.Value == selection) return;
                PersistentData.Clear();
                // The enum name itself is stored as the string value.
                SetPersistentData(selection);
                ExpireSolution(true);
            }
        }

        private void Menu_DoClick_GenerateInput(object sender, EventArgs e)
        {
            GenerateInput();
        }

        public void GenerateInput()
        {
            var doc = Instances.ActiveCanvas.Document;
            // Does nothing once any source is wired, so repeated calls never stack components.
            if (SourceCount != 0) return;
            var input = new EnumComponent(typeof(T));
            AddSource(input);
            doc.AddObject(input, false);
            // Places the new component to the left: with a left edge of 500 and a component width
            // of 80, x = 500 - 80 - 100 = 320; y sits 1 unit above this parameter's top.
            input.Attributes.Pivot = new System.Drawing.PointF(
                Attributes.DocObject.Attributes.Bounds.Left - input.Attributes.Bounds.Width - 100,
                Attributes.Bounds.Y - 1);
            // Expired with recompute so it solves after being added.
            input.ExpireSolution(true);
        }
    }
}
