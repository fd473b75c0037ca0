/*
 * Checks how GameSound, GameSoundAdjustor, GameMusicManager and SetAudioLevels turn group settings
 * into AudioSource values. The constructor instantiates a sound manager whose list holds Master,
 * Sfx and Music, with Sfx and Music parented to Master, and keeps the three groups in fields.
 * Sound and Adjusted hand a group to a component through GameScene.SetField on its _soundGroup
 * field. Expected volumes are products of the layered factors, and fades are sampled part way in a
 * fixed number of frames. Volumes rounds to three decimals so that those samples compare exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>
/// Sound effects, sound groups, music and mixer levels, on a sound manager built as the game's.
/// </summary>
public class SoundTests : EngineTest
{
	readonly GameSoundManager manager;
	readonly GameSoundGroup master, sfx, music;
	readonly AudioClip clip;

	public SoundTests()
	{
		// 22050 samples at 44100 Hz is a 0.5 s mono clip.
		clip = AudioClip.Create("beep", 22050, 1, 44100, false);
		manager = Manager();
		// The indices follow the order of prefabList in ManagerPrefab.
		master = manager.prefabList[0];
		sfx = manager.prefabList[1];
		music = manager.prefabList[2];
	}

	/// <summary>
	/// The game's sound manager prefab: groups Master, Sfx and Music (both under Master), a
	/// pooled player.
	/// </summary>
	internal static GameSoundManager ManagerPrefab()
	{
		GameSoundGroup master = Engine.CreatePrefab("Master").AddComponent<GameSoundGroup>();
		GameSoundGroup sfx = Engine.CreatePrefab("Sfx").AddComponent<GameSoundGroup>();
		GameSoundGroup music = Engine.CreatePrefab("Music").AddComponent<GameSoundGroup>();
		// Both child groups take Master's volume, pitch and mute as a factor.
		sfx.parentGroup = music.parentGroup = master;
		GameSoundManager prefab = Engine.CreatePrefab("GameSoundManager").AddComponent<GameSoundManager>();
		prefab.listName = "SoundGroups";
		prefab.prefabList = new List<GameSoundGroup> { master, sfx, music };
		prefab.soundPlayer = Engine.CreatePrefab("GameSoundPlayer").AddComponent<GameSoundPlayer>();
		return prefab;
	}

	internal static GameSoundManager Manager()
	{
		return UnityEngine.Object.Instantiate(ManagerPrefab());
	}

	GameSound Sound(GameSoundGroup group)
	{
		GameObject go = new GameObject("Sound");
		go.AddComponent<AudioSource>().clip = clip;
		GameSound sound = go.AddComponent<GameSound>();
		GameScene.SetField(sound, "_soundGroup", group);
		return sound;
	}

	static float[] Volumes(AudioSource[] sources)
	{
		return sources.Select(s => (float)Math.Round(s.volume, 3)).ToArray();
	}

	[Fact]
	public void S1_PlayPlaysThroughAPooledPlayerWithTheGroupVolumes()
	{
		manager.CheckLoaded(sfx);
		master.volume = 0.5f;
		sfx.volume = 0.5f;
		manager.mainVolume = 0.8f;
		GameSound sound = Sound(sfx);
		AudioSource template = sound.GetComponent<AudioSource>();
		template.volume = 0.5f;
		template.pitch = 2f;
		template.maxDistance = 7f;

		GameSoundPlayer player = sound.Play(new Vector3(1, 2, 3));
		AudioSource source = player.GetComponent<AudioSource>();
		Assert.True(source.isPlaying);
		Assert.Same(clip, source.clip);
		Assert.Equal(7f, source.maxDistance);
		Assert.Equal(new Vector3(1, 2, 3), player.transform.position);
		// Master 0.5 * main 0.8 * Sfx 0.5 * template 0.5 = 0.1.
		Assert.Equal(0.5f * 0.8f * 0.5f * 0.5f, source.volume, 4);
		Assert.Equal(2f, source.pitch, 4);

		// The 0.5 s clip at pitch 2 ends after 0.25 s: the player goes back to its pool, to be reused.
		Seconds(0.3f);
		Assert.False(player.gameObject.activeSelf);
		sfx.muted = true;
		// The finished player is taken again, and a muted group gives volume 0.
		Assert.Same(player, sound.Play());
		Assert.Equal(0f, source.volume);

		manager.mainVolume = 0f;
		Assert.Null(sound.Play());
		manager.mainVolume = 1f;
		manager.soundEnabled = false;
		Assert.Null(sound.Play());
		// A full player pool that may not overflow plays nothing.
		manager.soundEnabled = true;
		player.pool.allowOverFlow = false;
		player.pool.maxPoolSize = 1;
		// The muted play above still holds the pool's only player, so with overflow off there is
		// none left.
		Assert.Null(sound.Play());
	}

	[Fact]
	public void PassesRunInOrderAndPitchStepsRestartAfterAPause()
	{
		AudioClip boom = AudioClip.Create("boom", 44100, 1, 44100, false);
		GameSound sound = Sound(sfx);
		// The test expects boom: the zero-chance entry and the entry without a clip are never
		// used.
		GameScene.SetField(sound.gameObject.AddComponent<GameSoundPass_Random>(), "possibleSounds", new List<GameSoundPass_Random.RandomClip>
		{
			new GameSoundPass_Random.RandomClip { chance = 0f, clip = clip },
			new GameSoundPass_Random.RandomClip { chance = 5f },
			new GameSoundPass_Random.RandomClip { chance = 1f, clip = boom },
		});
		GameSoundPass_RPitch randomPitch = sound.gameObject.AddComponent<GameSoundPass_RPitch>();
		randomPitch.minPitch = randomPitch.maxPitch = 3f;
		GameSoundPass_RVol randomVolume = sound.gameObject.AddComponent<GameSoundPass_RVol>();
		randomVolume.minVolume = randomVolume.maxVolume = 0.4f;
		// Comes last, so its pitch replaces the random one.
		GameSoundPass_PitchSteps steps = sound.gameObject.AddComponent<GameSoundPass_PitchSteps>();
		steps.startingPitch = 1f;
		steps.pitchAdd = 0.1f;
		steps.minimumPitch = 0.5f;
		steps.maximumPitch = 1.15f;
		steps.stopTime = 0.5f;

		// Throws if Play returns null, which these settings are not expected to do.
		AudioSource Play() { return sound.Play().GetComponent<AudioSource>(); }
		AudioSource first = Play();
		Assert.Same(boom, first.clip);
		Assert.Equal(0.4f, first.volume, 4);
		Assert.Equal(1f, first.pitch, 4);
		// Each play adds 0.1: 1, then 1.1, then 1.2 clamped to the 1.15 maximum.
		Assert.Equal(1.1f, Play().pitch, 4);
		Assert.Equal(1.15f, Play().pitch, 4);
		Seconds(0.6f);
		// More than stopTime (0.5 s) passed without a play, so the steps start again at 1.
		Assert.Equal(1f, Play().pitch, 4);
	}

	[Fact]
	public void S2_GroupChangesReachEveryListeningAdjustor()
	{
		// The gameplay TimeGroup carries a TimeGroupSound for Sfx, before any sound uses the group.
		TimeGroup gameplay = Engine.CreatePrefab("GameplayTime").AddComponent<TimeGroup>();
		gameplay.gameObject.AddComponent<TimeGroupSound>().timeSoundGroups = new List<GameSoundGroup> { sfx };
		// The 0.8 time scale becomes a pitch factor on Sfx through the TimeGroupSound.
		StartGameTime(gameplay).timeScale = 0.8f;
		Engine.Step();

		AudioSource Adjusted(GameSoundGroup group)
		{
			GameObject go = new GameObject("Adjusted");
			// Set before the adjustor is added; the expected values treat 0.8 as the base.
			go.AddComponent<AudioSource>().volume = 0.8f;
			GameScene.SetField(go.AddComponent<GameSoundAdjustor>(), "_soundGroup", group);
			return go.GetComponent<AudioSource>();
		}
		AudioSource effect = Adjusted(sfx), tune = Adjusted(music), plain = Adjusted(null);
		Engine.Step();

		master.volume = 0.5f;
		sfx.volume = 0.5f;
		// 0.8 * 0.5 * 0.5 = 0.2 for Sfx, while Music only takes Master's half, 0.4.
		Assert.Equal(0.2f, effect.volume, 4);
		Assert.Equal(0.4f, tune.volume, 4);
		master.pitch = 0.5f;
		music.pitch = 3f;
		// Pitch 0.5 * time scale 0.8 = 0.4, and 0.5 * 3 = 1.5 for Music.
		Assert.Equal(0.4f, effect.pitch, 4);
		Assert.Equal(1.5f, tune.pitch, 4);
		master.muted = true;
		// Muting Master shows through the child group's muted value.
		Assert.True(sfx.muted);
		Assert.Equal(new[] { 0f, 0f }, Volumes(new[] { effect, tune }));
		master.muted = false;
		manager.mainVolume = 0.5f;
		// Main volume halves again: 0.2 * 0.5 = 0.1, and the group-less source gets 0.8 * 0.5.
		Assert.Equal(0.1f, effect.volume, 4);
		Assert.Equal(0.4f, plain.volume, 4);
	}

	GameMusicManager MusicManager()
	{
		GameObject go = new GameObject("GameMusicManager");
		// Inactive until musicGroup and crossFadeTime are set, so it wakes with them.
		go.SetActive(false);
		GameMusicManager musicManager = go.AddComponent<GameMusicManager>();
		musicManager.musicGroup = music;
		musicManager.crossFadeTime = 1f;
		go.SetActive(true);
		return musicManager;
	}

	static GameMusic Song(int layers, float layerFadeTime, bool solo = false)
	{
		GameMusic song = new GameObject("Song").AddComponent<GameMusic>();
		// 441000 stereo samples at 44100 Hz last 10 s, so no layer ends during a test.
		song.musicLayers = Enumerable.Range(0, layers).Select(i => AudioClip.Create("layer" + i, 441000, 2, 44100, false)).ToList();
		song.layerFadeTime = layerFadeTime;
		song.soloLayerMusic = solo;
		return song;
	}

	[Fact]
	public void S3_MusicLayersFadeAndCrossFade()
	{
		GameMusicManager musicManager = MusicManager();
		GameObject go = new GameObject("MusicPlay");
		go.SetActive(false);
		GameMusicPlay play = go.AddComponent<GameMusicPlay>();
		play.playMusic = Song(3, 0.5f);
		play.layer = 1;
		go.SetActive(true);

		// Layers 0..1 fade in over 0.5 s; layer 2 plays silently.
		Engine.Step(15);
		// The tests treat the source order as the layer order.
		AudioSource[] sources = musicManager.GetComponentsInChildren<AudioSource>();
		Assert.True(sources.All(s => s.isPlaying));
		Assert.Equal(new[] { 0.5f, 0.5f, 0f }, Volumes(sources));
		Engine.Step(15);
		Assert.Equal(new[] { 1f, 1f, 0f }, Volumes(sources));
		Assert.True(GameMusicManager.LayerActive(1));
		Assert.False(GameMusicManager.LayerActive(2));

		GameMusicManager.AdjustLayer(2, true);
		GameMusicManager.AdjustLayer(0, false);
		Engine.Step(15);
		// Layer 2 is half faded in, layer 0 half faded out, and layer 1 untouched.
		Assert.Equal(new[] { 0.5f, 1f, 0.5f }, Volumes(sources));
		GameMusicManager.SetLayer(0);
		Engine.Step(30);
		Assert.Equal(new[] { 1f, 0f, 0f }, Volumes(sources));
		music.volume = 0.5f;
		// The group volume scales the layers at once, with no fade.
		Assert.Equal(new[] { 0.5f, 0f, 0f }, Volumes(sources));

		// Another music takes over at once (no layer fade) while this one fades over crossFadeTime.
		GameMusic storm = Song(1, 0f);
		storm.PlayMusic();
		Engine.Step(30);
		AudioSource stormSource = musicManager.GetComponentsInChildren<AudioSource>().Single(s => s.clip == storm.musicLayers[0]);
		// Storm is at full, times the group's 0.5.
		Assert.Equal(0.5f, stormSource.volume, 3);
		// 30 frames is half of the 1 s crossFadeTime: 1 * 0.5 * group 0.5 = 0.25.
		Assert.Equal(0.25f, sources[0].volume, 3);
		// Past the full crossfade, the old layers stop and their objects are switched off.
		Engine.Step(31);
		Assert.False(sources[0].isPlaying);
		Assert.False(sources[0].gameObject.activeSelf);
		Assert.True(stormSource.isPlaying);
	}

	[Fact]
	public void SoloLayersPlayAloneAndStopMusicFadesOrCuts()
	{
		GameMusicManager musicManager = MusicManager();
		GameMusic song = Song(3, 0.5f, true);
		GameMusicManager.PlayMusic(song, true, 0);
		AudioSource[] sources = musicManager.GetComponentsInChildren<AudioSource>();
		// Starts with layer 0 at full volume, with no fade.
		Assert.Equal(new[] { 1f, 0f, 0f }, Volumes(sources));

		// In solo mode, turning layer 1 on turns layer 0 off, crossfading the two.
		GameMusicManager.AdjustLayer(1, true);
		Engine.Step(15);
		Assert.False(GameMusicManager.LayerActive(0));
		Assert.Equal(new[] { 0.5f, 0.5f, 0f }, Volumes(sources));
		GameMusicManager.SetLayer(2);
		Engine.Step(30);
		Assert.Equal(new[] { 0f, 0f, 1f }, Volumes(sources));

		GameMusicManager.StopMusic();
		Engine.Step(30);
		// Without an argument the stop fades; after 30 of the 60 frames layer 2 is halfway and
		// still playing.
		Assert.Equal(new[] { 0f, 0f, 0.5f }, Volumes(sources));
		Assert.True(sources[2].isPlaying);
		GameMusicManager.StopMusic(true);
		// With true the stop cuts at once and stops the source.
		Assert.Equal(new[] { 0f, 0f, 0f }, Volumes(sources));
		Assert.False(sources[2].isPlaying);

		// The stopped music can be played again.
		GameMusicManager.PlayMusic(song, true, 0);
		Assert.True(GameMusicManager.LayerActive(0));
		Assert.Equal(1f, sources[0].volume);
	}

	[Fact]
	public void S4_SetAudioLevelsSetsTheMixerVolumes()
	{
		SetAudioLevels levels = Make<SetAudioLevels>();
		levels.mainMixer = new AudioMixer();
		// Each setter writes its value to the mixer's musicVol or sfxVol parameter, read back
		// below.
		levels.SetMusicLevel(-10f);
		levels.SetSfxLevel(-20f);

		float musicVol, sfxVol;
		Assert.True(levels.mainMixer.GetFloat("musicVol", out musicVol));
		Assert.True(levels.mainMixer.GetFloat("sfxVol", out sfxVol));
		Assert.Equal(-10f, musicVol);
		Assert.Equal(-20f, sfxVol);
	}
}
