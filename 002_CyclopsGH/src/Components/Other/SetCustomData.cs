/*
 * Outputs a copy of an incoming Cyclops object with one custom data entry set: a key name, a list
 * of values and an optional description. If the name or the value list cannot be read, the input
 * object is passed through unchanged and a warning is raised. Otherwise the entry is written to
 * the object returned by ShallowCopy rather than to the input instance.
 */
using Cyclops.GH.Components.Templates;
using Cyclops.GH.Parameters;
using Cyclops.Objects.Generic;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;

namespace Cyclops.GH.Components.Other {
    public class SetCustomData : CyclopsComponent {
        public SetCustomData()
          : base("Set Custom Data", "SCD",
              "Add custom data to a Cyclops Object.",
              "Cyclops", "Utility") {
        }
        public override GH_Exposure Exposure {
            get { return GH_Exposure.secondary; }
        }
        public override Guid ComponentGuid {
            get { return new Guid("6862af61-a4ae-40e2-8410-47ce6e394594"); }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            // Input 0 is the only required input, and an empty one ends the solve without any
            // output.
            pManager.AddParameter(new CyclopsPersistentParam<CyclopsObject>());
            pManager.AddTextParameter("Name", "N", "Name of the key to add to the custom data.", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddTextParameter("Description", "D", "A description of what this custom data key contains. " +
                "If empty or white space is provided then any potential existing description will be used.", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddGenericParameter("Value", "V", "Value to add to the custom data.", GH_ParamAccess.list);
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddParameter(new CyclopsParam<CyclopsObject>());
        }
        protected override void SolveInstance(IGH_DataAccess da) {
            CyclopsObject input = null;
            if (!da.GetData(0, ref input)) return;

            string name = "";
            var value = new List<object>();
            // Because || short-circuits, the value list is only read when a name was found, and
            // either read failing sends the object down the pass-through path.
            if (!da.GetData(1, ref name) || !da.GetDataList(3, value)) {
                da.SetData(0, input);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Missing custom data name or value. Original input object is passed through.");
                return;
            }
            string desc = "";
            // The return value is ignored, so a missing description leaves desc as an empty string
            // instead of stopping the solve.
            da.GetData(2, ref desc);

            CyclopsObject copy = input.ShallowCopy();
            copy.SetCustomData(name, value, desc);
            da.SetData(0, copy);
        }
    }
}
