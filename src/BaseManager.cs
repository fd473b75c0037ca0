/*
 * A generic singleton base for MonoBehaviours. The instance getter finds the first live T in the
 * scene, and StayAlive, when a subclass calls it, registers this object or destroys a duplicate.
 */
using UnityEngine;

public class BaseManager<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;
    public static T instance
    {
        get
        {
            if (_instance == null || _instance.gameObject == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
            }

            return _instance;
        }
    }

    protected void StayAlive()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this as T;
            // Only root objects are made persistent, so a child singleton still unloads with its
            // scene.
            if (transform.parent == null) { DontDestroyOnLoad(gameObject); }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
