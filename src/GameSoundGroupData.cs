/// <summary>
/// A sound group's settings as the manager keeps and saves them.
/// </summary>
[System.Serializable]
public class GameSoundGroupData : PrefabObjData
{
	public float volume = 1f;
	public float pitch = 1f;
	public bool muted;
}
