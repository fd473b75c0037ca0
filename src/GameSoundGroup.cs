/*
 * A sound group whose volume, pitch and mute state are kept in GameSoundManager's data for this
 * prefab. Getters multiply in the parent chain, so a child at 0.5 under a parent at 0.5 plays at
 * 0.25, and a muted ancestor makes the volume 0. Setters change the data only when the value
 * differs, then fire this group's change delegate. Listeners join the main change delegate and the
 * delegates of this group and every ancestor, so a change anywhere up the chain reaches them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSoundGroup : PrefabObj<GameSoundGroupData>
{
	public GameSoundGroup parentGroup;

	public float volume
	{
		get
		{
			GameSoundGroupData data = realData;
			if (!data.muted)
			{
				float vol = data.volume;
				if (parentGroup != null)
				{
					vol *= parentGroup.volume;
				}
				return vol;
			}
			return 0f;
		}
		set
		{
			GameSoundGroupData data = realData;
			if (data.volume != value)
			{
				data.volume = value;
			SoundGroupUpdated();
			}
		}
	}
	public float pitch
	{
		get
		{
			float pitchMult = realData.pitch;
			if (parentGroup != null)
			{
				pitchMult *= parentGroup.pitch;
			}
			return pitchMult;
		}
		set
		{
			GameSoundGroupData data = realData;
			if (data.pitch != value)
			{
				data.pitch = value;
			SoundGroupUpdated();
			}
		}
	}
	public bool muted
	{
		get
		{
			if (parentGroup != null && parentGroup.muted)
			{
				return true;
			}
			return realData.muted;
		}
		set
		{
			GameSoundGroupData data = realData;
			if (data.muted != value)
			{
				data.muted = value;
				SoundGroupUpdated();
				// This static event fires for a mute change in any group, with the group as
				// sender.
				anySoundMuted(this, null);
			}
		}
	}

	protected void SoundGroupUpdated()
	{
		// The group must be registered through CheckLoaded first, because the dictionary indexer
		// throws for an unknown key.
		Singleton.Get<GameSoundManager>().groupChangeDelegates[this]();
	}

	protected GameSoundGroupData realData
	{
		get
		{
			return Singleton.Get<GameSoundManager>().GetDataOfPrefab(this);
		}
	}

	public void ListenToUpdate(SoundChangedDelegate callback)
	{
		GameSoundManager manager = Singleton.Get<GameSoundManager>();
		if (manager != null)
		{
			manager.mainSoundChanged += callback;
		}
		ListenToUpdateRecursive(callback);
	}
	protected void ListenToUpdateRecursive(SoundChangedDelegate callback)
	{
		Dictionary<GameSoundGroup, SoundChangedDelegate> delegates = Singleton.Get<GameSoundManager>().groupChangeDelegates;
		// Adding through the indexer needs an existing entry, which CheckLoaded creates.
		delegates[this] += callback;
		if (parentGroup != null)
		{
			parentGroup.ListenToUpdateRecursive(callback);
		}
	}
	public void UnlistenToUpdate(SoundChangedDelegate callback)
	{
		GameSoundManager manager = Singleton.Get<GameSoundManager>();
		if (manager != null)
		{
		    manager.mainSoundChanged -= callback;
		}
		UnlistenToUpdateRecursive(callback);
	}
	protected void UnlistenToUpdateRecursive(SoundChangedDelegate callback)
	{
		Dictionary<GameSoundGroup, SoundChangedDelegate> delegates = Singleton.Get<GameSoundManager>().groupChangeDelegates;
		delegates[this] -= callback;
        if (parentGroup != null)
        {
            parentGroup.UnlistenToUpdateRecursive(callback);
        }
    }

	public static event System.EventHandler anySoundMuted = delegate {};
}
