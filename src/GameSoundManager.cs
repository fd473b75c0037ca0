/*
 * Holds the sound-group data and the main volume and pitch, and plays sound effects. Each
 * GameSound is analysed only once: AddNewCacheEntry stores its AudioSource, its GameSoundPass
 * components and their per-pass state, and later plays reuse that entry. PlaySoundInternal takes a
 * pooled GameSoundPlayer from soundPlayer and lets it copy the cached source and run the passes.
 * Setting mainVolume or mainPitch fires mainSoundChanged for every linked listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSoundManager : PrefabObjList<GameSoundGroupData, GameSoundGroup>, ISingleton
{
	public class SoundCache
	{
		public AudioSource source;
		public List<GameSoundPass> passes;
		public Dictionary<GameSoundPass, GameSoundPassData> passData;
	}

	/// <summary>
	/// Each registered group gets an entry that starts as an empty delegate, so += and invoking
	/// always find a non-null value.
	/// </summary>
	public Dictionary<GameSoundGroup, SoundChangedDelegate> groupChangeDelegates;

	protected Dictionary<GameSound, SoundCache> soundCache;

	protected float _mainVolume;
	protected float _mainPitch;
	
	public SoundChangedDelegate mainSoundChanged = delegate() {};

	public bool soundEnabled = true;
	
	public GameSoundPlayer soundPlayer;

	public float mainVolume
	{
		get
		{
			return _mainVolume;
		}
		set
		{
			_mainVolume = value;
			mainSoundChanged();
		}
	}
	public float mainPitch
	{
		get
		{
			return _mainPitch;
		}
		set
		{
			_mainPitch = value;
			mainSoundChanged();
		}
	}

	protected override void PrefabObjAwake()
	{
		// Setup runs only when KeepAlive returns true.
		if (Singleton.KeepAlive<GameSoundManager>(this))
		{
			base.PrefabObjAwake();
			soundEnabled = true;
			_mainVolume = 1;
			_mainPitch = 1;
			if (soundCache == null)
			{
				soundCache = new Dictionary<GameSound, SoundCache>();
			}
			if (groupChangeDelegates == null)
			{
				groupChangeDelegates = new Dictionary<GameSoundGroup, SoundChangedDelegate>();
			}
		}
	}
	
	protected SoundCache AddNewCacheEntry(GameSound sound)
	{
		SoundCache cacheEntry = new SoundCache();
		cacheEntry.source = sound.gameObject.GetComponentInChildren<AudioSource>();
		cacheEntry.passes = new List<GameSoundPass>();
		GameSoundPass[] passArray = sound.gameObject.GetComponentsInChildren<GameSoundPass>();
		for (int i = 0; i < passArray.Length; i++)
		{
			cacheEntry.passes.Add(passArray[i]);
			GameSoundPassData passData = passArray[i].GetData();
			if (passData != null)
			{
				// The pass-data dictionary is created only when some pass returns data, so it
				// stays null for stateless passes.
				if (cacheEntry.passData == null)
				{
					cacheEntry.passData = new Dictionary<GameSoundPass, GameSoundPassData>();
				}
				cacheEntry.passData.Add(passArray[i], passData);
			}
		}
		soundCache.Add(sound, cacheEntry);
		
		return cacheEntry;
	}
	
	/// <summary>
	/// Parents are registered first, so the recursive listen and unlisten calls find entries all
	/// the way up the chain.
	/// </summary>
	public void CheckLoaded(GameSoundGroup group)
	{
		if (group.parentGroup != null)
		{
			CheckLoaded(group.parentGroup);
		}
		AddNewPrefab(group);
		if (!groupChangeDelegates.ContainsKey(group))
		{
			groupChangeDelegates.Add(group, delegate() {});
		}
	}

	public static GameSoundPlayer PlaySound(GameSound sound, Vector3 position)
	{
        GameSoundManager instance = Singleton.Get<GameSoundManager>();
        if (sound != null && instance != null)
		{
			return instance.PlaySoundInternal(sound, position);
		}
		return null;
	}
	
	protected GameSoundPlayer PlaySoundInternal(GameSound sound, Vector3 position)
	{
		// When the main volume is 0 or sound is disabled, nothing plays and null is returned.
		if (mainVolume <= 0 || !soundEnabled)
		{
			return null;
		}
		
		if (soundCache == null)
		{
			soundCache = new Dictionary<GameSound, SoundCache>();
		}
		SoundCache cacheEntry = null;
		if (soundCache.ContainsKey(sound))
		{
			cacheEntry = soundCache[sound];
		}
		else
		{
			cacheEntry = AddNewCacheEntry(sound);
		}
		
		// Each sound plays on a pooled player placed at the position; none when that pool is full.
		GameSoundPlayer player = soundPlayer.CreateAndPlace<GameSoundPlayer>(position, Quaternion.identity);
		if (player != null) { player.InitSound(sound, cacheEntry); }

		return player;
	}
}
