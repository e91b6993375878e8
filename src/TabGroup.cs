using System;
using UnityEngine;

/// <summary>
/// Shows one child (tab) of its transform and hides the others.
/// </summary>
public class TabGroup : MonoBehaviour
{
    /// <summary>
    /// Shows the child of that name; no such child hides them all.
    /// </summary>
    public void Switch(string name)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(child.name == name);
        }
    }

    /// <summary>
    /// Shows the child at that index; -1 hides them all.
    /// </summary>
    public void Switch(int index)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }

    /// <summary>
    /// Shows the child named after the enum member.
    /// </summary>
    public void Switch(Enum value)
    {
        Switch(value.ToString());
    }
}
