/*
 * Provides a scrolling sine field: WaveX samples it at a world point, and Update drifts the phase
 * offsets x and y over game time.
 */
using UnityEngine;

public class AmbientWaveWorld : BaseManager<AmbientWaveWorld>
{
	public float frequencyOverX;
	public float frequencyOverY;
	public float frequencyOverTimeX;
	public float frequencyOverTimeY;
	
	protected float x;
	protected float y;

	public float WaveX(float worldX, float worldY)
	{
		return Mathf.Sin((worldX+x)*frequencyOverX+(worldY+y)*frequencyOverY);
	}

	void Update()
	{
		x += frequencyOverTimeX*GameTime.deltaTime;
		y += frequencyOverTimeY*GameTime.deltaTime;
	}
}
