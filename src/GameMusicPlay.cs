using UnityEngine;

/// <summary>
/// Starts the given music when this object starts; layer follows GameMusicManager.PlayMusic's
/// rule, -1 for all.
/// </summary>
public class GameMusicPlay : MonoBehaviour
{
	public GameMusic playMusic;
	public int layer;
	public bool instant = false;

	void Start()
	{
		GameMusicManager.PlayMusic(playMusic, instant, layer);
	}
}
