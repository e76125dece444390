// A small replacement for the JSON library the game scripts use, written from their calls only:
// conversions between engine values (Vector3, AnimationCurve) and JSONObject.
using System.Collections.Generic;
using UnityEngine;

public static class JSONTemplates
{
	/// <summary>An object {"x":..,"y":..,"z":..}.</summary>
	public static JSONObject FromVector3(Vector3 v)
	{
		JSONObject obj = JSONObject.Create();
		obj.AddField("x", v.x);
		obj.AddField("y", v.y);
		obj.AddField("z", v.z);
		return obj;
	}

	/// <summary>Missing fields read as 0.</summary>
	public static Vector3 ToVector3(JSONObject obj)
	{
		return new Vector3(Number(obj, "x"), Number(obj, "y"), Number(obj, "z"));
	}

	/// <summary>An array of keyframe objects {"time","value","inTangent","outTangent"}; a null curve gives an empty array.</summary>
	public static JSONObject FromAnimationCurve(AnimationCurve curve)
	{
		JSONObject array = JSONObject.Create();
		array.type = JSONObject.Type.ARRAY;
		array.list = new List<JSONObject>();
		if(curve == null)
			return array;
		foreach(Keyframe key in curve.keys)
		{
			JSONObject k = JSONObject.Create();
			k.AddField("time", key.time);
			k.AddField("value", key.value);
			k.AddField("inTangent", key.inTangent);
			k.AddField("outTangent", key.outTangent);
			array.Add(k);
		}
		return array;
	}

	/// <summary>A new curve from the keyframe objects; an empty or missing list gives a curve with no keys.</summary>
	public static AnimationCurve ToAnimationCurve(JSONObject obj)
	{
		List<Keyframe> keys = new List<Keyframe>();
		if(obj.list != null)
		{
			foreach(JSONObject k in obj.list)
				keys.Add(new Keyframe(Number(k, "time"), Number(k, "value"), Number(k, "inTangent"), Number(k, "outTangent")));
		}
		return new AnimationCurve(keys.ToArray());
	}

	static float Number(JSONObject obj, string name)
	{
		return obj.HasField(name) ? obj.GetField(name).n : 0f;
	}
}
