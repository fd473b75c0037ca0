using UnityEngine;

/// <summary>
/// Charges while the button is held and on release fires an arc of ShockWaveBits centred on the
/// aim; a fuller charge makes the wave faster.
/// </summary>
public class PlayerWaveWeapon : MonoBehaviour
{
	public ShockWaveBit waveBitObj;
	public Color waveColor;

	public float chargeTime;
	public float minWaveSpeed;
	public float maxWaveSpeed;

	public float waveAngle;
	public int fullCircleWaveAmount;

	protected bool charging;
	protected float charge;
	/// <summary>
	/// Aims to the right until the stick first leaves the centre.
	/// </summary>
	protected Vector2 aim = Vector2.right;

	public void ChargeWeapon()
	{
		charging = true;
		charge = 0f;
	}

	public void SetDirection(Vector2 direction)
	{
		// A centred stick keeps the last aim.
		if (direction != Vector2.zero)
		{
			aim = direction;
		}
	}

	public void FireWeapon()
	{
		if (!charging)
		{
			return;
		}
		charging = false;

		float centerA = Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg;
		FireShockWave(transform.position, Mathf.Lerp(minWaveSpeed, maxWaveSpeed, charge), centerA - waveAngle / 2f, centerA + waveAngle / 2f);
	}

	/// <summary>
	/// Angles lie on an even circle of fullCircleWaveAmount starting at minAngle, keeping those up
	/// to maxAngle, as in WaveBitEmitter; 0 and 360 give the whole circle.
	/// </summary>
	public void FireShockWave(Vector3 position, float speed, float minAngle, float maxAngle)
	{
		float angleStep = 360f / fullCircleWaveAmount;
		int owner = gameObject.GetInstanceID();

		for (int i = 0; i < fullCircleWaveAmount; i++)
		{
			float angleA = minAngle + angleStep * i;

			if (angleA <= maxAngle)
			{
				ShockWaveBit waveBit = waveBitObj.CreateAndPlace<ShockWaveBit>(position);
				waveBit.Launch(speed, angleA, owner, waveColor);
			}
		}
	}

	void Update()
	{
		if (charging)
		{
			charge = Mathf.Min(1f, charge + GameTime.deltaTime / chargeTime);
		}
	}
}
