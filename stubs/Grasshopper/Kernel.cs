// Stand-in for the Grasshopper host: only the types and members Cyclops calls; no canvas rendering of its own.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper
{
    public static class Instances
    {
        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();

        // Null until the host shows a canvas; set it to the canvas whose document is being edited.
        public static GH_Canvas ActiveCanvas { get; set; }

        public static GH_DocumentEditor DocumentEditor { get; private set; }

        public static event EventHandler DocumentEditorCreated;

        internal static void OnDocumentEditorCreated(GH_DocumentEditor editor)
        {
            DocumentEditor = editor;
            ActiveCanvas = editor.Canvas;
            DocumentEditorCreated?.Invoke(editor, EventArgs.Empty);
        }

        public static void RedrawCanvas()
        {
            ActiveCanvas?.Invalidate();
        }
    }

    public static class CentralSettings
    {
        private static bool _canvasFullNames;

        public delegate void CanvasFullNamesChangedEventHandler();

        public static event CanvasFullNamesChangedEventHandler CanvasFullNamesChanged;

        public static bool CanvasFullNames
        {
            get => _canvasFullNames;
            set
            {
                _canvasFullNames = value;
                CanvasFullNamesChanged?.Invoke();
            }
        }

        public static PointStyle PreviewPointStyle { get; set; }
        public static int PreviewPointRadius { get; set; } = 3;
        public static bool PreviewMeshEdges { get; set; } = true;
        public static int PreviewPlaneRadius { get; set; } = 5;
    }
}

namespace Grasshopper.Kernel
{
    public enum GH_LoadingInstruction
    {
        Proceed,
        Abort
    }

    public enum GH_ParamAccess
    {
        item,
        list,
        tree
    }

    public enum GH_RuntimeMessageLevel
    {
        Blank,
        Remark,
        Warning,
        Error
    }

    [Flags]
    public enum GH_Exposure
    {
        hidden = -1,
        primary = 2,
        secondary = 4,
        tertiary = 8,
        quarternary = 16,
        quinary = 32,
        senary = 64,
        septenary = 128,
        obscure = 65536
    }

    public enum GH_GetterResult
    {
        success,
        cancel
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => GetType().Assembly.GetName().Name;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string Version => null;
        public string Location => GetType().Assembly.Location;
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public interface IGH_ObjectProxy
    {
        Guid Guid { get; }
        IGH_InstanceDescription Desc { get; }
        GH_Exposure Exposure { get; }
        Guid LibraryGuid { get; }
        Type Type { get; }
        IGH_DocumentObject CreateInstance();
    }

    public class GH_ComponentServer
    {
        private readonly List<IGH_ObjectProxy> _proxies = new List<IGH_ObjectProxy>();
        private readonly Dictionary<string, Bitmap> _icons = new Dictionary<string, Bitmap>();

        // The loaded plug-in libraries; the host adds each library's GH_AssemblyInfo when it loads it.
        public IList<GH_AssemblyInfo> Libraries { get; } = new List<GH_AssemblyInfo>();

        public IList<IGH_ObjectProxy> ObjectProxies => _proxies.AsReadOnly();

        public bool AddProxy(IGH_ObjectProxy proxy)
        {
            if (proxy == null || EmitObjectProxy(proxy.Guid) != null) return false;
            _proxies.Add(proxy);
            return true;
        }

        public IGH_ObjectProxy EmitObjectProxy(Guid id) => _proxies.FirstOrDefault(p => p.Guid == id);

        public IGH_DocumentObject EmitObject(Guid id) => EmitObjectProxy(id)?.CreateInstance();

        public GH_AssemblyInfo FindAssembly(Guid id) => Libraries.FirstOrDefault(l => l.Id == id);

        public void AddCategoryIcon(string category, Bitmap icon) => _icons[category] = icon;

        public Bitmap GetCategoryIcon(string category) => _icons.TryGetValue(category, out var icon) ? icon : null;

