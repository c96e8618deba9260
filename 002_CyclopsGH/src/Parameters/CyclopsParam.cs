/*
 * Grasshopper parameter holding CyclopsGhGoo<T> items, with its name and ComponentGuid taken from
 * attributes on T. Its preview converts the whole volatile data tree into one cached DisplayBase
 * through ConvertBase. That object is dropped on every ExpireSolution, and Grasshopper's standard
 * preview is used whenever no display object exists. Baking hands all stored goos to
 * GH_BakeUtility.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cyclops.Attributes;
using Cyclops.GH.Display;
using Cyclops.GH.Goos;
using Cyclops.Helpers;
using Cyclops.Interface;
using Cyclops.Properties;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Cyclops.GH.Parameters;

public class CyclopsParam<T> : GH_Param<CyclopsGhGoo<T>>, IGH_PreviewObject, IGH_BakeAwareObject
{
    private static readonly ParamAttribute _paramInfoAttribute =
        typeof(T).GetTypeInfo().GetCustomAttribute<ParamAttribute>(false);

    private DisplayBase _displayObject;

    public DisplayBase DisplayObject
    {
        get
        {
            // Built only when there is data and T implements IPreview, and rebuilt once the cached
            // object reports invalid.
            if (_displayObject == null || !_displayObject.IsValid())
                if (!m_data.IsEmpty && typeof(IPreview).IsAssignableFrom(typeof(T)))
                    _displayObject = VolatileData.ToRhinoDisplay();
            return _displayObject;
        }
    }

    public override void ExpireSolution(bool recompute)
    {
        // Cleared before the base expires so the next preview reflects the new solution.
        _displayObject = null;
        base.ExpireSolution(recompute);
    }

    public CyclopsParam()
        : base(new GH_InstanceDescription(CyclopsGhGoo<T>.TypeAttribute.Name, CyclopsGhGoo<T>.TypeAttribute.NickName,
            CyclopsGhGoo<T>.TypeAttribute.Description, "Cyclops", "Utility"))
    {
    }


    /// <summary>
    /// The resource name is the icon prefix plus T's short name, e.g. T named Wall gives the prefix
    /// followed by "Wall".
    /// </summary>
    protected override System.Drawing.Bitmap Icon => ResourceHelpers.GetResource(Resources.PrefixParameterIcon + typeof(T).Name);

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public override Guid ComponentGuid => _paramInfoAttribute.Guid;


    #region Display comnponents

    public void DrawViewportWires(IGH_PreviewArgs args)
    {
        if (DisplayObject == null)
        {
            Preview_DrawWires(args);
            return;
        }

        // A selected parameter draws with the selection colour and an unselected one with the
        // normal wire colour, both at the default curve thickness.
        var previewArgs = Attributes.GetTopLevel.Selected
            ? new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour_Selected,
                args.DefaultCurveThickness)
            : new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour, args.DefaultCurveThickness);
        DisplayObject.Display(previewArgs);
    }

    public void DrawViewportMeshes(IGH_PreviewArgs args)
    {
        if (DisplayObject == null)
        {
            Preview_DrawMeshes(args);
            return;
        }

        var previewArgs = Attributes.GetTopLevel.Selected
            ? new GH_PreviewMeshArgs(args.Viewport, args.Display, args.ShadeMaterial_Selected, args.MeshingParameters)
            : new GH_PreviewMeshArgs(args.Viewport, args.Display, args.ShadeMaterial, args.MeshingParameters);
        DisplayObject.Display(previewArgs);
    }

    public bool Hidden { get; set; }

    public BoundingBox ClippingBox => DisplayObject?.BoundingBox ?? Preview_ComputeClippingBox();

    #endregion

    #region BakeCapableObject

    /// <summary>
    /// Same condition DisplayObject uses to build its cache; IsBakeCapable mirrors it.
    /// </summary>
    public bool IsPreviewCapable => !m_data.IsEmpty && typeof(IPreview).IsAssignableFrom(typeof(T));

    public bool IsBakeCapable => IsPreviewCapable;

    public void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
    {
        BakeGeometry(doc, null, objIds);
    }

    public void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> objIds)
    {
        var bakeUtility = new GH_BakeUtility(OnPingDocument());
        bakeUtility.BakeObjects(m_data, att, doc);
        // Baked ids are appended to objIds rather than replacing what the caller already holds.
        objIds.AddRange(bakeUtility.BakedIds);
    }

    #endregion
}
