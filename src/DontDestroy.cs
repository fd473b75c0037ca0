using UnityEngine;

// Use as component for each prefab or object you want to stay alive between scenes
public class DontDestroy : MonoBehaviour
{
	/// <summary>
	/// DontDestroyOnLoad only affects root objects, so this belongs on a root object.
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
}
