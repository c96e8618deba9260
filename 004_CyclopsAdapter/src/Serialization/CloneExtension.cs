namespace Cyclops.Serialization;

public static class CloneExtension
{
    public static T Clone<T>(this T source)
    {
        if (source == null) return default;
        var ser = source.Serialize();
        return ser.Deserialize<T>();
    }
}
