/*
 * Keeps one shared map from runtime type to a converter producing a DisplayBase; registering a
 * type again replaces its converter.
 */
using System;
using System.Collections.Generic;

namespace Cyclops.GH.Display;

public static class ConvertBase
{
    private static readonly Dictionary<Type, Func<object, DisplayBase>> _converterRegistry = new();

    public static void RegisterConverter<T>(Func<T, DisplayBase> converter)
    {
        _converterRegistry[typeof(T)] = x => converter((T)x);
    }

    public static DisplayBase ToRhinoDisplay(this object obj)
    {
        var type = obj.GetType();
        // Only an exact type match counts, so a subclass of a registered type yields null.
        return _converterRegistry.TryGetValue(type, out var converter) ? converter(obj) : null;
    }
}
