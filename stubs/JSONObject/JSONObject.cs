// A small replacement for the JSON library the game scripts use, written from their calls only
// (CurveObject SaveCurve / LoadCurve / GetDataCurve, CurveCollection LoadCurveCollection /
// LoadFromDirectory, JourneyPlannerGameController EventSetup). Parsing is done by
// System.Text.Json; the result is converted into JSONObject values.
using System.Buffers;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	/// <summary>Elements of an array, or the values of an object's fields in order; null for other types.</summary>
	public List<JSONObject> list;
	/// <summary>Field names of an object, parallel to list; null for other types.</summary>
	public List<string> keys;
	public float n;
	public bool b;
	public string str;

	JSONObject() { }

	/// <summary>Parses JSON text; unparsable text gives a value of type NULL.</summary>
	public JSONObject(string text)
	{
		try
		{
			using(JsonDocument doc = JsonDocument.Parse(text.TrimStart('\uFEFF')))
			{
				JSONObject parsed = FromElement(doc.RootElement);
				type = parsed.type;
				list = parsed.list;
				keys = parsed.keys;
				n = parsed.n;
				b = parsed.b;
				str = parsed.str;
			}
		}
		catch(JsonException)
		{
			// Leaves this value as NULL.
		}
	}

	/// <summary>A new empty value: becomes an object on AddField, an array on Add.</summary>
	public static JSONObject Create()
	{
		return new JSONObject();
	}

	public static JSONObject Create(string text)
	{
		return new JSONObject(text);
	}

	public void AddField(string name, float value)
	{
		AddField(name, new JSONObject { type = Type.NUMBER, n = value });
	}

	public void AddField(string name, bool value)
	{
		AddField(name, new JSONObject { type = Type.BOOL, b = value });
	}

	public void AddField(string name, string value)
	{
		AddField(name, new JSONObject { type = Type.STRING, str = value });
	}

	public void AddField(string name, JSONObject value)
	{
		if(type != Type.OBJECT)
		{
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
		}
		keys.Add(name);
		list.Add(value);
	}

	public void Add(JSONObject value)
	{
		if(type != Type.ARRAY)
		{
			type = Type.ARRAY;
			list = new List<JSONObject>();
		}
		list.Add(value);
	}

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys.Contains(name);
	}

	/// <summary>The first field with this name, or null when there is none.</summary>
	public JSONObject GetField(string name)
	{
		return HasField(name) ? list[keys.IndexOf(name)] : null;
	}

	public string Print(bool pretty = false)
	{
		ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
		JsonWriterOptions options = new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		using(Utf8JsonWriter writer = new Utf8JsonWriter(buffer, options))
			Write(writer);
		return Encoding.UTF8.GetString(buffer.WrittenSpan);
	}

	void Write(Utf8JsonWriter writer)
	{
		switch(type)
		{
			case Type.STRING:
				writer.WriteStringValue(str);
				break;
			case Type.NUMBER:
				writer.WriteNumberValue(n); // shortest round-trippable form, invariant culture
				break;
			case Type.BOOL:
				writer.WriteBooleanValue(b);
				break;
			case Type.OBJECT:
				writer.WriteStartObject();
				for(int i = 0; i < list.Count; i++)
				{
					writer.WritePropertyName(keys[i]);
					list[i].Write(writer);
				}
				writer.WriteEndObject();
				break;
			case Type.ARRAY:
				writer.WriteStartArray();
				foreach(JSONObject element in list)
					element.Write(writer);
				writer.WriteEndArray();
				break;
			default:
				writer.WriteNullValue();
				break;
		}
	}

	static JSONObject FromElement(JsonElement element)
	{
		JSONObject value = new JSONObject();
		switch(element.ValueKind)
		{
			case JsonValueKind.String:
				value.type = Type.STRING;
				value.str = element.GetString();
				break;
			case JsonValueKind.Number:
				value.type = Type.NUMBER;
				value.n = element.GetSingle();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				value.type = Type.BOOL;
				value.b = element.GetBoolean();
				break;
			case JsonValueKind.Object:
				value.type = Type.OBJECT;
				value.list = new List<JSONObject>();
				value.keys = new List<string>();
				foreach(JsonProperty property in element.EnumerateObject())
					value.AddField(property.Name, FromElement(property.Value));
				break;
			case JsonValueKind.Array:
				value.type = Type.ARRAY;
				value.list = new List<JSONObject>();
				foreach(JsonElement item in element.EnumerateArray())
					value.Add(FromElement(item));
				break;
		}
		return value;
	}
}
