/*
 * Holds an array of ContextGroup entries, parsed together from one JSON string.
 */
using System;
using UnityEngine;

[Serializable]
public class ContextMap {
	public ContextGroup[] groups;

	public static ContextMap CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<ContextMap>(jsonString);
	}
}
