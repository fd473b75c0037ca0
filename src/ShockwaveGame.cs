using UnityEngine;

/// <summary>
/// The match's referee: follows GamePlayStateManager's state events and, while the match runs,
/// scores a knockout for the other player.
/// </summary>
public class ShockwaveGame : BaseManager<ShockwaveGame>
{
	public Transform gameCenter;
	public ShockwaveLevel activeLevel;
	public SidePlayerMovement playerOne;
	public SidePlayerMovement playerTwo;

	public bool gamePrep { get; protected set; }
	public bool gameActive { get; protected set; }

	void Awake()
	{
		GamePlayStateManager.onGamePrep += GamePrep;
		GamePlayStateManager.onGameStart += GameStart;
		GamePlayStateManager.onGameStop += GameStop;
	}

	void OnDestroy()
	{
		GamePlayStateManager.onGamePrep -= GamePrep;
		GamePlayStateManager.onGameStart -= GameStart;
		GamePlayStateManager.onGameStop -= GameStop;
	}

	void GamePrep(object sender, System.EventArgs e)
	{
		gamePrep = true;
	}

	void GameStart(object sender, System.EventArgs e)
	{
		gameActive = true;
	}

	void GameStop(object sender, System.EventArgs e)
	{
		gameActive = false;
	}

	/// <summary>
	/// Returns whether the player may come back; only a knockout during the match scores.
	/// </summary>
	public bool PlayerDed(SidePlayerMovement player)
	{
		if (!gameActive)
		{
			return false;
		}

		if (player == playerOne)
		{
			ScoreManager.instance.AddPointPlayerTwo();
		}
		else
		{
			ScoreManager.instance.AddPointPlayerOne();
		}
		return true;
	}
}
