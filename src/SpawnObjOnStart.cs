/*
 * Keeps the object hidden at zero scale while no game is active. On the game-start event it
 * reactivates the object, spawns createOnCreate at its position and sets grow going. Update
 * applies grow.value to the scale captured in Awake, writing the transform only when that value
 * changes.
 */
using UnityEngine;
using static LivelyEffects;

public class SpawnObjOnStart : MonoBehaviour
{
	public OverGrowValue grow;

	protected Vector3 originalScale;
	protected float lastGrow;

	public GameObject createOnCreate;

	void Awake()
	{
		// Subscribing before deactivation lets the hidden object still hear game start.
		GamePlayStateManager.onGameStart += GameplayStart;
		
		grow.value = 1f;
		lastGrow = 1f;
		grow.grow = true;

		originalScale = transform.localScale;

		if (!BaseManager<ShockwaveGame>.instance.gameActive)
		{
			gameObject.SetActive(false);

			grow.grow = false;
			grow.value = 0f;
			lastGrow = 0f;
			transform.localScale = Vector3.zero;
		}
	}

	void OnDestroy()
	{
		GamePlayStateManager.onGameStart -= GameplayStart;
	}

	void GameplayStart(object sender, System.EventArgs e)
	{
		if (!gameObject.activeSelf)
		{
			grow.grow = true;

			gameObject.SetActive(true);

			Instantiate(createOnCreate, transform.position, Quaternion.identity);
		}
	}

	void Update()
	{
		grow.Update(GameTime.deltaTime);

		if (lastGrow != grow.value)
		{
			transform.localScale = originalScale * grow.value;

			lastGrow = grow.value;
		}
	}
}
