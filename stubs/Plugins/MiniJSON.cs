// Stand-in of the MiniJSON plug-in (MiniJSON.Json), which the game uses to write request bodies and read replies.
// It hands on to System.Text.Json: objects come back as Dictionary<string,object>, arrays as List<object>,
// integers as long, other numbers as double, then bool, string and null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Parses a JSON text; null for null or malformed input, as MiniJSON does.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		// Writes dictionaries, lists, strings, numbers, bools and null as JSON text.
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> table = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					table[property.Name] = ToObject(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long integer;
				if (element.TryGetInt64(out integer))
				{
					return integer;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		private static void Write(Utf8JsonWriter writer, object obj)
		{
			if (obj == null)
			{
				writer.WriteNullValue();
			}
			else if (obj is string || obj is char)
			{
				writer.WriteStringValue(obj.ToString());
			}
			else if (obj is bool)
			{
				writer.WriteBooleanValue((bool)obj);
			}
			else if (obj is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)obj)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (obj is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)obj)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (obj is float || obj is double || obj is decimal)
			{
				writer.WriteNumberValue(Convert.ToDouble(obj, CultureInfo.InvariantCulture));
			}
			else if (obj is IConvertible)
			{
				writer.WriteNumberValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteStringValue(obj.ToString());
			}
		}
	}
}
