/*
 * Gives a component type a global Instance, found lazily with FindObjectOfType and then cached.
 * Unity's null check treats a destroyed instance as missing, so it is looked up again. When no
 * instance exists, the getter logs a message and returns null.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
                if (_instance == null)
                {
					Debug.Log("Error: Could not find an instance of " + typeof(T));
                }
            }

            return _instance;
        }
    }
}
