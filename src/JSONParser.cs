/*
 * Deserializes JSON into the game's data types with System.Text.Json, using one shared options
 * object. Fields are read as well as properties, enums can be given by name, and OInt and OShort
 * are read and written as plain numbers.
 */
namespace GR
{
	using System;
	using System.Text.Json;
	using System.Text.Json.Serialization;
	using SRPG;

	public static class JSONParser
	{
		private static readonly JsonSerializerOptions mOptions = CreateOptions();

		private static JsonSerializerOptions CreateOptions()
		{
			JsonSerializerOptions options = new JsonSerializerOptions();
			options.IncludeFields = true;
			options.Converters.Add(new JsonStringEnumConverter());
			options.Converters.Add(new OIntConverter());
			options.Converters.Add(new OShortConverter());
			return options;
		}

		public static T parseJSONObject<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, mOptions);
		}

		private class OIntConverter : JsonConverter<OInt>
		{
			public override OInt Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) { return reader.GetInt32(); }
			public override void Write(Utf8JsonWriter writer, OInt value, JsonSerializerOptions options) { writer.WriteNumberValue(value); }
		}

		private class OShortConverter : JsonConverter<OShort>
		{
			/// <summary>
			/// The value is read as a 32-bit int and becomes an OShort through that type's implicit
			/// conversion.
			/// </summary>
			public override OShort Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) { return reader.GetInt32(); }
			public override void Write(Utf8JsonWriter writer, OShort value, JsonSerializerOptions options) { writer.WriteNumberValue(value); }
		}
	}
}
