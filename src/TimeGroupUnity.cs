using UnityEngine;

//On same object to syncronize values between Unity Time and objects using different time scales. TimeGroup -> Traits/Unity Physics/Unity Mesh Effects. Anything that uses unity time needs to be on the same object the timegroup is on
public class TimeGroupUnity : MonoBehaviour
{
	protected TimeGroup timeGroup;
	protected float fixedTimeStep;

	void Awake()
	{
		timeGroup = gameObject.GetComponent<TimeGroup>();
		// The base step is captured once so scaling does not compound, e.g. 0.02 at scale 0.5
		// becomes 0.01.
		fixedTimeStep = Time.fixedDeltaTime;
	}

	void Update()
	{
		// Drives Unity's global time from this group, so physics and anything on Unity time follow
		// its scale.
		Time.timeScale = timeGroup.timeScale;
		Time.fixedDeltaTime = fixedTimeStep * timeGroup.timeScale;
	}
}
