/*
 * A playable sound effect. Play hands it to GameSoundManager, which copies this object's
 * AudioSource and passes onto a pooled player. The multipliers combine the main volume and pitch
 * with the group's values.
 */
using UnityEngine;

public class GameSound : MonoBehaviour
{
	[SerializeField]
	protected GameSoundGroup _soundGroup;
	public GameSoundGroup soundGroup
	{
		get
		{
			return _soundGroup;
		}
	}

	public float volumeMult
	{
		get
		{
			float mult = Singleton.Get<GameSoundManager>().mainVolume;
			if (soundGroup != null)
			{
				mult *= soundGroup.volume;
			}
			return mult;
		}
	}
	public float pitchMult
	{
		get
		{
			float mult = Singleton.Get<GameSoundManager>().mainPitch;
			if (soundGroup != null)
			{
				mult *= soundGroup.pitch;
			}
			return mult;
		}
	}

	public GameSoundPlayer Play(Vector3 position)
	{
		return GameSoundManager.PlaySound(this, position);
	}
	public GameSoundPlayer Play()
	{
		return Play(Vector3.zero);
	}
}
