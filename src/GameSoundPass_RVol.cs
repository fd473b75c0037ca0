/*
 * Sets a random volume between minVolume and maxVolume on each play.
 */
using UnityEngine;

public class GameSoundPass_RVol : GameSoundPass
{
	public float minVolume;
	public float maxVolume;

	public override void PassAudio(AudioSource source, GameSoundManager.SoundCache cache)
	{
		source.volume = Random.Range(minVolume, maxVolume);
	}
}
