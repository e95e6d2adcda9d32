using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parks unused components for reuse. A parked object's GameObject is inactive until it is taken
/// again.
/// </summary>
public class ObjectPool<T> where T : Component
{
    private Stack<T> _parked = new Stack<T>();

    public bool CanGetObject
    {
        get { return _parked.Count > 0; }
    }

    public void Return(T item)
    {
        item.gameObject.SetActive(false);
        _parked.Push(item);
    }

    /// <summary>
    /// Takes a parked object back; check CanGetObject first.
    /// </summary>
    public T SimpleGetObject()
    {
        T item = _parked.Pop();
        item.gameObject.SetActive(true);
        return item;
    }

    /// <summary>
    /// Drops everything without returning or destroying it.
    /// </summary>
    public void Clear()
    {
        _parked.Clear();
    }
}
