using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Effect objects by name: Spawn hands back a hidden one of that name when there is one, else a
/// new one.
/// </summary>
public class ParticlePool
{
    List<Transform> items = new List<Transform>();

    public Transform Spawn(string name)
    {
        items.RemoveAll(o => o == null);
        Transform item = items.Find(o => o.name == name && !o.gameObject.activeSelf);
        if (item == null)
        {
            item = new GameObject(name).transform;
            items.Add(item);
        }
        item.gameObject.SetActive(true);
        return item;
    }
}
