// Stand-in for the JsonFx.Json library (JsonReader, JsonWriter, their settings and the JsonConverter base),
// handing the work to System.Text.Json. Public fields and public properties are written; public fields and
// settable public properties are read back; unknown members are ignored; enums are written by name.
// A type that a registered JsonConverter supports goes through it as a JSON object.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonFx.Json
{
	/// <summary>
	/// Turns a value of a supported type into a dictionary of simple JSON values (string, number, bool,
	/// null) and back. On read, numbers arrive as int where they fit, else long, else double.
	/// </summary>
	public abstract class JsonConverter
	{
		public abstract bool SupportsType(Type t);

		public abstract Dictionary<string, object> WriteJson(Type type, object value);

		public abstract object ReadJson(Type type, Dictionary<string, object> value);
	}

	public class JsonReaderSettings
	{
		internal List<JsonConverter> _converters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter)
		{
			_converters.Add(converter);
		}
	}

	public class JsonWriterSettings
	{
		internal List<JsonConverter> _converters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter)
		{
			_converters.Add(converter);
		}
	}

	public class JsonReader
	{
		private string _input;
		private JsonReaderSettings _settings;

		public JsonReader(string input, JsonReaderSettings settings)
		{
			_input = input;
			_settings = settings ?? new JsonReaderSettings();
		}

		/// <summary>Creates T with its parameterless constructor, so members missing from the text keep their initial values.</summary>
		public T Deserialize<T>()
		{
			return JsonSerializer.Deserialize<T>(_input, JsonOptions.Create(_settings._converters));
		}
	}

	public class JsonWriter
	{
		private StringBuilder _output;
		private JsonWriterSettings _settings;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			_output = output;
			_settings = settings ?? new JsonWriterSettings();
		}

		public void Write(object value)
		{
			Type type = value == null ? typeof(object) : value.GetType();
			_output.Append(JsonSerializer.Serialize(value, type, JsonOptions.Create(_settings._converters)));
		}
	}

	internal static class JsonOptions
	{
		// Options are costly to build, so they are kept per list of converter types.
		private static Dictionary<string, JsonSerializerOptions> _cache = new Dictionary<string, JsonSerializerOptions>();

		public static JsonSerializerOptions Create(List<JsonConverter> converters)
		{
			StringBuilder key = new StringBuilder();
			foreach(JsonConverter converter in converters)
			{
				key.Append(converter.GetType().AssemblyQualifiedName).Append(';');
			}
			JsonSerializerOptions options;
			if(_cache.TryGetValue(key.ToString(), out options))
			{
				return options;
			}

			options = new JsonSerializerOptions();
			options.IncludeFields = true;
			options.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals | JsonNumberHandling.AllowReadingFromString;
			if(converters.Count > 0)
			{
				options.Converters.Add(new ConverterBridge(new List<JsonConverter>(converters)));
			}
			options.Converters.Add(new JsonStringEnumConverter());
			_cache[key.ToString()] = options;
			return options;
		}
	}

	internal class ConverterBridge : JsonConverterFactory
	{
		private List<JsonConverter> _converters;

		public ConverterBridge(List<JsonConverter> converters)
		{
			_converters = converters;
		}

		public override bool CanConvert(Type typeToConvert)
		{
			return Find(typeToConvert) != null;
		}

		public override System.Text.Json.Serialization.JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
		{
			Type bridgeType = typeof(Bridge<>).MakeGenericType(typeToConvert);
			return (System.Text.Json.Serialization.JsonConverter)Activator.CreateInstance(bridgeType, Find(typeToConvert));
		}

		private JsonConverter Find(Type type)
		{
			foreach(JsonConverter converter in _converters)
			{
				if(converter.SupportsType(type))
				{
					return converter;
				}
			}
			return null;
		}

		private class Bridge<T> : JsonConverter<T>
		{
			private JsonConverter _converter;

			public Bridge(JsonConverter converter)
			{
				_converter = converter;
			}

			public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				if(reader.TokenType != JsonTokenType.StartObject)
				{
					throw new JsonException("Expected an object for " + typeToConvert.Name);
				}
				Dictionary<string, object> values = new Dictionary<string, object>();
				using(JsonDocument document = JsonDocument.ParseValue(ref reader))
				{
					foreach(JsonProperty property in document.RootElement.EnumerateObject())
					{
						values[property.Name] = ToSimpleValue(property.Value);
					}
				}
				return (T)_converter.ReadJson(typeToConvert, values);
			}

			public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
			{
				Dictionary<string, object> values = _converter.WriteJson(typeof(T), value);
				if(values == null)
				{
					writer.WriteNullValue();
					return;
				}
				writer.WriteStartObject();
				foreach(KeyValuePair<string, object> pair in values)
				{
					writer.WritePropertyName(pair.Key);
					if(pair.Value == null)
					{
						writer.WriteNullValue();
					}
					else
					{
						JsonSerializer.Serialize(writer, pair.Value, pair.Value.GetType(), options);
					}
				}
				writer.WriteEndObject();
			}
		}

		private static object ToSimpleValue(JsonElement element)
		{
			switch(element.ValueKind)
			{
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.Number:
					int i;
					long l;
					if(element.TryGetInt32(out i))
					{
						return i;
					}
					if(element.TryGetInt64(out l))
					{
						return l;
					}
					return element.GetDouble();
				case JsonValueKind.Object:
					Dictionary<string, object> values = new Dictionary<string, object>();
					foreach(JsonProperty property in element.EnumerateObject())
					{
						values[property.Name] = ToSimpleValue(property.Value);
					}
					return values;
				case JsonValueKind.Array:
					List<object> items = new List<object>();
					foreach(JsonElement item in element.EnumerateArray())
					{
						items.Add(ToSimpleValue(item));
					}
					return items.ToArray();
				default:
					return null;
			}
		}
	}
}
