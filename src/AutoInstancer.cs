/*
 * Keeps one live scene object per prefab in a static map from prefab to instance. It reuses a
 * scene object with a matching name before creating a copy. Objects stored as keys count as
 * prefabs, and objects stored as values count as instances.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoInstancer
{
	public enum InstanceState
	{
		prefab,
		instance,
		unknown
	}

	/// <summary>
	/// Keys are the objects passed to Get and values are the scene objects returned for them. The
	/// instances property creates the map on first use.
	/// </summary>
	protected static Dictionary<AutoInstance, AutoInstance> _instances;

	public static Dictionary<AutoInstance, AutoInstance> instances
	{
		get
		{
			if(_instances == null)
			{
				_instances = new Dictionary<AutoInstance, AutoInstance>();
			}
			return _instances;
		}
	}

	public static InstanceState GetState(AutoInstance obj)
	{
		if(instances.ContainsKey(obj))
		{
			return InstanceState.prefab;
		}
		else if(instances.ContainsValue(obj))
		{
			return InstanceState.instance;
		}
		else
		{
			return InstanceState.unknown;
		}
	}

	public static T Get<T>(T prefab) where T : MonoBehaviour, AutoInstance
	{
		// Compared as T, so a destroyed instance counts as null and is replaced below.
		if(instances.ContainsKey(prefab) && (T)instances[prefab] != null)
		{
			return (T)instances[prefab];
		}
		else if(instances.ContainsValue(prefab))
		{
			// A caller that is already a registered instance gets itself back rather than another
			// copy.
			return prefab;
		}

		// Any live object of type T whose name equals the prefab's name is taken as its instance.
		T sceneInstance = GetSceneInstance(prefab);

		if(sceneInstance == null)
		{
			sceneInstance = CreateSceneInstance(prefab);
		}

		instances[prefab] = sceneInstance;
		return sceneInstance;
	}

	protected static T GetSceneInstance<T>(T prefab) where T : MonoBehaviour, AutoInstance
	{
		var instances = GameObject.FindObjectsOfType<T>();
		for(int i=  0; i < instances.Length; i++)
		{
			if(instances[i].name == prefab.name)
			{
				return instances[i];
			}
		}
		return null;
	}

	protected static T CreateSceneInstance<T>(T prefab) where T : MonoBehaviour, AutoInstance
	{
		var spawn = GameObject.Instantiate(prefab);
		// Copies the prefab's name over Instantiate's default clone name, so name lookups in
		// GetSceneInstance find this copy later.
		spawn.name = prefab.gameObject.name;
		return spawn;
	}
}
