/*
 * A registry of singleton behaviours keyed by type. Get returns the registered object, or finds
 * one in the scene and caches it. KeepAlive registers the first caller for a type, makes it
 * persistent if it is a root object, and destroys later duplicates.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Singleton
{
    protected static Dictionary<Type, ISingleton> _singletons;
    public static Dictionary<Type, ISingleton> singletons
    {
        get
        {
            if (_singletons == null) { _singletons = new Dictionary<Type, ISingleton>(); }
            return _singletons;
        }
    }

    public static T Get<T>() where T : MonoBehaviour, ISingleton
    {
        Type type = typeof(T);
        if (singletons.ContainsKey(type)) { return (T)singletons[type]; }
        T behaviour = GameObject.FindObjectOfType<T>();
        // A null result is not cached, so later calls search the scene again.
        if (behaviour != null) { singletons.Add(type, behaviour); }
        return behaviour;
    }

    public static bool KeepAlive<T>(T keep) where T : MonoBehaviour, ISingleton
    {
        Type type = typeof(T);

        // The key is the generic T, so registering through a base type and through a derived type
        // fills separate slots.
        if (!singletons.ContainsKey(type) || ((T)singletons[type]) == keep)
        {
            if (keep.transform.parent == null) { GameObject.DontDestroyOnLoad(keep.gameObject); }

            singletons[type] = keep;

            return true;
        }

        GameObject.Destroy(keep.gameObject);
        return false;
    }
}
