/*
 * Keeps an AudioSource's volume and pitch at its base values times the main and group multipliers.
 * Start subscribes SoundChanged to the group's updates, or to main changes only when there is no
 * group, and applies the values once. Changing soundGroup moves the subscription, and OnDestroy
 * removes it.
 */
using UnityEngine;

public class GameSoundAdjustor : MonoBehaviour
{
	protected float _originalVolume;
	public float originalVolume
	{
		get
		{
			return _originalVolume;
		}
		set
		{
			_originalVolume = value;
			SoundChanged();
		}
	}
	protected float _originalPitch;
	public float originalPitch
	{
		get
		{
			return _originalPitch;
		}
		set
		{
			_originalPitch = value;
			SoundChanged();
		}
	}
	
	[SerializeField]
	protected GameSoundGroup _soundGroup;
	/// <summary>
	/// Prevents a second subscription. Whether it marks a group link or a main-change link depends
	/// on soundGroup.
	/// </summary>
	protected bool linkedGroup = false;
	public GameSoundGroup soundGroup
	{
		get
		{
			return _soundGroup;
		}
		set
		{
			if (_soundGroup != value)
			{
				// Unlinking happens while the old group is still set, so the matching subscription
				// is removed.
				UnlinkFromSoundGroup();
				_soundGroup = value;
				LinkToSoundGroup();
			}
		}
	}

	protected AudioSource source;
	public AudioSource audioSource
	{
		get
		{
			if (source == null)
			{
				source = gameObject.GetComponent<AudioSource>();
				// The first lookup also records the source's current volume and pitch as the base
				// values.
				SetOriginalValuesBySource();
			}
			return source;
		}
	}

	void Start()
	{
		LinkToSoundGroup();
		SoundChanged();
	}

	void OnDestroy()
	{
		UnlinkFromSoundGroup();
	}

	protected void LinkToSoundGroup()
	{
		if (soundGroup != null && !linkedGroup)
		{
            // The group and its parents must be registered before ListenToUpdate indexes their
            // delegate entries.
            Singleton.Get<GameSoundManager>().CheckLoaded(soundGroup);

            soundGroup.ListenToUpdate(SoundChanged);
            linkedGroup = true;
		}
		else if (soundGroup == null && !linkedGroup && Singleton.Get<GameSoundManager>() != null)
		{
			// With no group, only the main volume and pitch changes are listened to.
			Singleton.Get<GameSoundManager>().mainSoundChanged += SoundChanged;
			linkedGroup = true;
		}
	}
	protected void UnlinkFromSoundGroup()
	{
		if (soundGroup != null && linkedGroup)
		{
			soundGroup.UnlistenToUpdate(SoundChanged);
			linkedGroup = false;
		}
		else if (soundGroup == null && linkedGroup)
		{
			GameSoundManager soundManager = Singleton.Get<GameSoundManager>();
			if (soundManager != null) { soundManager.mainSoundChanged -= SoundChanged; }
			linkedGroup = false;
		}
	}

	public void SetOriginalValuesBySource()
	{
		// Reads the cached source field, so audioSource must have been read at least once before.
		_originalVolume = source.volume;
		_originalPitch = source.pitch;
	}
	public virtual void SoundChanged()
	{
		GameSoundManager soundManager = Singleton.Get<GameSoundManager>();
		if (soundManager != null)
		{
			// Example: base volume 0.8, main 0.5 and group 0.5 give 0.2.
			audioSource.volume = (_originalVolume * soundManager.mainVolume);
			audioSource.pitch = (_originalPitch * soundManager.mainPitch);

			if (soundGroup != null)
			{
				audioSource.volume *= soundGroup.volume;
				audioSource.pitch *= soundGroup.pitch;
			}
		}
	}
}
