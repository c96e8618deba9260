/*
 * Deep-copies a value by a JSON round trip with the shared options; null yields default.
 */
namespace Cyclops.Serialization;

public static class CloneExtension
{
    public static T Clone<T>(this T source)
    {
        if (source == null) return default;
        return source.Serialize().Deserialize<T>();
    }
}
