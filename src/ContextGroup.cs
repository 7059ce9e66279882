/*
 * A named list of integers that JsonUtility fills from JSON, matching public fields by name.
 */
using System;
using UnityEngine;

[Serializable]
public class ContextGroup {
	public string name;
	public int[] items;

	public static ContextGroup CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<ContextGroup>(jsonString);
	}
}
