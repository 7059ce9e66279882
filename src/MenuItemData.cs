/*
 * Mirrors one JSON menu entry for JsonUtility, matched by field name; children holds nested
 * entries of the same shape.
 */
using System;
using UnityEngine;
[Serializable]
public class MenuItemData
{
    public string name;
    public string img;
    public string objectName;
    public int price;
    public bool stored;
    public MenuItemData[] children;

    public static MenuItemData CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<MenuItemData>(jsonString);
    }
}
