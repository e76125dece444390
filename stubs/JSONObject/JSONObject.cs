// A small replacement for the JSON library the game scripts use, written from their calls only
// (CurveObject SaveCurve / LoadCurve / GetDataCurve, CurveCollection LoadCurveCollection /
// LoadFromDirectory, JourneyPlannerGameController EventSetup). Parsing is done by
// System.Text.Json; the result is converted into JSONObject values.
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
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

	// Set for numbers that are whole (added as int, or parsed as an integer), so they print exactly.
	bool isInteger;
	long integer;

	JSONObject() { }

	/// <summary>Parses JSON text; unparsable text gives a value of type NULL.</summary>
	public JSONObject(string text)
	{
		if(text == null)
			return;
		if(text.Length > 0 && text[0] == '\uFEFF')
			text = text.Substring(1);
		try
		{
			using(JsonDocument doc = JsonDocument.Parse(text))
				CopyFrom(FromElement(doc.RootElement));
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

	public void AddField(string name, int value)
	{
		AddField(name, Number(value, true, value));
	}

	public void AddField(string name, float value)
	{
		AddField(name, Number(value, false, 0));
	}

	public void AddField(string name, bool value)
	{
		AddField(name, new JSONObject { type = Type.BOOL, b = value });
	}

	public void AddField(string name, string value)
	{
		AddField(name, value == null ? new JSONObject() : new JSONObject { type = Type.STRING, str = value });
	}

	public void AddField(string name, JSONObject value)
	{
		if(type != Type.OBJECT)
			Become(Type.OBJECT);
		keys.Add(name);
		list.Add(value ?? new JSONObject());
	}

	public void Add(JSONObject value)
	{
		if(type != Type.ARRAY)
			Become(Type.ARRAY);
		list.Add(value ?? new JSONObject());
	}

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys.Contains(name);
	}

	/// <summary>The first field with this name, or null when there is none.</summary>
	public JSONObject GetField(string name)
	{
		if(type != Type.OBJECT)
			return null;
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public string Print(bool pretty = false)
	{
		ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
		JsonWriterOptions options = new JsonWriterOptions
		{
			Indented = pretty,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			SkipValidation = true,
		};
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
				if(isInteger)
					writer.WriteNumberValue(integer);
				else if(float.IsFinite(n))
					writer.WriteNumberValue(n); // shortest round-trippable form, invariant culture
				else
					writer.WriteNullValue(); // JSON has no NaN or Infinity
				break;
			case Type.BOOL:
				writer.WriteBooleanValue(b);
				break;
			case Type.OBJECT:
				writer.WriteStartObject();
				for(int i = 0; i < list.Count; i++)
				{
					writer.WritePropertyName(keys[i] ?? "");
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

	void Become(Type newType)
	{
		if(type == Type.OBJECT || type == Type.ARRAY)
			throw new System.InvalidOperationException("JSONObject: cannot turn an " + type + " into an " + newType + ".");
		CopyFrom(new JSONObject());
		type = newType;
		list = new List<JSONObject>();
		keys = newType == Type.OBJECT ? new List<string>() : null;
	}

	void CopyFrom(JSONObject other)
	{
		type = other.type;
		list = other.list;
		keys = other.keys;
		n = other.n;
		b = other.b;
		str = other.str;
		isInteger = other.isInteger;
		integer = other.integer;
	}

	static JSONObject Number(float value, bool whole, long wholeValue)
	{
		return new JSONObject { type = Type.NUMBER, n = value, isInteger = whole, integer = wholeValue };
	}

	static JSONObject FromElement(JsonElement element)
	{
		switch(element.ValueKind)
		{
			case JsonValueKind.String:
				return new JSONObject { type = Type.STRING, str = element.GetString() };
			case JsonValueKind.Number:
				if(element.TryGetInt64(out long whole))
					return Number(whole, true, whole);
				double.TryParse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
				return Number((float)d, false, 0);
			case JsonValueKind.True:
			case JsonValueKind.False:
				return new JSONObject { type = Type.BOOL, b = element.GetBoolean() };
			case JsonValueKind.Object:
				JSONObject obj = Create();
				obj.Become(Type.OBJECT);
				foreach(JsonProperty property in element.EnumerateObject())
					obj.AddField(property.Name, FromElement(property.Value));
				return obj;
			case JsonValueKind.Array:
				JSONObject array = Create();
				array.Become(Type.ARRAY);
				foreach(JsonElement item in element.EnumerateArray())
					array.Add(FromElement(item));
				return array;
			default:
				return new JSONObject();
		}
	}
}
