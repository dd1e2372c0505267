// Stand-in for Prime31's MiniJSON: JSON text to and from Hashtable/ArrayList/double/string/bool/null, through System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
	// MiniJSON reads a comma before a closing bracket, as JSONDocument.Write leaves one.
	private static readonly JsonDocumentOptions k_readerOptions = new JsonDocumentOptions { AllowTrailingCommas = true };
	private static readonly JsonWriterOptions k_writerOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	// An object becomes a Hashtable, an array an ArrayList, a number a double; text that does not parse gives null.
	public static object jsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json, k_readerOptions))
				return Decode(document.RootElement);
		}
		catch (Exception e) when (e is JsonException || e is FormatException)
		{
			return null;
		}
	}

	// Dictionaries, lists, strings, numbers, bools and null; anything else (or a NaN) gives null.
	public static string jsonEncode(object json)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, k_writerOptions))
			{
				if (!Encode(writer, json))
					return null;
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private static object Decode(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
					table[property.Name] = Decode(property.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Decode(item));
				return list;
			case JsonValueKind.String:	return element.GetString();
			case JsonValueKind.Number:	return element.GetDouble();
			case JsonValueKind.True:	return true;
			case JsonValueKind.False:	return false;
			default:					return null;
		}
	}

	private static bool Encode(Utf8JsonWriter writer, object value)
	{
		switch (value)
		{
			case null:			writer.WriteNullValue(); return true;
			case string s:		writer.WriteStringValue(s); return true;
			case char c:		writer.WriteStringValue(c.ToString()); return true;
			case bool b:		writer.WriteBooleanValue(b); return true;
			case double d:		if (!double.IsFinite(d)) return false; writer.WriteNumberValue(d); return true;
			case float f:		if (!float.IsFinite(f)) return false; writer.WriteNumberValue(f); return true;
			case decimal m:		writer.WriteNumberValue(m); return true;
			case ulong u:		writer.WriteNumberValue(u); return true;
			case IDictionary dictionary:
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dictionary)
				{
					writer.WritePropertyName(Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture));
					if (!Encode(writer, entry.Value))
						return false;
				}
				writer.WriteEndObject();
				return true;
			case IList list:
				writer.WriteStartArray();
				foreach (object item in list)
				{
					if (!Encode(writer, item))
						return false;
				}
				writer.WriteEndArray();
				return true;
		}
		// What is left: the other whole-number types (not enums, whose type code is their underlying type's).
		TypeCode code = Type.GetTypeCode(value.GetType());
		if (value is Enum || code < TypeCode.SByte || code > TypeCode.Int64)
			return false;
		writer.WriteNumberValue(Convert.ToInt64(value));
		return true;
	}
}
