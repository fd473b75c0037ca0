/*
 * Base for per-play steps that adjust a pooled AudioSource; GetData supplies optional per-sound
 * state.
 */
using UnityEngine;

public class GameSoundPassData
{
	
}
public abstract class GameSoundPass : MonoBehaviour
{
	public virtual GameSoundPassData GetData()
	{
		return null;
	}
	public abstract void PassAudio(AudioSource source, GameSoundManager.SoundCache cache);
}
