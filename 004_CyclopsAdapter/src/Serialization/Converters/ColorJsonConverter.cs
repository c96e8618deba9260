/*
 * Stores a Color as a JSON string: its name if it is a named color, otherwise its signed ARGB
 * integer, so opaque red built from components writes "-65536". Reading tries integer parsing
 * first and falls back to a name lookup.
 */
using System;
using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyclops.Serialization.Converters;

public class ColorJsonConverter : JsonConverter<Color>
{
    public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var text = reader.GetString();
        if (int.TryParse(text, out var argb)) return Color.FromArgb(argb);
        return Color.FromName(text);
    }

    public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.IsNamedColor ? value.Name : value.ToArgb().ToString());
    }
}
