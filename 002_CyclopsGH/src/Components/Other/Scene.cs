/*
 * Creates one Cyclops scene per solve from a name input and owns the scenes it outputs. Each new
 * solve and removal from the document first disposes them. Each solve finishes by queueing a view
 * redraw.
 */
using System.Collections.Generic;
using Cyclops.Rhino3d;
using Grasshopper.Kernel;
using Cyclops.GH.Components.Templates;
using Cyclops.GH.Parameters;

namespace Cyclops.GH.Components.Other
{
    public class Scene :
        GuiComponent<Cyclops.Objects.Scene>
    {
        /// <summary>
        /// Scenes handed out by the current solution; disposed before the next solve and on
        /// removal, so downstream objects hold them only until then.
        /// </summary>
        private readonly List<Cyclops.Objects.Scene>
            _outputScenes = new List<Cyclops.Objects.Scene>();

        public Scene()
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Unique scene name.", GH_ParamAccess.item,
                "Default Scene");
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new CyclopsParam<Cyclops.Objects.Scene>());
        }

        /// <summary>
        /// Disposes the previous run's scenes before SolveInstance creates new ones.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();

            _outputScenes.ForEach(x => x.Dispose());
            _outputScenes.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var name = "";
            if (!da.GetData(0, ref name))
                return;

            // Each iteration creates its own scene, and names are not checked for duplicates here.
            var scene = new Cyclops.Objects.Scene(name);
            da.SetData(0, scene);
            _outputScenes.Add(scene);
        }

        /// <summary>
        /// Queues a redraw once per whole solution rather than once per iteration.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            ViewEvent.QueRedraw();
        }

        /// <summary>
        /// After disposing the scenes, queues a redraw and then redraws so the view stops showing
        /// them.
        /// </summary>
        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);

            _outputScenes.ForEach(x => x.Dispose());
            _outputScenes.Clear();

            ViewEvent.QueRedraw();
            ViewEvent.Redraw();
        }
    }
}
