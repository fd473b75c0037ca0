/*
 * Plays layered music. Each clip of the current GameMusic plays on its own reusable AudioSource,
 * and setting layerActive flags fades layers in or out. PlayMusicInternal releases the old
 * players, reuses fully faded ones or creates new ones, and starts every layer together.
 * MusicUpdate then steps each player's volume every frame. Released players fade out over
 * crossFadeTime, and active ones fade toward their layer state over layerFadeTime. A source's
 * final volume is its player's own volume times the music group's volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMusicManager : BaseManager<GameMusicManager>
{
	[System.Serializable]
	public class MusicPlayer
	{
		public float volume;
		public bool active;
		public bool layerActive;

		public AudioSource musicSource;
	}

	protected List<MusicPlayer> musicPlayers;
	protected GameMusic currentMusic;

	/// <summary>
	/// Players of the current music in clip order, so an index here is a layer number.
	/// </summary>
	protected List<MusicPlayer> activeMusicPlayers;

	public GameSoundGroup musicGroup;

	public float crossFadeTime = 2f;

	public float volume
	{
		get
		{
			if (musicGroup != null)
			{
				return musicGroup.volume;
			}
			return 1f;
		}
	}
	public float pitch
	{
		get
		{
			if (musicGroup != null)
			{
				return musicGroup.pitch;
			}
			return 1f;
		}
	}

	void Awake()
	{
		StayAlive();

		musicPlayers = new List<MusicPlayer>();
		activeMusicPlayers = new List<MusicPlayer>();

		if (musicGroup != null)
		{
			// The group must be registered with the manager before listening, as in
			// GameSoundAdjustor.
			Singleton.Get<GameSoundManager>().CheckLoaded(musicGroup);
			musicGroup.ListenToUpdate(OnMusicChange);
		}
	}
	void OnDestroy()
	{
		if (musicGroup != null)
		{
			musicGroup.UnlistenToUpdate(OnMusicChange);
		}
	}
	
	protected void UpdateMusicPlayer(MusicPlayer player, float newVolume)
	{
		// Volume is clamped to 0..1, then scaled by the group volume; pitch follows the group
		// only.
		player.volume = Mathf.Clamp(newVolume, 0f, 1f);
		player.musicSource.volume = (player.volume * volume);
		player.musicSource.pitch = pitch;
	}

	public static void PlayMusic(GameMusic music)
	{
		instance.PlayMusicInternal(music, false, -1);
	}
	public static void PlayMusic(GameMusic music, bool instant)
	{
		instance.PlayMusicInternal(music, instant, -1);
	}
	public static void PlayMusic(GameMusic music, int layer)
	{
		instance.PlayMusicInternal(music, false, layer);
	}
	public static void PlayMusic(GameMusic music, bool instant, int layer)
	{
		instance.PlayMusicInternal(music, instant, layer);
	}
	protected void PlayMusicInternal(GameMusic music, bool instant, int layer)
	{
		// Requesting the music already playing does nothing, so its layers are not restarted.
		if (music == currentMusic)
		{
			return;
		}
		// The old players are released first. With instant they stop at once; otherwise
		// MusicUpdate fades them out.
		StopMusicInternal(instant);

		currentMusic = music;

		for (int i = 0; i < currentMusic.musicLayers.Count; i++)
		{
			// reuse an existing one, or make a new one
			MusicPlayer musicPlayer = null;
			for (int e = 0; e < musicPlayers.Count; e++)
			{
				// A player is free only once it is inactive and has faded to zero, so a fading
				// track is not cut off.
				if (!musicPlayers[e].active && musicPlayers[e].volume <= 0f)
				{
					musicPlayer = musicPlayers[e];
					// Finished players are disabled by MusicUpdate, so a reused one is enabled
					// again here.
					musicPlayer.musicSource.gameObject.SetActive(true);

					musicPlayer.active = true;
					break;
				}
			}
			if (musicPlayer == null)
			{
				musicPlayer = CreateNewPlayer();
			}
			// Layers 0 up to the given layer start audible, and -1 makes all of them audible.
			// Example: layer 1 with three clips enables layers 0 and 1 and leaves layer 2 silent.
			if (layer < 0 || layer >= i)
			{
				musicPlayer.layerActive = true;
				
				// Without instant the volume stays at its current level, which is 0 for a free
				// player, and MusicUpdate fades it in.
				if (instant)
				{
					musicPlayer.volume = 1f;
					musicPlayer.musicSource.volume = 1f * volume;
				}
			}

			activeMusicPlayers.Add(musicPlayer);
			musicPlayer.musicSource.clip = currentMusic.musicLayers[i];
			// Every layer starts at once, silent ones too, so the layers stay in step.
			musicPlayer.musicSource.Play();
		}
	}
	protected MusicPlayer CreateNewPlayer()
	{
		// New players are children of the manager, start silent, and stay in musicPlayers for
		// reuse.
		GameObject musicPlayerObj = new GameObject("MusicPlayer");
		musicPlayerObj.transform.parent = transform;
		AudioSource musicSource = musicPlayerObj.AddComponent<AudioSource>();
		musicSource.volume = 0;

		MusicPlayer musicPlayer = new MusicPlayer();
		musicPlayer.musicSource = musicSource;
		musicPlayer.active = true;
		musicPlayer.volume = 0;
		
		musicPlayers.Add(musicPlayer);

		return musicPlayer;
	}

	public static void StopMusic()
	{
		instance.StopMusicInternal(false);
	}
	public static void StopMusic(bool instant)
	{
		instance.StopMusicInternal(instant);
	}
	protected void StopMusicInternal(bool instant)
	{
		// With a fresh list, layer queries and changes find nothing until new music plays.
		activeMusicPlayers = new List<MusicPlayer>();
		currentMusic = null;
		for (int i = 0; i < musicPlayers.Count; i++)
		{
			musicPlayers[i].active = false;
			musicPlayers[i].layerActive = false;

			// Otherwise the sources keep playing while MusicUpdate fades them out.
			if (instant || crossFadeTime <= 0)
			{
				UpdateMusicPlayer(musicPlayers[i], 0);
				musicPlayers[i].musicSource.Stop();
			}
		}
	}

	public static bool LayerActive(int layer)
	{
		if (layer >= 0 && layer < instance.activeMusicPlayers.Count)
		{
			return instance.activeMusicPlayers[layer].layerActive;
		}
		return false;
	}
	public static void AdjustLayer(int layer, bool active)
	{
		List<MusicPlayer> players = instance.activeMusicPlayers;
		if (layer >= 0 && layer < players.Count)
		{
			// In solo mode, turning a layer on turns every other layer off; turning one off only
			// drops that layer.
			if (instance.currentMusic.soloLayerMusic && active)
			{
				for (int i = 0; i < players.Count; i++)
				{
					players[i].layerActive = i == layer;
				}
			}
			else
			{
				players[layer].layerActive = active;
			}
		}
	}
	public static void SetLayer(int layer)
	{
		List<MusicPlayer> players = instance.activeMusicPlayers;
		if (layer >= 0 && layer < players.Count)
		{
			for (int i = 0; i < players.Count; i++)
			{
				// Example with three layers: SetLayer(1) gives on, on, off, or off, on, off in
				// solo mode.
				if (instance.currentMusic.soloLayerMusic)
				{
					players[i].layerActive = i == layer;
				}
				else
				{
					players[i].layerActive = i <= layer;
				}
			}
		}
	}

	void Update()
	{
		MusicUpdate();
	}

	protected void MusicUpdate()
	{
		for (int i = 0; i < musicPlayers.Count; i++)
		{
			MusicPlayer player = musicPlayers[i];
			// Only players still changing need work: any above zero volume, or an active, audible
			// layer below full volume.
			if (player.volume > 0f || player.active && player.layerActive && player.volume < 1f)
			{
				if (!player.active)
				{
					// A crossFadeTime of 0 or less silences at once. Example: crossFadeTime 2 and
					// a 0.5 s frame lower the volume by 0.25.
					UpdateMusicPlayer(musicPlayers[i], crossFadeTime > 0 ? player.volume - Time.deltaTime / crossFadeTime : 0f);
					// The clamp makes the volume exactly 0 at the end, so the source stops and
					// becomes free for reuse.
					if (player.volume == 0f)
					{
						player.musicSource.Stop();
						player.musicSource.gameObject.SetActive(false);
					}
				}
				else
				{
					if (!player.layerActive)
					{
						UpdateMusicPlayer(musicPlayers[i], currentMusic.layerFadeTime > 0 ? player.volume - Time.deltaTime / currentMusic.layerFadeTime : 0f);
					}
					else
					{
						// A layerFadeTime of 0 or less brings the layer to full volume at once.
						UpdateMusicPlayer(musicPlayers[i], currentMusic.layerFadeTime > 0 ? player.volume + Time.deltaTime / currentMusic.layerFadeTime : 1f);
					}
				}
			}
		}
	}

	protected void OnMusicChange()
	{
		for (int i = 0; i < musicPlayers.Count; i++)
		{
			// The group volume changed, so each source is rescaled from its player's stored
			// volume.
			musicPlayers[i].musicSource.volume = musicPlayers[i].volume * volume;
		}
	}
}
