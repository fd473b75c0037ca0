/*
 * Tilts the x and y angles by the sine and cosine of a running phase, tracing a circle of radius
 * strength degrees while leaving z unchanged.
 */
using UnityEngine;

public class SunLightWiggle : MonoBehaviour
{
	public float strength;
	public float frequency;

	protected float t;

	void Update()
	{
		t += frequency * GameTime.deltaTime;

		Vector3 angles = transform.localEulerAngles;

		angles.x = Mathf.Sin(t) * strength;
		angles.y = Mathf.Cos(t) * strength;

		transform.localEulerAngles = angles;
	}
}
