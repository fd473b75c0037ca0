/*
 * Moves any object in hitMask that enters this trigger to a random point on the line between the
 * active level's two relocate points, then clears its Rigidbody2D velocity.
 */
using UnityEngine;

public class TeleportTrigger : MonoBehaviour
{
	public LayerMask hitMask;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(GameUtility.IsInLayerMask(collision.gameObject, hitMask))
		{
			collision.transform.position = Vector3.Lerp(BaseManager<ShockwaveGame>.instance.activeLevel.itemRelocateA.position, BaseManager<ShockwaveGame>.instance.activeLevel.itemRelocateB.position, Random.Range(0f, 1f));

			Rigidbody2D rig = collision.GetComponent<Rigidbody2D>();

			if(rig != null)
			{
				rig.velocity = Vector3.zero;
			}
		}
	}
}
