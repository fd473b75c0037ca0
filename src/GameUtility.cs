using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: angles, type checks, layer masks, colours and deep copies.
/// </summary>
public static class GameUtility
{
	/// <summary>
	/// Degrees clockwise from up: (1,0) gives 90, (0,-1) gives 180 and (-1,0) gives -90.
	/// </summary>
	public static float GetAngle(Vector2 direction)
	{
		return Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// True when type is ofType or derives from it; false for null.
	/// </summary>
	public static bool IsOfType(Type type, Type ofType)
	{
		return type != null && (type == ofType || type.IsSubclassOf(ofType));
	}

	public static bool IsOfType(object obj, Type ofType)
	{
		return obj != null && IsOfType(obj.GetType(), ofType);
	}

	public static bool IsInLayerMask(GameObject obj, LayerMask mask)
	{
		return (mask.value & (1 << obj.layer)) != 0;
	}

	public static Color SetAlpha(Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}

	/// <summary>
	/// Rotates counterclockwise by degrees: (1,0) by 90 gives (0,1).
	/// </summary>
	public static Vector2 RotateVector2(Vector2 vector, float degrees)
	{
		float rad = degrees * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);
		return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
	}

	/// <summary>
	/// A full copy through a BinaryFormatter round trip, so the type must be [Serializable].
	/// </summary>
	public static T DeepClone<T>(T obj)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, obj);
			stream.Position = 0;
			return (T)formatter.Deserialize(stream);
		}
	}
}
