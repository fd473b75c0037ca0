/*
 * Picks a weighted random clip from possibleSounds on each play.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSoundPass_Random : GameSoundPass
{
    [System.Serializable]
    public class RandomClip : ChancedSelection
    {
        public AudioClip clip;

        /// <summary>
        /// Entries with a chance of zero or less, or with no clip, are rejected.
        /// </summary>
        public override bool CanSelect(object caller = null)
        {
            return chance > 0f && clip != null;
        }
    }

	[SerializeField]
	protected List<RandomClip> possibleSounds;

    public override void PassAudio(AudioSource source, GameSoundManager.SoundCache cache)
    {
        source.clip = ChancedSelection.GetSelection(possibleSounds).clip;
    }
}
