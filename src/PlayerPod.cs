using UnityEngine;

/// <summary>
/// The respawn pod: puts its player back at the pod, and when asked holds it locked for spawnTime.
/// </summary>
public class PlayerPod : MonoBehaviour
{
	public SidePlayerMovement player;
	public float spawnTime;

	protected float lockTimer;

	public void StartPodSpawn(bool lockPlayer)
	{
		player.transform.position = transform.position;
		player.playerPhysics.velocity = Vector2.zero;

		if (lockPlayer)
		{
			player.playerAllLocked = true;
			lockTimer = spawnTime;
		}
	}

	void Update()
	{
		if (lockTimer > 0)
		{
			lockTimer -= GameTime.deltaTime;
			if (lockTimer <= 0)
			{
				player.playerAllLocked = false;
			}
		}
	}
}
