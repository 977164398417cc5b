// Stands in for JSONObject, the JSON type of the Unity SocketIO library (global namespace), with
// what the game uses (new, AddField, GetField, str, list) and the text form a socket carries
// (new JSONObject(text), ToString()), read and written with Newtonsoft.Json. An object keeps its
// field names in keys and their values, in the same order, in list; an array keeps its items in
// list; a string keeps its text in str.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL,
	}

	Type type = Type.OBJECT;
	readonly List<string> keys = new List<string>();

	public List<JSONObject> list = new List<JSONObject>();
	public string str;

	// A number's or a bool's value as written.
	JValue value;

	public JSONObject()
	{
	}

	public JSONObject(string text)
	{
		Read(JToken.Parse(text));
	}

	JSONObject(JToken token)
	{
		Read(token);
	}

	void Read(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				type = Type.OBJECT;
				foreach (var property in ((JObject)token).Properties())
					AddField(property.Name, new JSONObject(property.Value));
				break;
			case JTokenType.Array:
				type = Type.ARRAY;
				foreach (var item in (JArray)token)
					list.Add(new JSONObject(item));
				break;
			case JTokenType.String:
				type = Type.STRING;
				str = (string)token;
				break;
			case JTokenType.Integer:
			case JTokenType.Float:
				type = Type.NUMBER;
				value = (JValue)token;
				break;
			case JTokenType.Boolean:
				type = Type.BOOL;
				value = (JValue)token;
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public void AddField(string name, string val)
	{
		var field = new JSONObject();
		field.type = Type.STRING;
		field.str = val;
		AddField(name, field);
	}

	public void AddField(string name, JSONObject obj)
	{
		keys.Add(name);
		list.Add(obj);
	}

	public JSONObject GetField(string name)
	{
		int i = keys.IndexOf(name);
		return i >= 0 ? list[i] : null;
	}

	JToken ToToken()
	{
		switch (type)
		{
			case Type.OBJECT:
				var obj = new JObject();
				for (int i = 0; i < keys.Count; i++)
					obj[keys[i]] = list[i] != null ? list[i].ToToken() : JValue.CreateNull();
				return obj;
			case Type.ARRAY:
				var array = new JArray();
				foreach (var item in list)
					array.Add(item.ToToken());
				return array;
			case Type.STRING:
				return new JValue(str);
			case Type.NUMBER:
			case Type.BOOL:
				return value;
			default:
				return JValue.CreateNull();
		}
	}

	public override string ToString()
	{
		return ToToken().ToString(Formatting.None);
	}
}
