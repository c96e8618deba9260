/*
 * Holds the registry, keyed by component type, from which method-based components look up their
 * methods.
 */
using System;
using System.Collections.Generic;
using Cyclops.Attributes;
using Cyclops.Objects;
using Cyclops.Objects.Enums;

namespace Cyclops.GH.Load
{
    public static class CyclopsGhComponents
    {
        public static readonly Dictionary<Type, CyclopsGhTypeInfo> Components = new Dictionary<Type, CyclopsGhTypeInfo>();
    }
}
