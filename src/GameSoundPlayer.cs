/*
 * A pooled object that plays one GameSound. InitSound copies the cached template source onto its
 * own, runs the sound's passes, and lets the adjustor apply the group and main multipliers before
 * playing. Update returns it to the pool once a non-looping clip ends.
 */
using UnityEngine;

public class GameSoundPlayer : ObjectPoolObj
{
	public GameSoundAdjustor player { get; protected set; }

	public void InitSound(GameSound sound, GameSoundManager.SoundCache cache)
	{
		if (sound == null)
		{
			return;
		}

		if (player == null)
		{
			player = gameObject.GetComponentInChildren<GameSoundAdjustor>();
		}
		// An object without an adjustor gets one, plus an AudioSource when it has none.
		if (player == null)
		{
			CreatePlayer();
		}
		player.soundGroup = sound.soundGroup;
		
		CopyAudioSourceData(player.audioSource, cache.source);
		for (int i = 0; i < cache.passes.Count; i++)
		{
			cache.passes[i].PassAudio(player.audioSource, cache);
		}
		// Base values are taken after the passes, so the multipliers scale the randomized volume
		// and pitch.
		player.SetOriginalValuesBySource();
		player.SoundChanged();

		player.audioSource.Play();
	}

	protected void CopyAudioSourceData(AudioSource to, AudioSource from)
	{
		to.outputAudioMixerGroup = from.outputAudioMixerGroup;
		to.clip = from.clip;
		to.volume = from.volume;
		to.pitch = from.pitch;
		to.panStereo = from.panStereo;
		to.dopplerLevel = from.dopplerLevel;
		to.minDistance = from.minDistance;
		to.maxDistance = from.maxDistance;
		to.loop = from.loop;
		to.rolloffMode = from.rolloffMode;
		to.spread = from.spread;
	}

	protected void CreatePlayer()
	{
		if (gameObject.GetComponent<AudioSource>() == null)
		{
			gameObject.AddComponent<AudioSource>();
		}
		player = gameObject.AddComponent<GameSoundAdjustor>();
	}

	void Update()
	{
		// A looping sound is never returned to the pool here.
		if (!player.audioSource.isPlaying && !player.audioSource.loop)
		{
			RemovePoolObject();
		}
	}
}
