using UnityEngine;

//This class basically just allows us to start mechanics and sounds that utilize time, by separating it out from the global time allowing more variables to be changed in a single locations. For example If I wanted a player to have more control such as in a time freeze power, or use different time scales to achieve different effects without affecting player or modifying behaviors of other mechanics.

public class GameTime : BaseManager<GameTime>
{
	public TimeGroup gameplayTime;
	/// <summary>
	/// Static so deltaTime can be read without an instance; until Awake sets it, Unity's own Time
	/// values are returned.
	/// </summary>
	public static TimeGroup gameplay;

	public static float deltaTime
	{
		get
		{
			if(gameplay != null)
			{
				return gameplay.deltaTime;
			}
			return Time.deltaTime;
		}
	}

	public static float fixedDeltaTime
	{
		get
		{
			if(gameplay != null)
			{
				return gameplay.fixedDeltaTime;
			}
			return Time.fixedDeltaTime;
		}
	}

	void Awake()
	{
		StayAlive();
		// Resolves the assigned TimeGroup to its scene instance and parents it under this manager,
		// so the two share a lifetime.
		gameplayTime = AutoInstancer.Get<TimeGroup>(gameplayTime);
		gameplayTime.transform.parent = transform;
		gameplay = gameplayTime;
	}
}
