/*
 * Grasshopper component that filters sunlight obstruction results and outputs their obstructed
 * hours. A button click gathers the distinct geometry group ids from the connected results and
 * hands them to the dropdown helper for the optional filter input. Solving then works in one of
 * two ways. With a filter value, the matching results are flattened into one list of hours.
 * Without one, the component outputs a tree that has one branch of hours per result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyclops.GH.Components.Templates;
using Cyclops.Objects.Result;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using ResourceHandler =Cyclops.GH.Properties.Resources;

namespace Cyclops.GH.Components.Other
{
    public class FilterSunlightObstructionResults : ButtonFilterResults<SunlightObstructionResult>
    {
        public FilterSunlightObstructionResults(){}

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R",
                "Results from a sunlight obstruction analysis.", GH_ParamAccess.list);
            pManager.AddTextParameter("Geometry Group Filter", "G",
                "Optional filter to pick out sunlight obstruction results by geometry group name.", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Obstructed Hours", "H",
                "The amount of hours that are obstructed by each geometry.", GH_ParamAccess.list);
        }

        public override void Button_DoClick(object sender, EventArgs e)
        {
            // With no incoming results there are no ids to offer, so the dropdown stays as it is.
            if (Params.Input[0].VolatileData.IsEmpty)
            {
                return;
            }
            var sourceParam = Params.Input[1];

            // Every item from every branch is cast to a sunlight obstruction result, and duplicate
            // group ids are collapsed. For example, ids A, B, A become A, B.
            var ids = Params.Input[0].VolatileData.AllData(true).Select(x =>
                    ((SunlightObstructionResult)x.ScriptVariable()).GeometryGroupId).Distinct().ToList();

            // Only sources whose runtime type is exactly GeneratedPropertyNames are kept, so
            // subclasses are excluded by the type equality check.
            var generatedPropertyNames = sourceParam.Sources.Where(x => x.GetType() == typeof(GeneratedPropertyNames))
                .Select(x => x as GeneratedPropertyNames).ToArray();

            // The ids are offered on input index 1 under the label shown.
            UpdatePropertyDropdown(generatedPropertyNames, ids, 1, "Geometry Group Name");
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var results = new List<SunlightObstructionResult>();
            // Without any collected result list, the component stops and sets no output.
            if (!da.GetDataList(0, results)) return;

            if (results.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"Input parameter {Params.Input[0].NickName} failed to collect data");
                return;
            }

            var filter = "";
            // GetData succeeds only when the optional filter input has a value, and that choice
            // selects between the flat list output and the tree output.
            if (da.GetData(1, ref filter))
            {
                // Matching is exact string equality on the geometry group id.
                results = results.Where(x => x.GeometryGroupId == filter).ToList();

                // When no result matches the filter, the output is left unset.
                if (results.Count == 0)
                {
                    return;
                }
            }
            else
            {
                // Each result gets its own branch under the input's target path. For example,
                // three results at path {0} fill branches {0;0}, {0;1} and {0;2}. The branch is
                // then fetched by insertion index i.
                var path = da.ParameterTargetPath(0);
                var hoursTree = new DataTree<double>();
                for (int i = 0; i < results.Count; i++)
                {
                    hoursTree.EnsurePath(path.AppendElement(i));
                    hoursTree.Branch(i).AddRange(results[i].ObstructionHours);
                }
                da.SetDataTree(0, hoursTree);
                return;
            }
            // On the filtered path, hours from all matching results are joined in input order into
            // one flat list.
            var hours = new List<double>();
            foreach (var result in results)
            {
                hours.AddRange(result.ObstructionHours);
            }
            da.SetDataList(0, hours);
        }
    }
}
