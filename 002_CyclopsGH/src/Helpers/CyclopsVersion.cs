/*
 * Supplies the assembly file version, and stamps, reads and writes it on versioned components.
 */
using System;
using System.Reflection;
using GH_IO.Serialization;

namespace Cyclops.GH.Helpers;

public static class CyclopsVersion
{
    public static readonly string AssemblyVersion;

    static CyclopsVersion()
    {
        // Stays "not versioned" when the assembly has no AssemblyFileVersionAttribute.
        AssemblyVersion = "not versioned";
        var attr = Assembly.GetExecutingAssembly()?.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
        if (attr.Length > 0)
            AssemblyVersion = (attr[0] as AssemblyFileVersionAttribute)?.Version;
    }

    public static void SetVersion(this IVersionedComponent instance)
    {
        // Only fills an empty Version, so a version already read from a file is kept.
        if (string.IsNullOrEmpty(instance.Version)) instance.Version = AssemblyVersion;
    }

    public static void ReadVersion(this IVersionedComponent instance, GH_IReader reader)
    {
        instance.Version = reader.ItemExists("version") ? reader.GetString("version") : "Pre 0.1.0.0";
    }

    public static void WriteVersion(this IVersionedComponent instance, GH_IWriter writer)
    {
        if (!string.IsNullOrEmpty(instance.Version)) writer.SetString("version", instance.Version);
    }
}
