/*
 * Writes values declared as base type T with a "$type" field holding the concrete class's simple
 * name. On read, that field picks the concrete class from those gathered when the converter is
 * constructed.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Cyclops.Objects.Generic;

namespace Cyclops.Serialization.Converters;

public class CyclopsClassConverter<T> : JsonConverter<T> where T : ICyclopsData
{
    private readonly ConcurrentDictionary<string, Type> _knownTypes = new();

    public CyclopsClassConverter()
    {
        // Types are keyed by simple name, so if two types share a name, TryAdd keeps the first
        // found and the other cannot be read back.
        Helpers.GetAssignableTypes<T>().ToList().ForEach(x => _knownTypes.TryAdd(x.Name, x));
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteString("$type", value.GetType().Name);

        // Serializing as the runtime type does not re-enter this converter, because a
        // JsonConverter<T> claims only exactly T. The resulting properties are copied after
        // "$type".
        var element = JsonSerializer.SerializeToElement(value, value.GetType(), options);
        foreach (var property in element.EnumerateObject())
            property.WriteTo(writer);

        writer.WriteEndObject();
    }

    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var root = document.RootElement;

        if (!root.TryGetProperty("$type", out var typeProperty))
            throw new JsonException("Missing '$type' property.");

        var typeName = typeProperty.GetString();
        if (_knownTypes.TryGetValue(typeName, out var type))
        {
            var method = typeof(JsonSerializer)
                .GetMethod("Deserialize", new[] { typeof(string), typeof(JsonSerializerOptions) })
                .MakeGenericMethod(type);
            var json = root.GetRawText();
            // The raw text still holds "$type", and default settings skip it as an unknown member
            // of the concrete type.
            return (T)method.Invoke(null, new object[] { json, options });
        }

        throw new NotSupportedException($"Type {typeName} is not supported");
    }
}