        // There is no ribbon here to show a category's symbol.
        public void AddCategorySymbolName(string category, char symbol)
        {
        }
    }

    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
    }

    public class GH_InstanceDescription : IGH_InstanceDescription
    {
        private string _name;
        private string _nickName;
        private string _description;
        private string _category;
        private string _subCategory;

        public GH_InstanceDescription()
        {
        }

        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            _name = name;
            _nickName = nickname;
            _description = description;
            _category = category;
            _subCategory = subCategory;
        }

        public virtual string Name { get => _name; set => _name = value; }
        public virtual string NickName { get => _nickName; set => _nickName = value; }
        public virtual string Description { get => _description; set => _description = value; }
        public virtual string Category { get => _category; set => _category = value; }
        public virtual string SubCategory { get => _subCategory; set => _subCategory = value; }
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription
    {
        IGH_Attributes Attributes { get; set; }
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        void CreateAttributes();
        bool AppendMenuItems(ToolStripDropDown menu);
        void ExpireSolution(bool recompute);
        void OnDisplayExpired(bool redraw);
        GH_Document OnPingDocument();
        void AddedToDocument(GH_Document document);
        void RemovedFromDocument(GH_Document document);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        GH_RuntimeMessageLevel RuntimeMessageLevel { get; }
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        void ClearRuntimeMessages();
        void ClearData();
    }

    public interface IGH_StateAwareObject
    {
        string SaveState();
        void LoadState(string state);
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document m_document;
        internal GH_DocumentObject m_owner;

