/*
 * Persistent Grasshopper parameter for CyclopsGhGoo<T> whose only user-editable value is an
 * optional default given at construction. Picking values from Rhino is cancelled and the
 * manage-collection and extract-parameter menu entries are removed, so the "Set Default Value"
 * item is the way to restore stored data. Preview and bake work as in CyclopsParam: one cached
 * DisplayBase is built from the whole data tree and dropped on ExpireSolution, with Grasshopper's
 * own drawing as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cyclops.Attributes;
using Cyclops.GH.Display;
using Cyclops.GH.Goos;
using Cyclops.Helpers;
using Cyclops.Interface;
using Cyclops.Properties;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Cyclops.GH.Parameters;

public class CyclopsPersistentParam<T> : GH_PersistentParam<CyclopsGhGoo<T>>, IGH_PreviewObject, IGH_BakeAwareObject
{
    private static readonly ParamAttribute _paramInfoAttribute =
        typeof(T).GetTypeInfo().GetCustomAttribute<ParamAttribute>(false);

    /// <summary>
    /// Set when the constructor got a single T; Menu_DoClick restores it.
    /// </summary>
    private readonly T _defaultValue;

    /// <summary>
    /// Set only when the constructor got a sequence of T; it is kept as an array so each reset
    /// replays the same items.
    /// </summary>
    private readonly IEnumerable<T> _defaultValueEnumerable;
    private DisplayBase _displayObject;

    public CyclopsPersistentParam()
        : base(new GH_InstanceDescription(CyclopsGhGoo<T>.TypeAttribute.Name, CyclopsGhGoo<T>.TypeAttribute.NickName,
            CyclopsGhGoo<T>.TypeAttribute.Description, "Cyclops", "Utility"))
    {
    }

    public CyclopsPersistentParam(object defaultValue)
        : base(new GH_InstanceDescription(CyclopsGhGoo<T>.TypeAttribute.Name, CyclopsGhGoo<T>.TypeAttribute.NickName,
            CyclopsGhGoo<T>.TypeAttribute.Description, "Cyclops", "Utility"))
    {
        // A null default stores one null item, a T stores one goo, and an IEnumerable<T> stores
        // one goo per element; any other argument sets no persistent data and leaves both defaults
        // unset.
        if (defaultValue == null)
        {
            _defaultValue = default;
            SetPersistentData(new object[] { null });
        }
        else if (defaultValue is T)
        {
            var value = (T)defaultValue;
            _defaultValue = value;
            SetPersistentData(new CyclopsGhGoo<T>(value));
        }
        else if (defaultValue is IEnumerable<T> enumerable)
        {
            // An array is reused as is; any other sequence is enumerated once here.
            var values = defaultValue as T[] ?? enumerable.ToArray();
            _defaultValueEnumerable = values;
            SetPersistentData(values.Select(x => new CyclopsGhGoo<T>(x)));
        }
    }

    public DisplayBase DisplayObject
    {
        get
        {
            if (_displayObject == null || !_displayObject.IsValid())
                if (!m_data.IsEmpty && typeof(IPreview).IsAssignableFrom(typeof(T)))
                    _displayObject = VolatileData.ToRhinoDisplay();
            return _displayObject;
        }
    }

    public override void ExpireSolution(bool recompute)
    {
        // Dropping the cached display here forces the next preview to rebuild from the new data.
        _displayObject = null;
        base.ExpireSolution(recompute);
    }

    protected override System.Drawing.Bitmap Icon => ResourceHelpers.GetResource(Resources.PrefixParameterIcon + typeof(T).Name);

    public override Guid ComponentGuid => _paramInfoAttribute.Guid;

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    protected override GH_GetterResult Prompt_Plural(ref List<CyclopsGhGoo<T>> values)
    {
        // Cancelling both prompts means values cannot be set by picking in Rhino.
        return GH_GetterResult.cancel;
    }

    protected override GH_GetterResult Prompt_Singular(ref CyclopsGhGoo<T> value)
    {
        return GH_GetterResult.cancel;
    }

    protected override ToolStripMenuItem Menu_CustomSingleValueItem()
    {
        var toolStripMenuItem = new ToolStripMenuItem("Set Default Value", null, Menu_DoClick);
        // Hidden when neither default was set, as after the parameterless constructor or an
        // unsupported argument.
        toolStripMenuItem.Visible = _defaultValue != null || _defaultValueEnumerable != null;
        return toolStripMenuItem;
    }

    protected override ToolStripMenuItem Menu_CustomMultiValueItem()
    {
        var toolStripMenuItem = new ToolStripMenuItem();
        toolStripMenuItem.Text = "Not available";
        // Setting multiple values is never offered.
        toolStripMenuItem.Visible = false;
        return toolStripMenuItem;
    }

    /// <summary>
    /// Empty override leaves the manage-collection entry out of the menu.
    /// </summary>
    protected override void Menu_AppendManageCollection(ToolStripDropDown menu)
    {
    }

    /// <summary>
    /// Empty override leaves the extract-parameter entry out of the menu.
    /// </summary>
    protected override void Menu_AppendExtractParameter(ToolStripDropDown menu)
    {
    }

    private void Menu_DoClick(object sender, EventArgs e)
    {
        if (_defaultValue != null)
        {
            // Data is cleared first so the default replaces the stored items instead of adding to
            // them; the solution is then expired so it recomputes.
            PersistentData.Clear();
            SetPersistentData(new CyclopsGhGoo<T>(_defaultValue));
            ExpireSolution(true);
        }
        else if (_defaultValueEnumerable != null)
        {
            PersistentData.Clear();
            SetPersistentData(_defaultValueEnumerable.Select(x => new CyclopsGhGoo<T>(x)));
            ExpireSolution(true);
        }
    }

    #region Display methods

    public void DrawViewportWires(IGH_PreviewArgs args)
    {
        if (DisplayObject == null)
        {
            Preview_DrawWires(args);
            return;
        }

        // A selected parameter draws with the selected wire colour, otherwise with the normal one.
        var previewArgs = !Attributes.GetTopLevel.Selected
            ? new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour, args.DefaultCurveThickness)
            : new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour_Selected,
                args.DefaultCurveThickness);
        DisplayObject.Display(previewArgs);
    }

    public void DrawViewportMeshes(IGH_PreviewArgs args)
    {
        if (DisplayObject == null)
        {
            Preview_DrawMeshes(args);
            return;
        }

        var previewArgs = !Attributes.GetTopLevel.Selected
            ? new GH_PreviewMeshArgs(args.Viewport, args.Display, args.ShadeMaterial, args.MeshingParameters)
            : new GH_PreviewMeshArgs(args.Viewport, args.Display, args.ShadeMaterial_Selected, args.MeshingParameters);
        DisplayObject.Display(previewArgs);
    }

    public bool Hidden { get; set; }

    public BoundingBox ClippingBox => DisplayObject?.BoundingBox ?? Preview_ComputeClippingBox();

    #endregion

    #region BakeCapableObject

    /// <summary>
    /// Unlike CyclopsParam, this checks only that data exists, not whether T implements IPreview;
    /// IsBakeCapable follows it.
    /// </summary>
    public bool IsPreviewCapable => !m_data.IsEmpty;

    public bool IsBakeCapable => IsPreviewCapable;

    public void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
    {
        BakeGeometry(doc, null, objIds);
    }

    public void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> objIds)
    {
        var bakeUtility = new GH_BakeUtility(OnPingDocument());
        bakeUtility.BakeObjects(m_data, att, doc);
        // Ids baked from every stored goo are added to objIds.
        objIds.AddRange(bakeUtility.BakedIds);
    }

    #endregion
}
