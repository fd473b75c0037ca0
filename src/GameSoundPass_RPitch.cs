/*
 * Sets a random pitch between minPitch and maxPitch on each play.
 */
using UnityEngine;

public class GameSoundPass_RPitch : GameSoundPass
{
	public float minPitch;
	public float maxPitch;
	
	public override void PassAudio(AudioSource source, GameSoundManager.SoundCache cache)
	{
		source.pitch = Random.Range(minPitch, maxPitch);
	}
}
