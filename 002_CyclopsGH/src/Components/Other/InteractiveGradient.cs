/*
 * Builds a canvas component that lets the user edit a colour gradient in place and outputs it as a
 * Cyclops gradient scaled to an input domain. GradientControlAttributes lays out a fixed-height
 * capsule, draws the owner's GH_Gradient inside it, and passes drags, right-clicks and
 * double-clicks to that gradient. Grip edits raise GradientChanged, which expires the component so
 * SolveInstance converts the grips again. The gradient is stored in a document chunk and in undo
 * state. A shared default gradient and preset list are read from and written to persistent
 * settings under "grasshopper_gradients".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cyclops.GH.Parameters;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using Cyclops.GH.Components.Templates;
using Cyclops.Objects.Material;
using GH_IO.Serialization;
using Rhino.Geometry;
using GH_Component = Grasshopper.Kernel.GH_Component;

namespace Cyclops.GH.Components.Other
{
    /// <summary>
    /// Canvas attributes for InteractiveGradient, drawn as a single capsule with the gradient strip
    /// between the input grip and the right edge; only the width can be changed by the user.
    /// </summary>
    public class GradientControlAttributes : Grasshopper.Kernel.Attributes.GH_ResizableAttributes<InteractiveGradient>
    {
        /// <summary>
        /// Drag state: 0 idle, 1 a grip was pressed but not yet moved, 2 dragging; the 1→2 step
        /// lets one drag record exactly one undo event.
        /// </summary>
        private int m_dragmode;
        /// <summary>
        /// Strip where the gradient is drawn and hit-tested, recomputed in Layout; Empty when the
        /// capsule is too narrow.
        /// </summary>
        private System.Drawing.RectangleF m_gradientBox;

        public GradientControlAttributes(InteractiveGradient cyclopsGradient)
            : base(cyclopsGradient)
        {
            m_dragmode = 0;
            this.Bounds = new System.Drawing.Rectangle(0, 0, 250, 32);
        }

        /// <summary>
        /// Adds the parameters' attributes after this one so the canvas treats the input and output
        /// grips as part of this object.
        /// </summary>
        public override void AppendToAttributeTree(List<IGH_Attributes> attributes)
        {
            attributes.Add(this);

            foreach (var param in base.Owner.Params)
            {
                param.Attributes.AppendToAttributeTree(attributes);
            }
        }

        protected override System.Drawing.Size MinimumSize => new System.Drawing.Size(100, 32);

        /// <summary>
        /// Only the right border (8 px) acts as a resize handle, so the capsule grows sideways
        /// while Layout keeps its height at 32.
        /// </summary>
        protected override System.Windows.Forms.Padding SizingBorders => new System.Windows.Forms.Padding(0, 0, 8, 0);

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The gradient decides whether the press landed on a grip; only then is the mouse
                // captured for dragging.
                if (base.Owner.GHGradient.MouseDown(m_gradientBox, e.CanvasLocation))
                {
                    m_dragmode = 1;
                    return GH_ObjectResponse.Capture;
                }
                else
                {
                    // A left press elsewhere still forces a repaint, then falls through to the
                    // default handling (selection, dragging the capsule).
                    sender.Invalidate();
                }
            }

            return base.RespondToMouseDown(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // On the first move after a grip press, autosave and an undo snapshot are taken
                // before anything changes, so undo restores the pre-drag gradient.
                if (m_dragmode == 1)
                {
                    base.Owner.TriggerAutoSave();
                    base.Owner.RecordUndoEvent("Gradient Change");
                    m_dragmode = 2;
                }

                if (m_dragmode == 2)
                {
                    base.Owner.GHGradient.MouseMove(m_gradientBox, e.CanvasLocation);
                    return GH_ObjectResponse.Capture;
                }
            }

            return base.RespondToMouseMove(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Any press that started a grip drag is finished here, whether or not the mouse ever
            // moved; capture is released.
            if (m_dragmode > 0)
            {
                base.Owner.GHGradient.MouseUp(m_gradientBox, e.CanvasLocation, true);
                m_dragmode = 0;
                return GH_ObjectResponse.Release;
            }

            // A right-click inside the strip opens a colour picker for the nearest grip within 10
            // canvas units; otherwise the default context menu handling runs.
            if (e.Button == MouseButtons.Right && m_gradientBox.Contains(e.CanvasLocation))
            {
                var nearestIndex = base.Owner.GHGradient.NearestGrip(m_gradientBox, e.CanvasLocation, 10d);
                if (nearestIndex >= 0)
                {
                    base.Owner.GHGradient.DisplayGripColourPicker(base.Owner.GHGradient.get_Grip(nearestIndex));
                    return GH_ObjectResponse.Handled;
                }
            }

            return base.RespondToMouseUp(sender, e);
        }

        /// <summary>
        /// A double-click anywhere on the capsule opens the full gradient editor.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            base.Owner.GHGradient.DisplayGradientEditor();
            return GH_ObjectResponse.Handled;
        }

        /// <summary>
        /// Snaps the pivot to whole pixels and keeps the current width but fixes the height at 32,
        /// then places the parameters and the gradient strip inside it.
        /// </summary>
        protected override void Layout()
        {
            this.Pivot = GH_Convert.ToPoint(this.Pivot);
            this.Bounds = new System.Drawing.RectangleF(this.Pivot.X, this.Pivot.Y, this.Bounds.Width, 32f);

            var r = this.Bounds;
            r.Inflate(-2f, -2f);

            // Lays out the input in the capsule inset by 2, shifts the rectangle right by the
            // input's width plus 4, and lays it out again; the strip below starts from wherever
            // the input ends up.
            GH_ComponentAttributes.LayoutInputParams(base.Owner, r);
            r.X = r.X + (base.Owner.Params.Input[0].Attributes.Bounds.Width + 4f);
            GH_ComponentAttributes.LayoutInputParams(base.Owner, r);

            // The output gets a zero-width rectangle on the capsule's right edge, so its grip sits
            // on the border and takes no room from the strip.
            var ro = this.Bounds;
            ro.X = ro.Right;
            ro.Width = 0f;

            base.Owner.Params.Output[0].Attributes.Bounds = ro;
            base.Owner.Params.Output[0].Attributes.Pivot = ro.Location;

            // Strip spans from 8 px past the input to 8 px before the right edge, 3 px in from top
            // and bottom; e.g. Bounds X 0–250 and input right edge 30 give a strip from 38 to 242,
            // Y 3 to 29.
            var left = base.Owner.Params.Input[0].Attributes.Bounds.Right + 8f;
            var right = this.Bounds.Right - 8f;
            var top = this.Bounds.Top + 3f;
            var bottom = this.Bounds.Bottom - 3f;

            // With no more than one pixel between left and right, the strip is left empty rather
            // than given zero or negative width.
            if (right <= left + 1.0)
            {
                m_gradientBox = System.Drawing.RectangleF.Empty;
            }
            else
            {
                m_gradientBox = System.Drawing.RectangleF.FromLTRB(left, top, right, bottom);
                m_gradientBox = GH_Convert.ToRectangle(m_gradientBox);
            }
        }

        public override string PathName => $"{base.Owner.NickName} ({base.Owner.Name})";

        public System.Drawing.Rectangle GradientRectangle()
        {
            return GH_Convert.ToRectangle(m_gradientBox);
        }

        /// <summary>
        /// The Wires channel draws only the input wires, because the output grip has no wires of
        /// its own here; the Objects channel draws the capsule, gradient and parameters.
        /// </summary>
        protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel)
        {
            switch (channel)
            {
                case GH_CanvasChannel.Wires:
                    foreach (var param in base.Owner.Params.Input)
                    {
                        param.Attributes.RenderToCanvas(canvas, GH_CanvasChannel.Wires);
                    }
                    break;

                case GH_CanvasChannel.Objects:
                    var bounds = this.Bounds;
                    // Skips all drawing when the bounds, padded by 10, are off screen.
                    var visible = canvas.Viewport.IsVisible(ref bounds, 10f);
                    this.Bounds = bounds;
                    if (visible)
                    {
                        var style = GH_Palette.Normal;
                        switch (base.Owner.RuntimeMessageLevel)
                        {
                            case GH_RuntimeMessageLevel.Warning:
                                style = GH_Palette.Warning;
                                break;
                            case GH_RuntimeMessageLevel.Error:
                                style = GH_Palette.Error;
                                break;
                        }
                        // Locked takes precedence over the warning and error palettes chosen just
                        // above.
                        if (base.Owner.Locked)
                        {
                            style = GH_Palette.Locked;
                        }

                        var capsule = GH_Capsule.CreateCapsule(this.Bounds, style);

                        foreach (var param in base.Owner.Params.Input)
                        {
                            capsule.AddInputGrip(param.Attributes.InputGrip.Y);
                        }
                        foreach (var param in base.Owner.Params.Output)
                        {
                            capsule.AddOutputGrip(param.Attributes.OutputGrip.Y);
                        }

                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                        capsule.Render(graphics, this.Selected, base.Owner.Locked, base.Owner.Hidden);
                        capsule.Dispose();

                        // The gradient is painted over the capsule: background, colours, shadow
                        // and black frame, then the grips on top so they stay visible.
                        var r = GradientRectangle();
                        base.Owner.GHGradient.Render_Background(graphics, r);
                        base.Owner.GHGradient.Render_Gradient(graphics, r);
                        GH_GraphicsUtil.ShadowRectangle(graphics, r, 10, 50);
                        graphics.DrawRectangle(System.Drawing.Pens.Black, r);
                        base.Owner.GHGradient.Render_Grips(graphics, r);

                        var impliedStyle = GH_CapsuleRenderEngine.GetImpliedStyle(style, this.Selected, base.Owner.Locked, base.Owner.Hidden);
                        GH_ComponentAttributes.RenderComponentParameters(canvas, graphics, base.Owner, impliedStyle);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Component whose value is the on-canvas gradient; the domain input only scales grip positions
    /// into output values.
    /// </summary>
    public class InteractiveGradient :
        CyclopsComponent,
        IGH_StateAwareObject
    {
        /// <summary>
        /// Backing field for GHGradient; write it through that property so the change handlers are
        /// moved along with it.
        /// </summary>
        protected GH_Gradient m_gradient;

        public InteractiveGradient() : base(
            "Interactive Gradient",
            "IG",
            "Construct a colour gradient by using presets or modifying the grips. Use the " +
            "gradient component for wider support of colour spaces and interpolation types.",
            "Cyclops", "   Objects")
        {
            // Going through the setter hooks the change events on the starting gradient.
            this.GHGradient = GH_GradientControl.DefaultGradient;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "D", "Domain that specify the minimum and " +
                                                         "maximum value for the gradient.", GH_ParamAccess.item, new Interval(0, 1));
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new CyclopsParam<Cyclops.Objects.Material.Gradient>());
        }

        /// <summary>
        /// Converts grip parameters (0–1) into values in [min, max] and keeps each grip's colours,
        /// with linear or constant interpolation taken from the gradient, always in sRGB.
        /// </summary>
        static Cyclops.Objects.Material.Gradient FromRhino(GH_Gradient gradient, double min, double max)
        {
            var values = new List<double>();
            var colours = new List<System.Drawing.Color>();
            double range = max - min;

            for (int i = 0; i < gradient.GripCount; i++)
            {
                // E.g. min 10 and max 20 give range 10, so a grip at parameter 0.25 becomes 0.25 ×
                // 10 + 10 = 12.5.
                values.Add(gradient.get_Grip(i).Parameter * range + min);
                colours.Add(gradient.get_Grip(i).ColourLeft);

                // A grip with different left and right colours adds a second stop with the right
                // colour, its value offset by float.Epsilon, right after the left-colour stop.
                if (gradient.get_Grip(i).ColourLeft != gradient.get_Grip(i).ColourRight)
                {
                    values.Add(gradient.get_Grip(i).Parameter * range + min + float.Epsilon);
                    colours.Add(gradient.get_Grip(i).ColourRight);
                }
            }

            return new Cyclops.Objects.Material.Gradient(
                colours, values,
                gradient.Linear ? Cyclops.Objects.Enums.Interpolation.Linear : Cyclops.Objects.Enums.Interpolation.Constant,
                Cyclops.Objects.Enums.ColourSpace.sRGB);
        }

        /// <summary>
        /// No domain means no output; a domain given backwards still works, because Min and Max of
        /// an Interval return the smaller and larger ends.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var domain = new Interval();
            if (!da.GetData(0, ref domain))
                return;

            da.SetData(0, FromRhino(this.GHGradient, domain.Min, domain.Max));
        }

        public override void CreateAttributes()
        {
            m_attributes = new GradientControlAttributes(this);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{01d96912-8e25-4305-be56-61e459446abf}"); }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Replaces the standard menu with lock, interpolation, default and preset items, then adds
        /// the usual runtime-message, extra-items and help entries.
        /// </summary>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            this.Menu_AppendObjectName(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(
                menu, "Locked", Menu_LockedClicked, true, this.GHGradient.Locked);
            GH_DocumentObject.Menu_AppendItem(
                menu, "Linear Interpolation", Menu_LinearInterpolationClicked, null, true, this.GHGradient.Linear);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(
                menu, "Set As Default", Menu_SetDefaultClicked);
            // The presets submenu has no image margin, so the gradient swatches use the full
            // width.
            var presets = GH_DocumentObject.Menu_AppendItem(menu, "Presets");
            if (presets.DropDown is ToolStripDropDownMenu dropDown)
                dropDown.ShowImageMargin = false;

            var gradients = GH_GradientControl.GradientPresets;
            for (var i = 0; i <= gradients.Count - 1; i++)
            {
                var item = new GH_GradientMenuItem();
                item.DisplayStyle = ToolStripItemDisplayStyle.None;
                item.Text = "GRADIENT PRESET";
                item.Margin = new Padding(1);
                item.Gradient = gradients[i];
                // Index is the item's position in the preset list just loaded, and delete requests
                // use it to find the entry to remove.
                item.Index = i;
                item.MouseDown += Menu_SetPresetClicked;
                presets.DropDownItems.Add(item);
            }

            GH_DocumentObject.Menu_AppendItem(
                presets.DropDown, "Add Current Gradient", Menu_AddPresetClicked);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            this.Menu_AppendRuntimeMessages(menu);
            this.AppendAdditionalMenuItems(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            this.Menu_AppendObjectHelp(menu);
            return true;
        }

        /// <summary>
        /// Locking only changes the gradient's own flag and repaints; no undo event is recorded.
        /// </summary>
        private void Menu_LockedClicked(object sender, EventArgs e)
        {
            GHGradient.Locked = !GHGradient.Locked;
            Instances.RedrawCanvas();
        }

        private void Menu_LinearInterpolationClicked(object sender, EventArgs e)
        {
            // The undo snapshot is taken before toggling, so undo returns to the previous mode.
            this.RecordUndoEvent("Gradient Mode");
            GHGradient.Linear = !GHGradient.Linear;
        }

        private void Menu_SetDefaultClicked(object sender, EventArgs e)
        {
            GH_GradientControl.DefaultGradient = m_gradient;
        }

        /// <summary>
        /// Appends the current gradient object to the loaded presets and writes the whole list
        /// back.
        /// </summary>
        private void Menu_AddPresetClicked(object sender, EventArgs e)
        {
            var gradients = GH_GradientControl.GradientPresets;
            if (gradients == null)
                gradients = new List<GH_Gradient>();

            gradients.Add(m_gradient);
            GH_GradientControl.GradientPresets = gradients;
        }

        /// <summary>
        /// The same menu item both applies a preset and, when the item reports a delete request,
        /// removes it.
        /// </summary>
        private void Menu_SetPresetClicked(object sender, MouseEventArgs e)
        {
            var item = (GH_GradientMenuItem)sender;
            if (item.DeleteRequested)
            {
                var answer = MessageBox.Show(
                    "Are you sure you want to delete the Gradient Preset?", "Delete Preset",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);

                // Cancel is the default button; anything other than Yes leaves the presets
                // unchanged.
                if (answer != DialogResult.Yes)
                    return;

                // Removes by index from a freshly read list and rewrites every preset key, so the
                // later presets move down one key.
                var gradients = GH_GradientControl.GradientPresets;
                gradients.RemoveAt(item.Index);
                GH_GradientControl.GradientPresets = gradients;
            }
            else
            {
                // Replacing the gradient goes through the setter, which moves the event handlers
                // to the preset's gradient, then recomputes.
                RecordUndoEvent("Set Gradient");
                this.GHGradient = item.Gradient;
                this.ExpireSolution(true);
            }
        }

        /// <summary>
        /// The event handlers are attached to whichever gradient is current.
        /// </summary>
        public GH_Gradient GHGradient
        {
            get { return m_gradient; }
            set
            {
                // Null is ignored, so the component always keeps a gradient once it has one.
                if (value == null)
                    return;

                // Detaches the handlers from the old gradient so edits to it no longer expire this
                // component.
                if (m_gradient != null)
                {
                    m_gradient.GradientChanged -= GradientChanged;
                    m_gradient.SelectionChanged -= SelectionChanged;
                    m_gradient = null;
                }

                if (value == null)
                    return;

                m_gradient = value;
                m_gradient.GradientChanged += GradientChanged;
                m_gradient.SelectionChanged += SelectionChanged;
            }
        }
        /// <summary>
        /// Grip or colour changes trigger a recompute of the output.
        /// </summary>
        private void GradientChanged(object sender, GH_GradientChangedEventArgs e)
        {
            this.ExpireSolution(true);
        }

        /// <summary>
        /// A selection change only affects how the grips look, so it repaints without recomputing.
        /// </summary>
        private void SelectionChanged(object sender, GH_GradientChangedEventArgs e)
        {
            Instances.RedrawCanvas();
        }

        /// <summary>
        /// The gradient is stored in its own "CyclopsGradient" chunk before the base data; Read
        /// looks it up by that name.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            GHGradient.Write(writer.CreateChunk("CyclopsGradient"));
            return base.Write(writer);
        }

        /// <summary>
        /// Normally reads into the gradient already in place, so its event handlers stay attached.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var chunk = reader.FindChunk("CyclopsGradient");
            if (chunk == null)
            {
                // If the chunk is missing, an error is logged and the stored default gradient is
                // used so the component still has a valid gradient.
                reader.AddMessage("CyclopsGradient chunk is missing, archive is corrupt", GH_Message_Type.error);
                m_gradient = null;
                this.GHGradient = DefaultGradient;
            }
            else
            {
                this.GHGradient.Read(chunk);
            }
            return base.Read(reader);
        }

        /// <summary>
        /// Shared default gradient stored in persistent settings; any of missing settings, a
        /// missing or empty "default" entry, or XML that fails to parse falls back to a built-in
        /// library gradient.
        /// </summary>
        public static GH_Gradient DefaultGradient
        {
            get
            {
                var settings = new GH_SettingsServer("grasshopper_gradients");
                if (settings.Count == 0 || !settings.ConstainsEntry("default"))
                    return GH_Gradient.SoGay();

                var xml = settings.GetValue("default", string.Empty);
                if (string.IsNullOrEmpty(xml))
                    return GH_Gradient.SoGay();

                return Xml2Gradient(xml) ?? GH_Gradient.SoGay();
            }
            set
            {
                // A null value is stored as a gradient with one white grip at 0.5 rather than
                // erasing the entry.
                if (value == null)
                {
                    value = new GH_Gradient();
                    value.AddGrip(0.5, System.Drawing.Color.White);
                }

                var settings = new GH_SettingsServer("grasshopper_gradients");
                settings.SetValue("default", Gradient2Xml(value));
                settings.WritePersistentSettings();
            }
        }

        /// <summary>
        /// Presets are read from consecutive keys "preset:0", "preset:1", … and reading stops at
        /// the first missing index.
        /// </summary>
        public static List<GH_Gradient> GradientPresets
        {
            get
            {
                var settings = new GH_SettingsServer("grasshopper_gradients");
                var gradients = new List<GH_Gradient>();

                // Entries that are empty or fail to parse are skipped without ending the scan, so
                // the returned list can be shorter than the number of keys.
                if (settings.Count > 0)
                {
                    var i = 0;
                    do
                    {
                        var key = $"preset:{i}";
                        if (!settings.ConstainsEntry(key))
                            break;

                        var xml = settings.GetValue(key, string.Empty);
                        if (!string.IsNullOrEmpty(xml))
                        {
                            var grad = Xml2Gradient(xml);
                            if (grad != null) gradients.Add(grad);
                        }

                        i++;
                    } while (i <= int.MaxValue);
                }

                // With no stored presets, eight built-in library gradients are returned instead;
                // these are not written back.
                if (gradients.Count == 0)
                {
                    gradients.Add(GH_Gradient.SoGay());
                    gradients.Add(GH_Gradient.GreyScale());
                    gradients.Add(GH_Gradient.EarthlyBrown());
                    gradients.Add(GH_Gradient.Forest());
                    gradients.Add(GH_Gradient.Traffic());
                    gradients.Add(GH_Gradient.Heat());
                    gradients.Add(GH_Gradient.Spectrum());
                    gradients.Add(GH_Gradient.Zebra());
                }

                return gradients;
            }
            // Rewrites the whole preset list: removes the existing consecutive keys, then stores
            // value as "preset:0" onward.
            set
            {
                var settings = new GH_SettingsServer("grasshopper_gradients");
                var i = 0;
                do
                {
                    var key = $"preset:{i}";
                    if (!settings.ConstainsEntry(key))
                        break;

                    settings.DeleteValue(key);
                    i++;
                } while (i <= int.MaxValue);

                // A null or empty list leaves no presets stored, so the getter will return the
                // built-in set.
                if (value == null || value.Count == 0)
                {
                    settings.WritePersistentSettings();
                    return;
                }

                for (var j = 0; j <= value.Count - 1; j++)
                {
                    var key = $"preset:{j}";
                    settings.SetValue(key, Gradient2Xml(value[j]));
                }

                settings.WritePersistentSettings();
            }
        }

        /// <summary>
        /// Serialises a gradient to XML through a loose chunk; returns null if the gradient refuses
        /// to write.
        /// </summary>
        private static string Gradient2Xml(GH_Gradient grad)
        {
            var chunk = new GH_LooseChunk("gradient");
            if (!grad.Write(chunk))
                return null;

            return chunk.Serialize_Xml();
        }

        /// <summary>
        /// Returns null when the parsed chunk cannot be read as a gradient; callers fall back or
        /// skip the entry.
        /// </summary>
        private static GH_Gradient Xml2Gradient(string xml)
        {
            var chunk = new GH_LooseChunk("gradient");
            chunk.Deserialize_Xml(xml);

            var grad = new GH_Gradient();
            if (!grad.Read(chunk))
                return null;

            return grad;
        }

        /// <summary>
        /// Undo/redo state: the current gradient as XML, in the same form used for presets.
        /// </summary>
        public string SaveState()
        {
            var chunk = new GH_LooseChunk("gradient");
            m_gradient.Write(chunk);
            return chunk.Serialize_Xml();
        }

        /// <summary>
        /// Restores into the current gradient object, keeping its event handlers attached.
        /// </summary>
        public void LoadState(string state)
        {
            var chunk = new GH_LooseChunk("gradient");
            chunk.Deserialize_Xml(state);
            m_gradient.Read(chunk);
            // Passing false marks the solution expired without starting a new solve here.
            this.ExpireSolution(false);
        }
    }
}
