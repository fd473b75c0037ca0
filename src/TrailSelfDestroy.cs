/*
 * Destroys the object after it has spent time seconds without a parent.
 */
using UnityEngine;

public class TrailSelfDestroy : MonoBehaviour
{
	public float time;

	void Update()
	{
		if(transform.parent == null)
		{
			time -= GameTime.deltaTime;
			
			if(time <= 0)
			{
				Destroy(gameObject);
			}
		}
	}
}
