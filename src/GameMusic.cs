/*
 * Describes layered music and hands it to GameMusicManager; layer -1 plays every layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMusic : MonoBehaviour
{
	public List<AudioClip> musicLayers;
	public float layerFadeTime;
	public bool soloLayerMusic;

	public void PlayMusic()
	{
		PlayMusic(-1);
	}
	public void PlayMusic(int layer)
	{
		GameMusicManager.PlayMusic(this, layer);
	}
}
