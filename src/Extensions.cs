using UnityEngine;

public static class Extensions
{
	/// <summary>
	/// A uniformly random element of a non-empty array.
	/// </summary>
	public static T RandomItem<T>(this T[] array)
	{
		return array[Random.Range(0, array.Length)];
	}

	/// <summary>
	/// Takes the target's position and rotation.
	/// </summary>
	public static void Set(this Transform transform, Transform target)
	{
		transform.position = target.position;
		transform.rotation = target.rotation;
	}
}
