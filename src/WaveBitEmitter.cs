/*
 * Fires bursts of fireAmount volleys, at emission volleys per second, separated by random pauses
 * between pauseTimeMin and pauseTimeMax. Each volley launches ShockWaveBit objects around the
 * object's z rotation.
 */
using UnityEngine;

public class WaveBitEmitter : MonoBehaviour
{
	public ShockWaveBit waveBitObj;
	public Color waveColor;
	
	public float minAngle;
	public float maxAngle;

	public float useSpeed;

	public bool emit;
	
	public float emission;
	protected float emitTimer;

	public float pauseTimeMin;
	public float pauseTimeMax;
	protected float pauseTimer;

	public int fireAmount;
	protected int shotsLeft;

	public int fullCircleWaveAmount;

	void Awake()
	{
		pauseTimer = Random.Range(pauseTimeMin, pauseTimeMax);
	}

	void Update()
	{
		if (emit)
		{
			if (shotsLeft <= 0)
			{
				pauseTimer -= GameTime.deltaTime;

				if (pauseTimer <= 0)
				{
					shotsLeft = fireAmount;
					pauseTimer = Random.Range(pauseTimeMin, pauseTimeMax);
				}
			}
			else
			{
				emitTimer -= emission * GameTime.deltaTime;

				if (emitTimer <= 0f)
				{
					emitTimer = 1f;

					float centerA = transform.eulerAngles.z;

					// Splits the circle into fullCircleWaveAmount steps starting at minAngle, and
					// only steps up to maxAngle fire. With 8 steps, minAngle 0 and maxAngle 90,
					// bits leave at 0, 45 and 90.
					float angleStep = 360f / fullCircleWaveAmount;
					float offset = minAngle;
					
					for (int i=0; i<fullCircleWaveAmount; i++)
					{
						float angleA = offset + angleStep * i;
						
						if(angleA >= minAngle && angleA <= maxAngle)
						{
							ShockWaveBit waveBit = waveBitObj.CreateAndPlace<ShockWaveBit>(transform.position);
							waveBit.Launch(useSpeed, centerA + angleA, -1, waveColor);
						}
					}
					
					shotsLeft--;
				}
			}
		}
	}
}
