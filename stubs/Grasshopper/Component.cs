// Stand-in for the Grasshopper host: components, parameters and their solution; only what Cyclops calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
    }

    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        void AddSource(IGH_Param source);
        void RemoveAllSources();
        bool AddVolatileData(GH_Path path, int index, object data);
        bool AddVolatileDataList(GH_Path path, IEnumerable list);
        bool AddVolatileDataTree(IGH_Structure tree);
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree(int index, IGH_DataTree tree);
        GH_Path ParameterTargetPath(int index);
    }

    public class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        internal GH_ComponentParamServer()
        {
        }

        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component, IGH_PreviewObject
    {
        protected GH_Component() : base(new GH_InstanceDescription())
        {
            PostConstructor();
        }

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(new GH_InstanceDescription(name, nickname, description, category, subCategory))
        {
            PostConstructor();
        }

        public GH_ComponentParamServer Params { get; private set; }
        public bool Hidden { get; set; }
        public bool IsPreviewCapable => Previews().Any();

        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var preview in Previews()) box.Union(preview.ClippingBox);
                return box;
            }
        }

        // Builds the parameters anew through RegisterInputParams / RegisterOutputParams, and the attributes.
        protected void PostConstructor()
        {
            Params = new GH_ComponentParamServer();
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
            CreateAttributes();
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        protected virtual void BeforeSolveInstance()
        {
        }

        protected virtual void AfterSolveInstance()
        {
        }

        public override void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        public override void ClearData()
        {
            base.ClearData();
            foreach (var param in Params) param.ClearData();
        }

        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (var preview in Previews()) preview.DrawViewportWires(args);
        }

        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (var preview in Previews()) preview.DrawViewportMeshes(args);
        }

        private IEnumerable<IGH_PreviewObject> Previews() => Params.Output.OfType<IGH_PreviewObject>().Where(p => !p.Hidden && p.IsPreviewCapable);

        public override bool Write(GH_IWriter writer)
        {
            for (var i = 0; i < Params.Input.Count; i++) Params.Input[i].Write(writer.CreateChunk("param_input", i));
            for (var i = 0; i < Params.Output.Count; i++) Params.Output[i].Write(writer.CreateChunk("param_output", i));
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            for (var i = 0; i < Params.Input.Count; i++)
            {
                var chunk = reader.FindChunk("param_input", i);
                if (chunk != null) Params.Input[i].Read(chunk);
            }
            for (var i = 0; i < Params.Output.Count; i++)
            {
                var chunk = reader.FindChunk("param_output", i);
                if (chunk != null) Params.Output[i].Read(chunk);
            }
            return base.Read(reader);
        }

        internal override IEnumerable<IGH_Param> InputParams() => Params.Input;

        internal override IEnumerable<IGH_Param> OutputParams() => Params.Output;

        internal override void ExpireData()
        {
            ClearRuntimeMessages();
            foreach (var param in Params.ToList()) param.ExpireSolution(false);
        }

        // Collects each input, then calls SolveInstance once per iteration: item inputs advance together,
        // a shorter one repeating its last item; list inputs get their whole list.
        internal override void Compute()
        {
            if (Locked) return;
            try
            {
                foreach (var param in Params.Input.OfType<GH_ActiveObject>()) param.CollectData();
                foreach (var param in Params.Output) param.ClearData();
                // Every branch of each input is flattened into one list, so tree structure plays
                // no part in matching: item inputs are matched over all their items and list
                // inputs get everything at once, unlike Grasshopper, which matches inputs branch
                // by branch and hands a list input one branch per solve.
                var data = Params.Input.Select(p => p.VolatileData.AllData(false).ToList()).ToArray();
                BeforeSolveInstance();
                var missing = Params.Input.Where((p, i) => !p.Optional && data[i].Count == 0).ToList();
                foreach (var param in missing) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {param.NickName} failed to collect data");
                if (missing.Count == 0)
                {
                    var iterations = 1;
                    for (var i = 0; i < data.Length; i++)
                    {
                        if (Params.Input[i].Access == GH_ParamAccess.item) iterations = Math.Max(iterations, data[i].Count);
                    }
                    var access = new DataAccess(this, data, iterations);
                    for (access.Iteration = 0; access.Iteration < iterations; access.Iteration++)
                    {
                        try
                        {
                            SolveInstance(access);
                        }
                        catch (Exception e)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                        }
                    }
                }
                AfterSolveInstance();
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
            }
        }

        internal int Register(List<IGH_Param> list, IGH_Param param)
        {
            if (param is GH_DocumentObject documentObject) documentObject.m_owner = this;
            list.Add(param);
            return list.Count - 1;
        }

        private static int Add<T>(GH_Component owner, List<IGH_Param> list, GH_PersistentParam<T> param, string name, string nickname, string description, GH_ParamAccess access, object @default)
            where T : class, IGH_Goo
        {
            param.Name = name;
            param.NickName = nickname;
            param.Description = description;
            param.Access = access;
            if (@default != null) param.SetPersistentData(@default);
            return owner.Register(list, param);
        }

        public class GH_InputParamManager
        {
            private readonly GH_Component _owner;

            internal GH_InputParamManager(GH_Component owner)
            {
                _owner = owner;
            }

            public IGH_Param this[int index] => _owner.Params.Input[index];

            public int AddParameter(IGH_Param parameter) => _owner.Register(_owner.Params.Input, parameter);

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) =>
                Add(_owner, _owner.Params.Input, new Param_Boolean(), name, nickname, description, access, @default);

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(_owner, _owner.Params.Input, new Param_GenericObject(), name, nickname, description, access, null);

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(_owner, _owner.Params.Input, new Param_String(), name, nickname, description, access, null);

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) =>
                Add(_owner, _owner.Params.Input, new Param_String(), name, nickname, description, access, @default);

            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, Interval @default) =>
                Add(_owner, _owner.Params.Input, new Param_Interval(), name, nickname, description, access, @default);

            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(_owner, _owner.Params.Input, new Param_Mesh(), name, nickname, description, access, null);
        }

        public class GH_OutputParamManager
        {
            private readonly GH_Component _owner;

            internal GH_OutputParamManager(GH_Component owner)
            {
                _owner = owner;
            }

            public int AddParameter(IGH_Param parameter) => _owner.Register(_owner.Params.Output, parameter);

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(_owner, _owner.Params.Output, new Param_GenericObject(), name, nickname, description, access, null);

            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(_owner, _owner.Params.Output, new Param_Mesh(), name, nickname, description, access, null);
        }

        private sealed class DataAccess : IGH_DataAccess
        {
            private readonly GH_Component _owner;
            private readonly List<IGH_Goo>[] _data;
            private readonly int _iterations;

            public DataAccess(GH_Component owner, List<IGH_Goo>[] data, int iterations)
            {
                _owner = owner;
                _data = data;
                _iterations = iterations;
            }

            public int Iteration;

            public bool GetData<T>(int index, ref T destination)
            {
                var items = _data[index];
                if (items.Count == 0) return false;
                var item = _owner.Params.Input[index].Access == GH_ParamAccess.item ? items[Math.Min(Iteration, items.Count - 1)] : items[0];
                if (!Convert(item, out T value)) return false;
                destination = value;
                return true;
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                var items = _data[index];
                if (list == null || items.Count == 0) return false;
                foreach (var item in items)
                {
                    if (item == null) list.Add(default);
                    else if (Convert(item, out T value)) list.Add(value);
                }
                return true;
            }

            /// <summary>
            /// Outputs are written to {0}, or to {0;Iteration} for non-item outputs when there is
            /// more than one iteration, whatever branches the inputs came from, unlike Grasshopper,
            /// where the output path follows the input branch being solved.
            /// </summary>
            public bool SetData(int index, object data) => _owner.Params.Output[index].AddVolatileDataList(ParameterTargetPath(index), new[] { data });

            public bool SetDataList(int index, IEnumerable data) => _owner.Params.Output[index].AddVolatileDataList(ParameterTargetPath(index), data);

            public bool SetDataTree(int index, IGH_DataTree tree)
            {
                if (tree == null) return false;
                tree.MergeWithParameter(_owner.Params.Output[index]);
                return true;
            }

            // One branch; list outputs of several iterations get a branch per iteration.
            public GH_Path ParameterTargetPath(int index) =>
                _iterations > 1 && _owner.Params.Output[index].Access != GH_ParamAccess.item ? new GH_Path(0, Iteration) : new GH_Path(0);

            private bool Convert<T>(IGH_Goo item, out T value)
            {
                value = default;
                if (item == null) return false;
                if (item is T same)
                {
                    value = same;
                    return true;
                }
                if (item.CastTo(out value)) return true;
                _owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid cast: {item.TypeName} to {typeof(T).Name}");
                return false;
            }
        }
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> _sources = new List<IGH_Param>();
        private readonly List<IGH_Param> _recipients = new List<IGH_Param>();

        protected GH_Param(IGH_InstanceDescription tag) : base(tag)
        {
        }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public IList<IGH_Param> Sources => _sources;
        public IList<IGH_Param> Recipients => _recipients;
        public int SourceCount => _sources.Count;
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;

        public void AddSource(IGH_Param source)
        {
            if (source == null || _sources.Contains(source)) return;
            _sources.Add(source);
            source.Recipients.Add(this);
        }

        public void RemoveAllSources()
        {
            foreach (var source in _sources) source.Recipients.Remove(this);
            _sources.Clear();
        }

        public override void CreateAttributes() => m_attributes = new GH_ParamAttributes(this);

        public override void ClearData()
        {
            base.ClearData();
            m_data.Clear();
        }

        public bool AddVolatileData(GH_Path path, int index, object data)
        {
            var branch = m_data.EnsurePath(path);
            while (branch.Count < index) branch.Add(null);
            if (index < branch.Count) branch[index] = ToGoo(data);
            else branch.Add(ToGoo(data));
            return true;
        }

        public bool AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            if (list == null) return false;
            var branch = m_data.EnsurePath(path);
            foreach (var item in list) branch.Add(ToGoo(item));
            return true;
        }

        public bool AddVolatileDataTree(IGH_Structure tree)
        {
            if (tree == null) return false;
            foreach (var path in tree.Paths) AddVolatileDataList(path, tree.get_Branch(path));
            return true;
        }

        protected virtual void CollectVolatileData_Custom()
        {
        }

        internal override void CollectData()
        {
            m_data.Clear();
            if (_sources.Count == 0)
            {
                CollectVolatileData_Custom();
                return;
            }
            foreach (var source in _sources) AddVolatileDataTree(source.VolatileData);
        }

        internal override void Compute()
        {
            if (!Locked) CollectData();
        }

        internal override IEnumerable<IGH_Param> InputParams() => new IGH_Param[] { this };

        internal override IEnumerable<IGH_Param> OutputParams() => new IGH_Param[] { this };

        internal T ToGoo(object data)
        {
            if (data == null || data is T) return (T)data;
            if (GH_Cast.To(data, typeof(T), out var result)) return (T)result;
            var name = data is IGH_Goo goo ? goo.TypeName : data.GetType().Name;
            (TopLevel(this) ?? this).AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {name} to {typeof(T).Name}");
            return null;
        }

        protected void Preview_DrawWires(IGH_PreviewArgs args)
        {
            var colour = Attributes.GetTopLevel.Selected ? args.WireColour_Selected : args.WireColour;
            var wireArgs = new GH_PreviewWireArgs(args.Viewport, args.Display, colour, args.DefaultCurveThickness);
            foreach (var data in m_data.AllData(true).OfType<IGH_PreviewData>()) data.DrawViewportWires(wireArgs);
        }

        protected void Preview_DrawMeshes(IGH_PreviewArgs args)
        {
            var material = Attributes.GetTopLevel.Selected ? args.ShadeMaterial_Selected : args.ShadeMaterial;
            var meshArgs = new GH_PreviewMeshArgs(args.Viewport, args.Display, material, args.MeshingParameters);
            foreach (var data in m_data.AllData(true).OfType<IGH_PreviewData>()) data.DrawViewportMeshes(meshArgs);
        }

        protected BoundingBox Preview_ComputeClippingBox()
        {
            var box = BoundingBox.Empty;
            foreach (var data in m_data.AllData(true).OfType<IGH_PreviewData>()) box.Union(data.ClippingBox);
            return box;
        }

        protected void Menu_AppendDisconnectWires(ToolStripDropDown menu)
        {
            if (SourceCount == 0) return;
            Menu_AppendItem(menu, "Disconnect", (s, e) =>
            {
                RemoveAllSources();
                ExpireSolution(true);
            });
        }

        // Wire display and data mapping (principal, reverse, flatten, graft, simplify) do not exist here.
        protected void Menu_AppendWireDisplay(ToolStripDropDown menu)
        {
        }

        protected void Menu_AppendPrincipalParameter(ToolStripDropDown menu)
        {
        }

        protected void Menu_AppendReverseParameter(ToolStripDropDown menu)
        {
        }

        protected void Menu_AppendFlattenParameter(ToolStripDropDown menu)
        {
        }

        protected void Menu_AppendGraftParameter(ToolStripDropDown menu)
        {
        }

        protected void Menu_AppendSimplifyParameter(ToolStripDropDown menu)
        {
        }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        private readonly GH_Structure<T> _persistent = new GH_Structure<T>();

        protected GH_PersistentParam(IGH_InstanceDescription tag) : base(tag)
        {
        }

        public GH_Structure<T> PersistentData => _persistent;

        public void SetPersistentData(params object[] values)
        {
            _persistent.Clear();
            foreach (var value in values) _persistent.Append(ToGoo(value), new GH_Path(0));
        }

        public void SetPersistentData(T value) => SetPersistentData(new object[] { value });

        public void SetPersistentData(IEnumerable<T> values) => SetPersistentData(values.Cast<object>().ToArray());

        protected override void CollectVolatileData_Custom()
        {
            foreach (var path in _persistent.Paths) m_data.AppendRange(_persistent.get_Branch(path), path);
        }

        /// <summary>
        /// Both prompts return cancel unless overridden, so the default "Set one" and "Set
        /// multiple" menu items change nothing and only expire the solution; in Grasshopper these
        /// prompts are abstract and every persistent parameter must supply them.
        /// </summary>
        protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;

        protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;

        protected virtual ToolStripMenuItem Menu_CustomSingleValueItem() => null;

        protected virtual ToolStripMenuItem Menu_CustomMultiValueItem() => null;

        protected virtual void Menu_AppendManageCollection(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Clear values", (s, e) =>
            {
                _persistent.Clear();
                ExpireSolution(true);
            }, !_persistent.IsEmpty, false);
        }

        protected virtual void Menu_AppendExtractParameter(ToolStripDropDown menu)
        {
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            menu.Items.Add(Menu_CustomSingleValueItem() ?? new ToolStripMenuItem($"Set one {Name}", null, (s, e) =>
            {
                T value = null;
                if (Prompt_Singular(ref value) == GH_GetterResult.success) SetPersistentData(value);
                ExpireSolution(true);
            }));
            menu.Items.Add(Menu_CustomMultiValueItem() ?? new ToolStripMenuItem($"Set multiple {Name}", null, (s, e) =>
            {
                var values = new List<T>();
                if (Prompt_Plural(ref values) == GH_GetterResult.success) SetPersistentData(values);
                ExpireSolution(true);
            }));
            Menu_AppendManageCollection(menu);
            Menu_AppendExtractParameter(menu);
        }

        public override bool Write(GH_IWriter writer)
        {
            var chunk = writer.CreateChunk("PersistentData");
            var items = _persistent.AllData(false).ToList();
            chunk.SetInt32("Count", items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                var item = chunk.CreateChunk("Item", i);
                if (items[i] == null) continue;
                item.SetString("Type", items[i].GetType().AssemblyQualifiedName);
                items[i].Write(item);
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            var chunk = reader.FindChunk("PersistentData");
            if (chunk != null)
            {
                _persistent.Clear();
                for (var i = 0; i < chunk.GetInt32("Count"); i++)
                {
                    var item = chunk.FindChunk("Item", i);
                    T goo = null;
                    if (item.ItemExists("Type"))
                    {
                        goo = (T)Activator.CreateInstance(Type.GetType(item.GetString("Type"), true));
                        goo.Read(item);
                    }
                    _persistent.Append(goo, new GH_Path(0));
                }
            }
            return base.Read(reader);
        }
    }
}
