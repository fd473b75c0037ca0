using UnityEngine;

/// <summary>
/// One bit of a shockwave: flies straight from its launch and pushes every body it meets, but its
/// owner's, along its direction, until its lifeTime sends it back to the pool.
/// </summary>
public class ShockWaveBit : ObjectPoolObj
{
	public float pushForce;

	protected Vector2 velocity;
	/// <summary>
	/// The instance id of the firing player's GameObject; -1 pushes everybody.
	/// </summary>
	protected int owner;

	/// <summary>
	/// angle is a z rotation in degrees, 0 along +x and counterclockwise.
	/// </summary>
	public void Launch(float speed, float angle, int owner, Color color)
	{
		float rad = angle * Mathf.Deg2Rad;
		velocity = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * speed;

		Vector3 r = transform.eulerAngles;
		r.z = angle;
		transform.eulerAngles = r;

		this.owner = owner;
		gameObject.GetComponentInChildren<SpriteRenderer>().color = color;
	}

	public override void PoolObjUpdate(float timePassed)
	{
		transform.position += (Vector3)(velocity * timePassed);
		base.PoolObjUpdate(timePassed);
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		Rigidbody2D body = collision.attachedRigidbody;
		if (body != null && body.gameObject.GetInstanceID() != owner)
		{
			body.AddForce(velocity.normalized * pushForce, ForceMode2D.Impulse);
		}
	}
}
