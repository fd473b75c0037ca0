/*
 * Lazily finds this component's single scene instance through AutoInstancer, and caches it only
 * when this object is that instance.
 */
using UnityEngine;

public class AutoInstanceObj<T> : MonoBehaviour, AutoInstance where T : MonoBehaviour, AutoInstance
{
	protected T _instance;
	public T instance
	{
		get
		{
			T tr = _instance;
			if(_instance == null || _instance.gameObject == null)
			{
				AutoInstance g = AutoInstancer.Get(this);
				tr = (T)g;

				if(this == tr)
				{
					_instance = tr;
				}
			}
			return tr;
		}
	}
}
