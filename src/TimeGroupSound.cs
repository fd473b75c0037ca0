/*
 * Sets the listed sound groups' pitch to the absolute time scale of the TimeGroup on this object.
 * It passes each group to the sound manager's CheckLoaded on Awake, then updates the pitch every
 * frame, so slowing the group lowers their pitch.
 */
using UnityEngine;
using System.Collections.Generic;

//Class for synchronizing game sounds to a TimeGroup object.
public class TimeGroupSound : MonoBehaviour
{
	protected TimeGroup timeGroup;
	public List<GameSoundGroup> timeSoundGroups;

	void Awake()
	{
		timeGroup = gameObject.GetComponent<TimeGroup>();
		for(int i = 0; i < timeSoundGroups.Count; i++)
		{
			Singleton.Get<GameSoundManager>().CheckLoaded(timeSoundGroups[i]);
		}
	}

	void Update()
	{
		for(int i = 0; i < timeSoundGroups.Count; i++)
		{
			timeSoundGroups[i].pitch = timeGroup.timeScale;
		}
	}
}
