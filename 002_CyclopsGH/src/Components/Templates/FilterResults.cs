/*
 * Placeholder component that replaces itself with a type-specific GeneratedFilterResults
 * component. A constructor is registered for each result type name. The replacement happens either
 * when a type is picked in the right-click menu or, after a solve, for the type of the first
 * connected result. GenerateComponent builds the registered component at the same position,
 * connects the same sources to its first input, adds it to the document and removes this
 * component.
 */
using Cyclops.GH.Helpers;
using Cyclops.GH.Parameters;
using Cyclops.Helpers;
using Cyclops.Objects.Result;
using Cyclops.Properties;
using Eto.Forms;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;

namespace Cyclops.GH.Components.Templates {
    public class FilterResults : CyclopsComponent {
        /// <summary>
        /// Keys are short type names, so two result types with the same name in different
        /// namespaces share one entry and the later registration wins.
        /// </summary>
        private static readonly Dictionary<string, Func<CyclopsComponent>> _resultTypeRegistry = new Dictionary<string, Func<CyclopsComponent>>();
        public static void RegisterResultType<T>(Func<GeneratedFilterResults<T>> constructor) where T : ICyclopsResult {
            _resultTypeRegistry[typeof(T).Name] = constructor;
        }
        public FilterResults()
          : base("Filter Results", "FR",
              "Filter results from an analysis. Input the analysis results you want to filter or right click and choose the result Type and the correct filter component will be generated.",
              "Cyclops", "Utility") { }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        
        public override Guid ComponentGuid => new Guid("f84b18c9-63e7-4609-9f82-e27e991e421b");
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter("Result", "R", "Results from a Cyclops analysis.", GH_ParamAccess.list);
        }
        /// <summary>
        /// There are no outputs, because this component only exists until it is replaced.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        /// <summary>
        /// Rebuilds the whole menu so that the registered result types appear between the standard
        /// items, each item using the icon resource named by the prefix plus the key.
        /// </summary>
        public override bool AppendMenuItems(ToolStripDropDown menu) {
            Menu_AppendObjectNameEx(menu);
            Menu_AppendEnableItem(menu);
            Menu_AppendSeparator(menu);

            foreach (string key in _resultTypeRegistry.Keys) {
                Menu_AppendItem(menu, key, Menu_DoClick, ResourceHelpers.GetResource(Resources.PrefixFilter16Icon + key));
            }
            base.AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);

            Menu_AppendObjectHelp(menu);
            return true;
        }
        private void Menu_DoClick(Object sender, EventArgs e) {
            if (!(sender is ToolStripMenuItem item)) return;
            // The item's accessibility name carries the item text, which is the registry key.
            if (item.AccessibilityObject.Name != null) GenerateComponent(item.AccessibilityObject.Name);
        }
        protected override void SolveInstance(IGH_DataAccess da) {
            var results = new List<ICyclopsResult>();

            // An empty list counts as a failure, so results[0] below always exists.
            if (!da.GetDataList(0, results) || results.Count == 0) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter R failed to collect data");
                return;
            }
            // The document takes no changes while it solves: the component swaps itself once the solution ends.
            OnPingDocument().ScheduleSolution(1, doc => GenerateComponent(results[0].GetType().Name));
        }
        private void GenerateComponent(string typeName) {
            GH_Document doc = Instances.ActiveCanvas.Document;
            GH_Component component = null;

            // Unregistered names throw ArgumentException; from SolveInstance this happens for any
            // result whose runtime type name was not registered.
            if (_resultTypeRegistry.ContainsKey(typeName)) component = _resultTypeRegistry[typeName]();
            else throw new ArgumentException($"Result filter for {typeName} is not registered.");

            component.Attributes.Pivot = Attributes.Pivot;
            // Copy inputs
            foreach (var source in Params.Input[0].Sources) {
                component.Params.Input[0].AddSource(source);
            }
            doc.AddObject(component, false);
            doc.RemoveObject(this, false);
            // Expiring the replacement makes it solve straight away with the copied inputs.
            component.ExpireSolution(true);
        }
    }
}
