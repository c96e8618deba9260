/*
 * Lists the types assignable to T from T's own assembly and from already-loaded assemblies that
 * reference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cyclops.Serialization.Converters;

public class Helpers
{
    public static IEnumerable<Type> GetAssignableTypes<T>()
    {
        var assemblies = new List<Assembly> { typeof(T).Assembly };
        assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies()
            .Where(x => x.GetReferencedAssemblies().Any(y => y.Name == typeof(T).Assembly.GetName().Name)));

        // The result includes T itself and any abstract or interface subtypes. Assemblies loaded
        // after this call are not seen.
        return assemblies.SelectMany(GetLoadableTypes).Where(p => typeof(T).IsAssignableFrom(p));
    }

    public static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        if (assembly == null) throw new ArgumentNullException(nameof(assembly));

        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            // On a partial load failure, the types that did load are still returned.
            return e.Types.Where(t => t != null);
        }
    }
}
