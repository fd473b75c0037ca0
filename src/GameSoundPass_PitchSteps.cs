/*
 * Raises the pitch step by step when a sound repeats quickly, and resets after stopTime without a
 * play.
 */
using UnityEngine;

public class GameSoundPass_PitchSteps : GameSoundPass
{
	public class PitchStepsData : GameSoundPassData
	{
		public float lastTime;
		public int step;
	}
	
	public float stopTime;
	
	public float startingPitch;
	public float pitchAdd;
	public float minimumPitch;
	public float maximumPitch;

	public float randomVariance;

	
	public override GameSoundPassData GetData ()
	{
		return new PitchStepsData() { lastTime = 0, step = 0 };
	}
	public override void PassAudio(AudioSource source, GameSoundManager.SoundCache cache)
	{
		PitchStepsData data = (PitchStepsData)cache.passData[this];
		float nowTime = Time.timeSinceLevelLoad;
		// The step resets after a gap longer than stopTime, or when the level clock went back, as
		// after a level load.
		if (data.lastTime + stopTime < nowTime || nowTime < data.lastTime)
		{
			data.step = 0;
		}

		// The random offset is added after the clamp. Example: start 1 and add 0.1 give 1.2 on the
		// third quick play.
		source.pitch = Mathf.Clamp(startingPitch + (pitchAdd*data.step), minimumPitch, maximumPitch) + Random.Range(0,randomVariance);
		
		data.step++;
		data.lastTime = Time.timeSinceLevelLoad;
	}
}
