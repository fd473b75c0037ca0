/*
 * Sets the local position to drift.value straight up each frame, which zeroes x and z.
 */
using UnityEngine;
using static LivelyEffects;

public class VisionDrift : MonoBehaviour
{
	public SinusValue drift;

	void Update()
	{
		drift.Update(GameTime.deltaTime);

		transform.localPosition = Vector3.up * drift.value;
	}
}
