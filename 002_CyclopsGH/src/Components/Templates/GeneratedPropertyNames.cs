/*
 * Hidden value list of names, built either from the public properties of an object or from a plain
 * list of strings. Property entries keep the real property name as the value, take their label and
 * description from PropertyInfoAttribute when it is present, and record a readable type name. For
 * Cyclops objects, the custom data keys are added after the properties. The items are saved as
 * JSON and restored on read, so a list built from an object survives reopening the file without
 * that object.
 */
using Cyclops.Attributes;
using Cyclops.Serialization;
using Cyclops.Objects.Generic;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Cyclops.GH.Components.Templates {
    public class GeneratedPropertyNames : CyclopsValueList {
        public GeneratedPropertyNames(object objectIn) {
            var propertyListItems = objectIn.GetType()
                .GetProperties()
                .Select(prop => new { prop, attribute = prop.GetCustomAttribute<PropertyInfoAttribute>(false) })
                .Select(x => {
                    // The value is always the real property name, and the attribute only changes
                    // the displayed name and description.
                    if (x.attribute is null) return new ListValue { Name = x.prop.Name, Value = x.prop.Name, ValueType = CSharpName(x.prop.PropertyType) };
                    return new ListValue { Name = x.attribute.Name, Description = x.attribute.Description, Value = x.prop.Name, ValueType = CSharpName(x.prop.PropertyType) };
                })
                .ToList();
            if (objectIn is CyclopsObject cyclopsObject) {
                // Each custom data key is both name and value, and its type name comes from the
                // runtime type of the stored value.
                propertyListItems.AddRange(cyclopsObject.GetCustomDataKeys().Select(name => new ListValue {
                    Name = name,
                    Value = name,
                    ValueType = CSharpName(cyclopsObject.GetCustomData(name, out string desc).GetType()),
                    Description = desc
                }));
            }
            Initiate();
            SetValueList(propertyListItems);
        }
        public GeneratedPropertyNames(List<string> ids) {
            // The strings become both name and value with no description or type.
            var listItems = ids.Select(x => new ListValue {Name = x, Value = x});
            Initiate();
            SetValueList(listItems);
        }
        /// <summary>
        /// Used when Grasshopper recreates the object, for example from a file; Read then restores
        /// the items.
        /// </summary>
        public GeneratedPropertyNames() {
            Initiate();
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid(@"CD79DB54-21A6-42A4-BAF7-45F6663FE1BF");
        /// <summary>
        /// Produces C#-style generic names from CLR names by cutting the backtick arity and
        /// recursing into arguments; e.g. Dictionary`2 of string and List&lt;int&gt; gives
        /// "Dictionary&lt;String, List&lt;Int32&gt;&gt;".
        /// </summary>
        public static string CSharpName(Type type) {
            string name = type.Name;
            if (!type.IsGenericType) return name;
            var sb = new StringBuilder();
            sb.Append(name.Substring(0, name.IndexOf('`')));
            sb.Append('<');
            sb.Append(string.Join(", ", type.GetGenericArguments()
                .Select(CSharpName)));
            sb.Append('>');
            return sb.ToString();
        }
        private void Initiate() {
            Name = "Properties";
            NickName = Name;
            Description = "A list of object property names.";
            Category = "Cyclops";
            SubCategory = "6. Utility";
            CreateAttributes();
        }
        public override bool Write(GH_IWriter writer) {
            // An empty list writes no entry, and Read then leaves the list as it is.
            if (ListItems.Values.Any()) {
                writer.SetString("GeneratedPropertyComponent", Serialization.Serialization.Serialize(ListItems.Values.ToList()));
            }
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader) {
            string json = null;
            reader.TryGetString("GeneratedPropertyComponent", ref json);
            // A missing or blank entry keeps whatever list the constructor set.
            if (!string.IsNullOrWhiteSpace(json)) {
                SetValueList(Serialization.Serialization.Deserialize<List<ListValue>>(json));
            }
            return base.Read(reader);
        }

        /// <summary>
        /// Overriding with an empty body removes any extra menu items the base value list would
        /// add.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {}
    }
}
