/*
 * Extension methods convert values to and from JSON using one shared options object. That object
 * is built on first use, with a polymorphic converter for each abstract ICyclopsData type found at
 * that time.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Cyclops.Serialization.Converters;
using Cyclops.Objects.Generic;

namespace Cyclops.Serialization;

public static class Serialization
{
    /// <summary>
    /// This is null until Options first runs, and every later call reuses it.
    /// </summary>
    static JsonSerializerOptions _options;

    static JsonSerializerOptions Options
    {
        get
        {
            if (_options != null) return _options;

            // Built in full before it is shared, as options lock once they are first used.
            var options = new JsonSerializerOptions
            {
                Converters = { new ColorJsonConverter() },
                WriteIndented = true,
                PropertyNameCaseInsensitive = true,
                IncludeFields = true,
            };

            // IsAbstract is also true for interfaces, so ICyclopsData itself gets a converter.
            // Types from assemblies loaded after this point get none.
            foreach (var type in Converters.Helpers.GetAssignableTypes<ICyclopsData>().Where(x => x.IsAbstract))
                options.Converters.Add((JsonConverter)Activator.CreateInstance(typeof(CyclopsClassConverter<>).MakeGenericType(type)));

            return _options = options;
        }
    }

    public static string Serialize<T>(this T data) => JsonSerializer.Serialize(data, Options);

    public static T Deserialize<T>(this string json) => JsonSerializer.Deserialize<T>(json, Options);
}