        protected GH_DocumentObject(IGH_InstanceDescription tag)
            : base(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory)
        {
        }

        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public virtual bool Obsolete => false;
        protected virtual Bitmap Icon => null;

        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null) CreateAttributes();
                return m_attributes;
            }
            set => m_attributes = value;
        }

        public abstract void CreateAttributes();

        public void OnAttributesChanged() => Instances.RedrawCanvas();

        public void OnDisplayExpired(bool redraw)
        {
            if (redraw) Instances.RedrawCanvas();
        }

        // There is no undo history and no auto-save here.
        public Guid RecordUndoEvent(string name) => Guid.Empty;

        public void TriggerAutoSave()
        {
        }

        public GH_Document OnPingDocument() => m_owner != null ? m_owner.OnPingDocument() : m_document;

        public virtual void ExpireSolution(bool recompute)
        {
            if (recompute) OnPingDocument()?.NewSolution(false);
        }

        public virtual void AddedToDocument(GH_Document document)
        {
        }

        public virtual void RemovedFromDocument(GH_Document document)
        {
        }

        /// <summary>
        /// Only the name and nickname are written here, while Grasshopper's document object also
        /// stores its instance id and more in the archive.
        /// </summary>
        public virtual bool Write(GH_IWriter writer)
        {
            if (Name != null) writer.SetString("Name", Name);
            if (NickName != null) writer.SetString("NickName", NickName);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("Name")) Name = reader.GetString("Name");
            if (reader.ItemExists("NickName")) NickName = reader.GetString("NickName");
            return true;
        }

        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendObjectName(menu);
            AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);
            Menu_AppendObjectHelp(menu);
            return true;
        }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
        }

        public void Menu_AppendObjectName(ToolStripDropDown menu)
        {
            var box = new ToolStripTextBox { Text = NickName };
            box.TextChanged += (s, e) => NickName = box.Text;
            menu.Items.Add(box);
        }

        public void Menu_AppendObjectNameEx(ToolStripDropDown menu) => Menu_AppendObjectName(menu);

        public void Menu_AppendObjectHelp(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Help...", (s, e) => MessageBox.Show(Description, Name));
        }

        public static void Menu_AppendSeparator(ToolStrip menu)
        {
            if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator)) menu.Items.Add(new ToolStripSeparator());
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, null, true, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, null, true, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked) => Menu_AppendItem(menu, text, click, null, enabled, @checked);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon) => Menu_AppendItem(menu, text, click, icon, true, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
        {
            // AccessibleName as Windows reports it by default; Mono leaves it empty otherwise.
            var item = new ToolStripMenuItem(text, icon) { Enabled = enabled, Checked = @checked, AccessibleName = text };
            if (click != null) item.Click += click;
            menu.Items.Add(item);
            return item;
        }
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> _messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        private bool _expiring;
        internal bool m_solved;

        protected GH_ActiveObject(IGH_InstanceDescription tag) : base(tag)
        {
        }

        public bool Locked { get; set; }

        public GH_RuntimeMessageLevel RuntimeMessageLevel => _messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : _messages.Max(m => m.Key);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            var message = new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text);
            if (!_messages.Contains(message)) _messages.Add(message);
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => _messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

        public void ClearRuntimeMessages() => _messages.Clear();

        public virtual void ClearData() => ClearRuntimeMessages();

        // Expires this object and everything downstream of it; recompute solves its document anew.
        public override void ExpireSolution(bool recompute)
        {
            if (m_owner is GH_ActiveObject owner)
            {
                if (owner._expiring)
                {
                    ClearData();
                    return;
                }
                owner.ExpireSolution(recompute);
                return;
            }
            ExpireDownStream(new HashSet<GH_ActiveObject>());
            base.ExpireSolution(recompute);
        }

        internal void ExpireDownStream(HashSet<GH_ActiveObject> visited)
        {
            if (!visited.Add(this)) return;
            m_solved = false;
            _expiring = true;
            try
            {
                ExpireData();
            }
            finally
            {
                _expiring = false;
            }
            foreach (var recipient in OutputParams().SelectMany(p => p.Recipients).ToList())
            {
                TopLevel(recipient)?.ExpireDownStream(visited);
            }
        }

        internal virtual void ExpireData() => ClearData();

        internal abstract IEnumerable<IGH_Param> InputParams();

        internal abstract IEnumerable<IGH_Param> OutputParams();

        internal IEnumerable<GH_ActiveObject> Upstream() => InputParams().SelectMany(p => p.Sources).Select(TopLevel).Where(o => o != null).ToList();

        internal static GH_ActiveObject TopLevel(IGH_Param param) => ((param as GH_DocumentObject)?.m_owner ?? param as GH_DocumentObject) as GH_ActiveObject;

        internal virtual void CollectData()
        {
        }

        internal abstract void Compute();

        // Drops every wire into and out of this object.
        internal void Isolate()
        {
            foreach (var param in InputParams().ToList()) param.RemoveAllSources();
            foreach (var param in OutputParams().ToList())
            {
                foreach (var recipient in param.Recipients.ToList()) recipient.Sources.Remove(param);
                param.Recipients.Clear();
            }
        }

        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendObjectName(menu);
            Menu_AppendEnableItem(menu);
            Menu_AppendRuntimeMessages(menu);
            AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);
            Menu_AppendObjectHelp(menu);
            return true;
        }

        public void Menu_AppendEnableItem(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Enabled", (s, e) =>
            {
                Locked = !Locked;
                ExpireSolution(true);
            }, true, !Locked);
        }

        public void Menu_AppendRuntimeMessages(ToolStripDropDown menu)
        {
            foreach (var message in _messages) Menu_AppendItem(menu, $"{message.Key}: {message.Value}", null, false, false);
        }
    }

    public class GH_Document
    {
        private readonly List<IGH_DocumentObject> _objects = new List<IGH_DocumentObject>();
        private bool _solving;
        private bool _again;
        private GH_ScheduleDelegate _scheduled;

        public delegate void GH_ScheduleDelegate(GH_Document document);

        public IList<IGH_DocumentObject> Objects => _objects.AsReadOnly();

        // update: expire the object and solve the document.
        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            RefuseWhileSolving();
            if (obj == null || _objects.Contains(obj)) return false;
            _objects.Add(obj);
            if (obj is GH_DocumentObject documentObject) documentObject.m_document = this;
            obj.AddedToDocument(this);
            if (update) obj.ExpireSolution(true);
            return true;
        }

        public bool RemoveObject(IGH_Attributes attributes, bool update) => RemoveObject(attributes.DocObject, update);

        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            RefuseWhileSolving();
            if (!_objects.Remove(obj)) return false;
            if (obj is GH_ActiveObject active)
            {
                active.ExpireDownStream(new HashSet<GH_ActiveObject>());
                active.Isolate();
            }
            obj.RemovedFromDocument(this);
            if (obj is GH_DocumentObject documentObject) documentObject.m_document = null;
            if (update) NewSolution(false);
            return true;
        }

        // Solves every object that is not solved, upstream objects first.
        public void NewSolution(bool expireAllObjects)
        {
            if (expireAllObjects)
            {
                var visited = new HashSet<GH_ActiveObject>();
                foreach (var active in _objects.OfType<GH_ActiveObject>().ToList()) active.ExpireDownStream(visited);
            }
            if (_solving)
            {
                _again = true;
                return;
            }
            _solving = true;
            try
            {
                do
                {
                    _again = false;
                    foreach (var active in _objects.OfType<GH_ActiveObject>().ToList())
                    {
                        if (_objects.Contains(active)) Solve(active);
                    }
                }
                while (_again);
            }
            finally
            {
                _solving = false;
            }
            var scheduled = _scheduled;
            _scheduled = null;
            if (scheduled == null) return;
            scheduled(this);
            NewSolution(false);
        }

        // The delay is not waited for: the callback runs as soon as no solution is running, then the document solves.
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            _scheduled += callback;
            if (!_solving) NewSolution(false);
        }

        // The solver walks the objects, so none is added or removed while the document solves.
        private void RefuseWhileSolving()
        {
            if (_solving) throw new InvalidOperationException("The document cannot change while a solution is running.");
        }

        private static void Solve(GH_ActiveObject obj)
        {
            if (obj.m_solved) return;
            obj.m_solved = true;
            foreach (var upstream in obj.Upstream()) Solve(upstream);
            obj.Compute();
        }
    }

    public interface IGH_PreviewArgs
    {
        RhinoViewport Viewport { get; }
        DisplayPipeline Display { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
        int DefaultCurveThickness { get; }
        DisplayMaterial ShadeMaterial { get; }
        DisplayMaterial ShadeMaterial_Selected { get; }
        MeshingParameters MeshingParameters { get; }
    }

    public class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(RhinoViewport viewport, DisplayPipeline pipeline, Color color, int thickness)
        {
            Viewport = viewport;
            Pipeline = pipeline;
            Color = color;
            Thickness = thickness;
        }

        public RhinoViewport Viewport { get; }
        public DisplayPipeline Pipeline { get; }
        public Color Color { get; }
        public int Thickness { get; }
    }

    public class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(RhinoViewport viewport, DisplayPipeline pipeline, DisplayMaterial material, MeshingParameters meshing)
        {
            Viewport = viewport;
            Pipeline = pipeline;
            Material = material;
            MeshingParameters = meshing;
        }

        public RhinoViewport Viewport { get; }
        public DisplayPipeline Pipeline { get; }
        public DisplayMaterial Material { get; }
        public MeshingParameters MeshingParameters { get; }
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public interface IGH_BakeAwareObject
    {
        bool IsBakeCapable { get; }
        void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids);
        void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids);
    }

    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
    }

    public class GH_BakeUtility
    {
        public GH_BakeUtility(GH_Document document)
        {
        }

        public List<Guid> BakedIds { get; } = new List<Guid>();

        public void BakeObjects(System.Collections.IEnumerable objects, ObjectAttributes attributes, RhinoDoc doc)
        {
            foreach (var obj in objects)
            {
                if (obj is IGH_BakeAwareData data && data.BakeGeometry(doc, attributes ?? new ObjectAttributes(), out var id)) BakedIds.Add(id);
            }
        }
    }

    public static class GH_Convert
    {
        public static Rectangle ToRectangle(RectangleF rectangle) => Rectangle.Round(rectangle);

        public static System.Drawing.Point ToPoint(PointF point) => System.Drawing.Point.Round(point);
    }

    // Settings live for the session only.
    public class GH_SettingsServer
    {
        private static readonly Dictionary<string, Dictionary<string, string>> _all = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, string> _values;

        public GH_SettingsServer(string name)
        {
            if (!_all.TryGetValue(name, out _values)) _all[name] = _values = new Dictionary<string, string>();
        }

        public int Count => _values.Count;

        public bool ConstainsEntry(string key) => _values.ContainsKey(key);

        public string GetValue(string key, string @default) => _values.TryGetValue(key, out var value) ? value : @default;

        public void SetValue(string key, string value) => _values[key] = value;

        public void DeleteValue(string key) => _values.Remove(key);

        public void WritePersistentSettings()
        {
        }
    }

    public static class GH_FontServer
    {
        private static readonly Graphics _measure = Graphics.FromImage(new Bitmap(1, 1));

        public static Font Standard { get; } = new Font(FontFamily.GenericSansSerif, 8f);
        public static Font StandardAdjusted => Standard;

        public static int StringWidth(string text, Font font)
        {
            lock (_measure) return (int)Math.Ceiling(_measure.MeasureString(text ?? "", font).Width);
        }
    }

    // Pixel filters on a copy of the bitmap, written back by Release(true).
    public class GH_MemoryBitmap
    {
        private readonly Bitmap _bitmap;
        private readonly Color[] _pixels;

        public GH_MemoryBitmap(Bitmap bitmap)
        {
            _bitmap = bitmap;
            _pixels = new Color[bitmap.Width * bitmap.Height];
            for (var i = 0; i < _pixels.Length; i++) _pixels[i] = bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width);
        }

        public void Filter_GreyScale() => Map(c =>
        {
            var l = (int)(0.3 * c.R + 0.59 * c.G + 0.11 * c.B);
            return Color.FromArgb(c.A, l, l, l);
        });

        public void Filter_Dullify() => Map(c => Color.FromArgb(c.A, (c.R + 128) / 2, (c.G + 128) / 2, (c.B + 128) / 2));

        public void Filter_Blur(int radius, int passes)
        {
            int w = _bitmap.Width, h = _bitmap.Height;
            for (var pass = 0; pass < passes; pass++)
            {
                var source = (Color[])_pixels.Clone();
                for (var i = 0; i < _pixels.Length; i++)
                {
                    int a = 0, r = 0, g = 0, b = 0, n = 0;
                    for (var y = Math.Max(0, i / w - radius); y <= Math.Min(h - 1, i / w + radius); y++)
                    {
                        for (var x = Math.Max(0, i % w - radius); x <= Math.Min(w - 1, i % w + radius); x++, n++)
                        {
                            var c = source[y * w + x];
                            a += c.A;
                            r += c.R;
                            g += c.G;
                            b += c.B;
                        }
                    }
                    _pixels[i] = Color.FromArgb(a / n, r / n, g / n, b / n);
                }
            }
        }

        public void Release(bool apply)
        {
            if (!apply) return;
            for (var i = 0; i < _pixels.Length; i++) _bitmap.SetPixel(i % _bitmap.Width, i / _bitmap.Width, _pixels[i]);
        }

        private void Map(Func<Color, Color> filter)
        {
            for (var i = 0; i < _pixels.Length; i++) _pixels[i] = filter(_pixels[i]);
        }
    }
}
