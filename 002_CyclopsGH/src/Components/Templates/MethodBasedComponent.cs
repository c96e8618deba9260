/*
 * Turns one generic Grasshopper component into any one of several Cyclops methods or constructors
 * registered for T. The method is chosen automatically, read from a saved archive, or picked from
 * the right-click menu. Once TransformComponent stores the chosen CyclopsGhMethodInfo, the
 * parameter lists are rebuilt from it and the component's name, description and nicknames follow
 * it. Each solve gathers inputs through that info, invokes the method by reflection and writes the
 * return value and out arguments back as outputs. A Scene argument is then passed straight through
 * with its redraw queued, and previews go through a display object that is rebuilt after each
 * solve.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using GH_IO.Serialization;
using Cyclops.GH.Display;
using Cyclops.GH.Helpers;
using Cyclops.GH.Load;
using Cyclops.Native;
using Cyclops.Rhino3d;
using Cyclops.Objects;
using Cyclops.Objects.Enums;

namespace Cyclops.GH.Components.Templates
{
    /// <summary>
    /// Until a method is chosen the component has no parameters and only shows a warning; the
    /// choice is made once and is not changed for the life of the instance.
    /// </summary>
    public class MethodBasedComponent<T> : GuiComponent<T>, IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// The chosen method; null until TransformComponent runs, and members that touch parameters
        /// check it first.
        /// </summary>
        private CyclopsGhMethodInfo _method;
        /// <summary>
        /// Set true only after outputs are written, so AfterSolveInstance passes Scene data on only
        /// from a solve that completed.
        /// </summary>
        private bool _successfulSolve;
        /// <summary>
        /// Cached display built from this component; cleared before every solve and rebuilt lazily
        /// by DisplayObject.
        /// </summary>
        private DisplayBase _displayObject;

        // ==============================================================================================
        // Constructors
        // ==============================================================================================

        #region  Constructors

        public MethodBasedComponent()
        {
            // The settings event is static, so this subscription keeps a reference to the
            // component until Dispose removes it.
            CentralSettings.CanvasFullNamesChanged += OnCanvasFullNamesChanged;
        }

        #endregion

        // ==============================================================================================
        // Properties
        // ==============================================================================================

        #region Properties

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden when every registered method is obsolete, and also when there are none,
                // since Any is false on an empty set.
                return CyclopsGhComponents.Components[typeof(T)].Methods.Any(x => !x.Value.Obsolete) ? base.Exposure : GH_Exposure.hidden;
            }
        }

        private DisplayBase DisplayObject
        {
            get
            {
                // Rebuilt when missing or reported invalid; it may still come back null, which the
                // preview and clipping code treat as a request for default behaviour.
                if (_displayObject == null || !_displayObject.IsValid())
                {
                    _displayObject = ConvertBase.ToRhinoDisplay(this);
                }

                return _displayObject;
            }
        }

        #endregion

        // ==============================================================================================
        // Methods
        // ==============================================================================================

        #region Methods

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The constructor runs before any method is chosen, so nothing is registered then;
            // TransformComponent calls PostConstructor, which registers again with _method set.
            if (_method == null) { return; }

            if (_method.IsRunProtected)
            {
                // Registered first so it sits at input index 0, which is why CyclopsGhMethodInfo
                // starts its input counter at 1 for run-protected methods and why SolveInstance
                // reads index 0.
                pManager.AddBooleanParameter("Run", "R", "Run this component.", GH_ParamAccess.item, true);
            }

            // Registration order must follow Parameters, because each parameter's InputIndex was
            // counted in that same order.
            foreach (var param in _method.Parameters.Where(x => x is CyclopsGhInputParam || x is CyclopsGhInputOutputParam))
            {
                pManager.AddParameter(param.GetGhParam());
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (_method == null) { return; }
            // The return value, or the constructed object for a constructor, takes output 0 before
            // any out or Scene outputs, matching the output counter in CyclopsGhMethodInfo.
            if (_method.ReturnParameter != null)
            {
                pManager.AddParameter(_method.ReturnParameter.GetGhParam());
            }

            foreach (var param in _method.Parameters.Where(x => x is CyclopsGhOutputParam || x is CyclopsGhInputOutputParam))
            {
                pManager.AddParameter(param.GetGhParam());
            }
        }

        protected override void BeforeSolveInstance()
        {
            // Dropping the cache makes the next draw rebuild the display from the new solution.
            _displayObject = null;
            base.BeforeSolveInstance();
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Reset at the start so any early return leaves the solve marked as failed.
            _successfulSolve = false;

            if (_method != null)
            {
                if (_method.IsRunProtected)
                {
                    bool run = false;
                    // A missing or false Run input skips the solve without any message.
                    if (!da.GetData(0, ref run) || !run) { return; }
                }

                object[] data;
                // data holds one slot per method argument in declaration order, with null
                // placeholders for out arguments.
                if (!_method.GetInputData(da, out data)) { return; }

                object instance = null;
                try
                {
                    // A constructor yields the new object as the result; other methods are invoked
                    // with no target object and yield their return value.
                    if (_method.MethodBase is ConstructorInfo ctor)
                    {
                        instance = ctor.Invoke(data);
                    }
                    else
                    {
                        instance = _method.MethodBase.Invoke(null, data);
                    }
                }
                catch (TargetInvocationException e)
                {
                    // Without an inner exception there is nothing to unwrap, so the original
                    // exception propagates.
                    if (e.InnerException == null) { throw; }

                    // Only the exact type CyclopsWarningException becomes a warning on the
                    // component, and the solve then ends unsuccessful with no outputs set;
                    // subclasses do not match this comparison.
                    if (e.InnerException.GetType() == typeof(CyclopsWarningException))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, e.InnerException.Message);
                        return;
                    }
                    else
                    {
                        // Other failures surface as the method's own exception rather than the
                        // reflection wrapper.
                        throw e.InnerException;
                    }
                }

                // Reflection writes out-argument values back into data, so SetOutputData reads
                // them from the same array.
                _method.SetOutputData(da, data, instance);
                _successfulSolve = true;
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Right-click this component to choose which method you want to use.");
            }
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();

            if (_method?.SceneParam != null)
            {
                // Cleared even on failure so a Scene from an earlier solve does not linger on the
                // output.
                Params.Output[_method.SceneParam.OutputIndex].ClearData();
                if (!_successfulSolve) { return; }

                // The whole input tree, structure included, is copied to the output rather than
                // anything the method returned.
                var tree = Params.Input[_method.SceneParam.InputIndex].VolatileData;
                Params.Output[_method.SceneParam.OutputIndex].AddVolatileDataTree(tree);

                foreach (IGH_Goo goo in tree.AllData(true))
                {
                    // Each scene in the tree gets a redraw queued under its name.
                    goo.CastTo(out Scene scene);
                    ViewEvent.QueRedrawScene(scene.Name);
                }
            }
        }

        // DYNAMIC CLIPPING BOX =======================================================================

        #region Dynamic Clipping Box

        public override BoundingBox ClippingBox
        {
            get
            {
                // Without a display object the default clipping box is used; otherwise that box is
                // widened to cover the display's bounds.
                if (DisplayObject == null) { return base.ClippingBox; }

                BoundingBox bb = base.ClippingBox;
                bb.Union(DisplayObject.BoundingBox);
                return bb;
            }
        }

        #endregion Dynamic Clipping Box

        // DISPLAY METHODS ============================================================================

        #region Display Methods

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (DisplayObject == null)
            {
                // ReSharper disable once ForCanBeConvertedToForeach
                // this is intentionally a for loop because the *icons* in the output params array
                // can be changed while iterating!
                for (int x = 0; x < Params.Output.Count; x++)
                {
                    // Skips outputs that cannot preview or are hidden by the user.
                    if ((!(Params.Output[x] is IGH_PreviewObject previewObject)) || previewObject.Hidden || !previewObject.IsPreviewCapable) { continue; }

                    previewObject.DrawViewportWires(args);
                }
            }
            else
            {
                // Selection only changes the wire colour handed to the display object.
                var previewArgs = !Attributes.GetTopLevel.Selected
                    ? new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour, args.DefaultCurveThickness)
                    : new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour_Selected, args.DefaultCurveThickness);

                DisplayObject.Display(previewArgs);
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (DisplayObject == null)
            {
                // ReSharper disable once ForCanBeConvertedToForeach
                // this is intentionally a for loop because the *icons* in the output params array
                // can be changed while iterating!
                for (int x = 0; x < Params.Output.Count; x++)
                {
                    if ((!(Params.Output[x] is IGH_PreviewObject previewObject)) || previewObject.Hidden || !previewObject.IsPreviewCapable) { continue; }
                    previewObject.DrawViewportMeshes(args);
                }
            }
            else
            {
                // Selection picks the selected or the normal shading material.
                var previewArgs = !Attributes.GetTopLevel.Selected
                    ? new GH_PreviewMeshArgs(args.Viewport, args.Display, args.ShadeMaterial, args.MeshingParameters)
                    : new GH_PreviewMeshArgs(args.Viewport, args.Display, args.ShadeMaterial_Selected, args.MeshingParameters);

                DisplayObject.Display(previewArgs);
            }
        }

        #endregion Display Methods

        // DESERIALIZATION ============================================================================

        #region Deserialization

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            int numberOfSubComponents = CyclopsGhComponents.Components[typeof(T)].Methods.Count;
            // With exactly one method there is nothing to choose, so the component transforms
            // itself as soon as it is added to the document.
            if (numberOfSubComponents == 1)
            {
                TransformComponent(CyclopsGhComponents.Components[typeof(T)].Methods.Values.First());
            }
            else if (numberOfSubComponents < 1)
            {
                // With no current methods, a single obsolete one is used; with several of either
                // kind the user must choose from the menu.
                if (CyclopsGhComponents.Components[typeof(T)].ObsoleteMethods.Count == 1)
                {
                    TransformComponent(CyclopsGhComponents.Components[typeof(T)].ObsoleteMethods.Values.First());
                }
            }
        }

        public override bool Write(GH_IWriter writer)
        {
            if (_method == null) { return base.Write(writer); }
            // A non-empty Guid is stored in preference to the name; Read looks for methodId first
            // and falls back to method.
            if (_method.Guid != Guid.Empty)
            {
                writer.SetString("methodId", _method.Guid.ToString());
            }
            else
            {
                // Write the method name to the native GH archive
                writer.SetString("method", _method.Name);
            }

            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // A method already set, for example by AddedToDocument, is kept; TransformComponent
            // would ignore a second one anyway.
            if (_method != null) { return base.Read(reader); }
            string methodKey = null;
            if (!reader.TryGetString("methodId", ref methodKey))
            {
                reader.TryGetString("method", ref methodKey);
            }

            // The stored key is looked up among current methods first, then among obsolete ones.
            if (methodKey != null)
            {
                // Grab the method name from the native GH archive
                if (CyclopsGhComponents.Components[typeof(T)].Methods.ContainsKey(methodKey))
                {
                    TransformComponent(CyclopsGhComponents.Components[typeof(T)].Methods[methodKey]);
                    return base.Read(reader);
                }

                if (CyclopsGhComponents.Components[typeof(T)].ObsoleteMethods.ContainsKey(methodKey))
                {
                    TransformComponent(CyclopsGhComponents.Components[typeof(T)].ObsoleteMethods[methodKey]);
                    return base.Read(reader);
                }
            }

            // An unknown or absent key falls back to the first obsolete method when any exist,
            // otherwise to the first current method; if neither exists the component stays
            // unassigned.
            if (CyclopsGhComponents.Components[typeof(T)].ObsoleteMethods.Count > 0)
            {
                TransformComponent(CyclopsGhComponents.Components[typeof(T)].ObsoleteMethods.Values.First());
            }
            else if (CyclopsGhComponents.Components[typeof(T)].Methods.Count > 0)
            {
                TransformComponent(CyclopsGhComponents.Components[typeof(T)].Methods.Values.First());
            }
            return base.Read(reader);
        }

        #endregion Deserialization

        // MENU STUFF =================================================================================

        #region Menu

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // The chooser appears only while no method is set, and lists every entry of Methods,
            // obsolete ones included.
            if (_method == null)
            {
                var subMenuControls = CyclopsGhComponents.Components[typeof(T)].Methods
                .Select(method => new ToolStripMenuItem(method.Value.Name)
                {
                    ToolTipText = method.Value.Description,
                    AccessibleName = method.Value.Name,
                    Tag = "CyclopsSubComponent" // just a tag to distinguish from user objects
                });

                foreach (var subItem in subMenuControls)
                {
                    // Each item's AccessibleName carries the method name back to Menu_DoClick.
                    subItem.Click += Menu_DoClick;
                    menu.Items.Add(subItem);
                }
            }

            base.AppendAdditionalMenuItems(menu);
        }

        private void Menu_DoClick(Object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem item)) { return; }

            if (item.AccessibilityObject.Name == null) { return; }
            // Takes the first method whose name matches, so with duplicate names the earlier entry
            // wins; if nothing matches, First throws.
            TransformComponent(CyclopsGhComponents.Components[typeof(T)].Methods.First(x => x.Value.Name == item.AccessibilityObject.Name).Value);
            return;
        }

        #endregion Menu

        // METHOD SETUP ===============================================================================

        private void TransformComponent(CyclopsGhMethodInfo method)
        {
            // One-shot: once a method is set, later calls from the menu, Read or AddedToDocument
            // do nothing.
            if (_method != null) { return; }
            _method = method;
            Description = _method.Description;
            Name = _method.Name;
            NickName = _method.NickName;
            _obsolete = _method.Obsolete;

            CyclopsVersion.SetVersion(this);

            // PostConstructor rebuilds the parameters from _method, so the pivot is saved here and
            // put back afterwards to keep the component where it was on the canvas.
            var pivot = Attributes.Pivot;

            PostConstructor();
            // Applies the current full-name setting to the freshly created parameters.
            OnCanvasFullNamesChanged();

            Attributes.Pivot = pivot;
            // Forces a new solve with the new parameter set.
            ExpireSolution(true);
        }

        private void OnCanvasFullNamesChanged()
        {
            if (_method == null) { return; }
            // Full-name mode shows each parameter's Name as its nickname, the other mode its
            // NickName; the Run input is always at index 0.
            if (CentralSettings.CanvasFullNames)
            {
                if (_method.IsRunProtected)
                {
                    Params.Input[0].NickName = "Run";
                }

                foreach (var param in _method.Parameters)
                {
                    if (param is CyclopsGhOutputParam || param is CyclopsGhInputOutputParam)
                    {
                        Params.Output[param.OutputIndex].NickName = param.Name;
                    }

                    if (param is CyclopsGhInputParam || param is CyclopsGhInputOutputParam)
                    {
                        Params.Input[param.InputIndex].NickName = param.Name;
                    }
                }

                if (_method.ReturnParameter != null)
                {
                    Params.Output[_method.ReturnParameter.OutputIndex].NickName = _method.ReturnParameter.Name;
                }
            }
            else
            {
                if (_method.IsRunProtected)
                {
                    Params.Input[0].NickName = "R";
                }

                foreach (var param in _method.Parameters)
                {
                    if (param is CyclopsGhOutputParam || param is CyclopsGhInputOutputParam)
                    {
                        Params.Output[param.OutputIndex].NickName = param.NickName;
                    }

                    if (param is CyclopsGhInputParam || param is CyclopsGhInputOutputParam)
                    {
                        Params.Input[param.InputIndex].NickName = param.NickName;
                    }
                }

                if (_method.ReturnParameter != null)
                {
                    Params.Output[_method.ReturnParameter.OutputIndex].NickName = _method.ReturnParameter.NickName;
                }
            }

            // Lets the canvas redraw the changed labels.
            OnAttributesChanged();
        }

        // Dispose
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private new void Dispose(bool disposing)
        {
            if (_disposed) { return; }

            // Detaches the static event handler so the settings no longer reference this
            // component.
            CentralSettings.CanvasFullNamesChanged -= OnCanvasFullNamesChanged;

            _disposed = true;
        }

        #endregion Methods
    }
}
