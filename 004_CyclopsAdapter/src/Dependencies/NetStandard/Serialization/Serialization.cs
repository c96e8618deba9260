using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Cyclops.Serialization.Converters;
using Cyclops.Objects.Generic;

namespace Cyclops.Serialization;

public static class Serialization
{
    static JsonSerializerOptions _options;

    static JsonSerializerOptions Options
    {
        get
        {
            if (_options != null) return _options;

            _options = new JsonSerializerOptions
            {
                Converters = { new ColorJsonConverter() },
                WriteIndented = true,
                PropertyNameCaseInsensitive = true,
                IncludeFields = true,
            };

            foreach (var type in Converters.Helpers.GetAssignableTypes<ICyclopsData>().Where(x => x.IsAbstract))
                _options.Converters.Add((JsonConverter)Activator.CreateInstance(typeof(CyclopsClassConverter<>).MakeGenericType(type)));

            return _options;
        }
    }

    public static string Serialize<T>(this T data) => JsonSerializer.Serialize(data, Options);

    public static T Deserialize<T>(this string json) => JsonSerializer.Deserialize<T>(json, Options);
}
