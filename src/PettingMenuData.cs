/*
 * Wraps the top-level items array so JsonUtility can parse the whole menu JSON.
 */
using System;
using UnityEngine;
[Serializable]
public class PettingMenuData
{
    public MenuItemData[] items;
    public static PettingMenuData CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<PettingMenuData>(jsonString);
    }
}
