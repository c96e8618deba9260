/*
 * Wraps a value of T so Grasshopper can carry, cast, save and preview it. The value's display text
 * and its DisplayBase are built lazily and cached, and setting Value clears both caches so they
 * never describe an old value. Casting in unwraps nested goos before trying conversions, and
 * saving stores the value as a string under the "value" key. Preview and bake calls go through the
 * cached DisplayBase and do nothing when there is none.
 */
using System;
using System.Reflection;
using Cyclops.Attributes;
using Cyclops.GH.Display;
using Cyclops.Interface;
using Cyclops.Rhino3d;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Cyclops.GH.Goos;

public sealed class CyclopsGhGoo<T> : GH_Goo<T>, IGH_PreviewData, IGH_BakeAwareData
{
    /// <summary>
    /// Read once per closed type T from T's TypeInfoAttribute; supplies TypeName and
    /// TypeDescription.
    /// </summary>
    public static readonly TypeInfoAttribute TypeAttribute = typeof(T).GetTypeInfo().GetCustomAttribute<TypeInfoAttribute>();
    private DisplayBase _displayObject;
    private string _displayName;

    public CyclopsGhGoo()
    {
        Value = default;
    }

    public CyclopsGhGoo(T value)
    {
        Value = value;
    }

    public DisplayBase DisplayObject
    {
        get
        {
            // Rebuilt only when missing or reporting invalid, and only for values implementing
            // IPreview; otherwise it stays null.
            if (_displayObject == null || !_displayObject.IsValid())
                if (Value != null)
                {
                    var preview = Value as IPreview;
                    if (preview != null) _displayObject = preview.ToRhinoDisplay();
                }

            return _displayObject;
        }
    }

    private string DisplayName
    {
        get
        {
            if (!string.IsNullOrEmpty(_displayName)) return _displayName;
            if (Value == null) return _displayName = "null";
            _displayName = Value.ToString();
            // An empty ToString falls back to the type's full name; "null" is cached like any
            // other text until Value changes.
            if (string.IsNullOrEmpty(_displayName)) _displayName = Value.GetType().FullName ?? string.Empty;
            return _displayName;
        }
    }

    public override T Value
    {
        get => base.Value;
        set
        {
            // Clearing both caches here keeps DisplayName and DisplayObject in step with the
            // current value.
            _displayName = null;
            _displayObject = null;
            base.Value = value;
        }
    }

    public override string TypeName => TypeAttribute.Name;
    public override string TypeDescription => TypeAttribute.Description;

    public override bool IsValid => Value != null;

    #region Casting

    public override string ToString()
    {
        return DisplayName;
    }

    public override bool CastTo<TQ>(ref TQ target)
    {
        try
        {
            if (Value == null)
                target = default;
            else
                target = (TQ)(object)Value;

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public override bool CastFrom(object source)
    {
        while (true)
        {
            if (source == null) return false;
            var ghGooSource = source as IGH_Goo;
            if (ghGooSource == null) break;
            // Each pass unwraps one goo layer until a non-goo remains; a null at any layer ends
            // with false.
            ghGooSource.CastTo(out source);
        }

        try
        {
            Value = (T)source;
            return true;
        }
        catch (Exception)
        {
            try
            {
                // The dynamic cast applies user-defined conversions found at run time; Value is
                // assigned only after a cast succeeds, so failed attempts leave it unchanged.
                Value = (T)(dynamic)source;
                return true;
            }
            catch (Exception)
            {
                try
                {
                    Value = (T)(dynamic)Rhino3d.Convert.IFromRhino(source);
                    return true;
                }
                catch (Exception)
                {
                }
            }
        }

        return false;
    }

    public override IGH_Goo Duplicate()
    {
        var dup = new CyclopsGhGoo<T>();
        // Value is assigned, not cloned, so a reference-type value is shared by both goos.
        dup.Value = Value;
        return dup;
    }

    #endregion

    #region Serialisation

    public override bool Read(GH_IReader reader)
    {
        if (!base.Read(reader)) return false;
        string data = null;
        // A missing "value" entry leaves Value as it is, which matches Write storing nothing for a
        // null Value.
        if (reader.TryGetString("value", ref data)) Value = Serialization.Serialization.Deserialize<T>(data);
        return true;
    }

    public override bool Write(GH_IWriter writer)
    {
        if (!base.Write(writer)) return false;
        if (Value != null) writer.SetString("value", Serialization.Serialization.Serialize(Value));
        return true;
    }

    #endregion

    #region Display methods

    public void DrawViewportWires(GH_PreviewWireArgs args)
    {
        DisplayObject?.Display(args);
    }

    public void DrawViewportMeshes(GH_PreviewMeshArgs args)
    {
        DisplayObject?.Display(args);
    }

    public BoundingBox ClippingBox => DisplayObject?.BoundingBox ?? BoundingBox.Empty;

    #endregion

    #region BakeAwareObject

    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid objGuid)
    {
        DisplayObject?.BakeGeometry(doc, att);
        // Always reports Guid.Empty and false, whatever the display object baked.
        objGuid = Guid.Empty;
        return false;
    }

    #endregion
}
