/*
 * Base for result-filter components that show a button under the component body. Each subclass
 * implements Button_DoClick, which is expected to call UpdatePropertyDropdown. That method either
 * replaces the GeneratedPropertyNames lists already feeding an input or creates, places and wires
 * a new one. Before each solve, the button label switches between "Add" and "Update" depending on
 * whether such a list already feeds input 1.
 */
using Cyclops.Attributes;
using Cyclops.Objects.Result;
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Cyclops.GH.Components.Templates {
    public abstract class ButtonFilterResults<T>: GeneratedFilterResults<T> where T : ICyclopsResult {
        /// <summary>
        /// Keys must match the dropdownName given to UpdatePropertyDropdown; any other name throws
        /// KeyNotFoundException when the description is looked up.
        /// </summary>
        private readonly Dictionary<string, string> _descriptions = new Dictionary<string, string> {
            {"Material Name", "A list of Material Names which can be used to filter the analysis results."},
            {"Geometry Group Name", "A list of Geometry Group Names which can be used to filter the analysis results."}
        };
        protected ButtonFilterResults() {
            Description = $"Exposes the properties of {typeInfoAttribute.Name} with optional filters. Use the button on this component to either add one or " +
                          $"more Name lists to filter the analysis result parameter or update existing Name list inputs. The added/updated Name list component will contain the available Names to filter the results.";
        }
        /// <summary>
        /// BeforeSolveInstance casts Attributes to ComponentButtonAttributes, so it relies on these
        /// attributes being installed here, with clicks routed to the subclass handler.
        /// </summary>
        public override void CreateAttributes() {
            var buttonAttributes = new ComponentButtonAttributes(this);
            buttonAttributes.MouseDownHandler += Button_DoClick;
            buttonAttributes.ButtonText = "Add";
            m_attributes = buttonAttributes;
        }
        protected override void BeforeSolveInstance() {
            ((ComponentButtonAttributes)Attributes).ButtonText = Params.Input[1].Sources.Any(x => x is GeneratedPropertyNames) ? "Update" : "Add";
            base.BeforeSolveInstance();
        }
        public abstract void Button_DoClick(object sender, EventArgs e);
        public void UpdatePropertyDropdown(GeneratedPropertyNames[] sources, List<string> properties, int inputIndex, string dropdownName) {
            var doc = Instances.ActiveCanvas.Document;

            // Existing lists are rebuilt with the new names rather than edited in place, each
            // keeping its position and downstream connections.
            if (sources.Any()) {
                foreach (var source in sources) {
                    var replacement = new GeneratedPropertyNames(properties) {
                        Name = dropdownName,
                        NickName = dropdownName,
                        Description = _descriptions[dropdownName],
                    };
                    // Re-selects the previously chosen item by name so that an update keeps the
                    // user's choice.
                    if (source.SelectedItem is not null)
                        replacement.SelectItem(source.SelectedItem.Name);
                    // Every recipient of the old list gets the replacement as a source before the
                    // old list is removed from the document.
                    foreach (var recipient in source.Recipients) {
                        recipient.AddSource(replacement);
                    }
                    replacement.Attributes.Pivot = source.Attributes.Pivot;
                    Instances.ActiveCanvas.Document.RemoveObject(source.Attributes, false);
                    doc.AddObject(replacement, false);
                    replacement.ExpireSolution(true);
                }
                // Returning here means an update never adds an extra list next to the replaced
                // ones.
                return;
            }
            var prop = new GeneratedPropertyNames(properties) {
                Name = dropdownName,
                NickName = dropdownName,
                Description = _descriptions[dropdownName],
            };
            // Places the new list to the left of this component with a 10-unit gap, aligned with
            // the target input; for example, a component left edge of 200 and a list width of 120
            // give X = 70.
            prop.Attributes.Pivot = new PointF(
                    Attributes.DocObject.Attributes.Bounds.Left - prop.Attributes.Bounds.Width - 10,
                    Params.Input[inputIndex].Attributes.Bounds.Y - 1
            );
            Params.Input[inputIndex].AddSource(prop);
            doc.AddObject(prop, false);
            prop.ExpireSolution(true);
        }
    }
}
