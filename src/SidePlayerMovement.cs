/*
 * Drives a 2D side-view character through impulses on a Rigidbody2D. Each fixed step samples
 * velocity, probes for floor and walls, applies custom gravity, wall grip, walk force and a
 * decaying jump boost, and ticks the jump timers. Outside input arrives through MoveDirection,
 * JumpStart and JumpRelease, which set direction and timers or fire a jump at once. Landing and
 * first wall contact, found by capsule casts, can trigger a buffered jump and raise onLand or
 * onWallHit with an impact from 0 to 1.
 */
using UnityEngine;

public class SidePlayerMovement : MonoBehaviour
{
	public Rigidbody2D playerPhysics { get; protected set; }

	protected Collider2D playerCollider;

	public bool playerAllLocked;
	public bool playerMoveLocked;
	public bool playerInputLocked;

	/// <summary>
	/// Either the global lock or the move lock freezes the body in MoveUpdate.
	/// </summary>
	public bool isMoveLocked
	{
		get
		{
			return playerAllLocked || playerMoveLocked;
		}
	}
	public bool isInputLocked
	{
		get
		{
			return playerAllLocked || playerInputLocked;
		}
	}

	[Header("Gravity")]
	public float customGravity;

	public Vector2 lastVelocity { get; protected set; }
	public Vector2 velocity { get; protected set; }
	public float moveDir { get; protected set; }

	[Header("Ground")]
	public LayerMask groundLayers;
	
	public Vector2 floorCheckRadius;
	public Vector2 wallCheckSize;

	public float floorOffset = 0.1f;
	public bool grounded { get; protected set; }

	[Header("Walk")]
	public float accelerationForce;
	
	public float maximumWalkSpeed;

	public float airControl;
	public float stopSpeedMult;
	public float applyForceStrength;

	public float walkSpeedMultiplier = 1f;

	protected Vector2 walkForce;
	protected float forceMult;

	public float smoothAccelerateMult = 2f;

	[Header("Jump")]
	public float jumpPower;
	public float hopPower;

	public float jumpDelay;
	public float noJumpDelay;
	protected float noJumpDelayTimer;

	public float jumpBoostPower;
	public float jumpBoostTime;

	/// <summary>
	/// An upward impulse is added each fixed step while this is positive. A jump sets it to
	/// jumpBoostPower, MoveUpdate decays it, and JumpRelease zeroes it, so holding the button gives
	/// a higher jump.
	/// </summary>
	protected float jumpBoost;

	public float reJumpTime;
	/// <summary>
	/// Jump buffer set by JumpStart. If the button is still held and this has not run out, landing
	/// or hitting a wall jumps again.
	/// </summary>
	protected float reJumpTimer;

	protected bool jumpHeldDown;

	protected Vector2 jumpForce;

	public float impactMaxX;
	public float impactMaxY;

	public float landingSpeedBoost;

	[Header("DoubleJump")]
	public bool allowDoubleJump;
	public float doubleJumpPower;
	public float doubleJumpAirControl;

	public float doubleJumpAirControlTime;
	protected float doubleJumpAirControlTimer;

	public int doubleJumps;

	public bool resetDoubleJumpOnWall;

	public int doubleJumpsRemain { get; protected set; }

	[Header("Walls")]
	public float wallCheckOffset;
	public float wallCheckHeight;
	public float wallCheckRadius;

	public float wallGripForce;

	public bool allowWallJumps;
	public float wallJumpFreeTime;
	/// <summary>
	/// While positive, lastWallDir stays set after leaving a wall, so a wall jump still works
	/// briefly. When it runs out, lastWallDir returns to 0.
	/// </summary>
	protected float wallJumpFreeTimer;

	public float wallJumpPowerX;
	public float wallJumpAfterTime;
	protected float wallJumpAfterTimer;

	public bool wallJumpLimitAirControl;

	/// <summary>
	/// -1 means a wall on the left, 1 on the right and 0 none; it decides between a hop and a wall
	/// jump.
	/// </summary>
	public int lastWallDir { get; protected set; }
	
	public bool leftHit { get; protected set; }
	public bool rightHit { get; protected set; }

	/// <summary>
	/// Each event starts with an empty delegate, so it can be raised without a null check.
	/// </summary>
	public event System.EventHandler onJump = delegate { };
	public event System.EventHandler onDoubleJump = delegate { };
	public event System.EventHandler<ImpactEventArgs> onLand = delegate { };
	public event System.EventHandler<ImpactEventArgs> onWallHit = delegate { };

	void Awake()
	{
		AwakePlayerMovement();
	}

	protected void AwakePlayerMovement()
	{
		playerPhysics = gameObject.GetComponentInChildren<Rigidbody2D>();
		playerCollider = gameObject.GetComponentInChildren<Collider2D>();

		walkForce = Vector2.zero;
		jumpForce = Vector2.zero;
	}

	void FixedUpdate()
	{
		MoveUpdate();
	}

	protected void MoveUpdate()
	{
		if(playerInputLocked)
		{
			moveDir = 0f;
			jumpHeldDown = false;
		}
		
		// A move lock zeroes every timer, the jump boost and the sampled velocity and makes the
		// body kinematic, so nothing carries over when the lock lifts.
		if (isMoveLocked)
		{
			moveDir = 0f;
			jumpHeldDown = false;

			leftHit = false;
			rightHit = false;
			grounded = false;
			
			doubleJumpAirControlTimer = 0f;
			reJumpTimer = 0f;
			wallJumpAfterTimer = 0f;
			wallJumpFreeTimer = 0f;
			noJumpDelayTimer = 0f;
			jumpBoost = 0f;

			velocity = Vector2.zero;
			playerPhysics.velocity = Vector3.zero;
			playerPhysics.isKinematic = true;
		}
		else
		{
			playerPhysics.isKinematic = false;

			// lastVelocity must hold the previous step's velocity before CheckCollisions, because
			// landing and wall impacts are measured from it.
			lastVelocity = velocity;
			velocity = playerPhysics.velocity;

			CheckCollisions();

			//Gravity
			playerPhysics.AddForce(Vector3.down * customGravity, ForceMode2D.Impulse);

			if ((leftHit && moveDir < 0) || (rightHit && moveDir > 0))
			{
				// When falling, velocity.y is negative, so this impulse points up and slows the
				// slide. With velocity.y -5 and wallGripForce 0.1, it adds 0.5 upward.
				playerPhysics.AddForce(Vector3.down * velocity.y * wallGripForce, ForceMode2D.Impulse);
			}

			if (wallJumpAfterTimer > 0)
			{
				wallJumpAfterTimer -= GameTime.fixedDeltaTime;
			}

			// Pushing into a wall without moving away keeps refreshing the wall-jump window; the
			// window starts counting down only after the player lets go.
			if (wallJumpAfterTimer <= 0 && moveDir < 0 && velocity.x <= 0 && leftHit)
			{
				lastWallDir = -1;
				wallJumpFreeTimer = wallJumpFreeTime;
			}
			else if (wallJumpAfterTimer <= 0 && moveDir > 0 && velocity.x >= 0 && rightHit)
			{
				lastWallDir = 1;
				wallJumpFreeTimer = wallJumpFreeTime;
			}
			else if (wallJumpFreeTimer > 0)
			{
				wallJumpFreeTimer -= GameTime.fixedDeltaTime;

				if (wallJumpFreeTimer <= 0)
				{
					lastWallDir = 0;
				}
			}

			if (doubleJumpAirControlTimer > 0)
			{
				doubleJumpAirControlTimer -= GameTime.fixedDeltaTime;
			}

			if (reJumpTimer > 0)
			{
				reJumpTimer -= GameTime.fixedDeltaTime;
			}

			if (noJumpDelayTimer > 0)
			{
				noJumpDelayTimer -= GameTime.fixedDeltaTime;
			}

			//Walk/air control
			if (grounded || airControl > 0)
			{
				float useSpeed = maximumWalkSpeed;
				useSpeed *= walkSpeedMultiplier;
				float toMoveAtDir = useSpeed * moveDir;
				float remainingDist = toMoveAtDir - velocity.x;

				float useAccMult = smoothAccelerateMult;

				// Force fades as speed nears the target. With maximumWalkSpeed 10, moveDir 1 and
				// smoothAccelerateMult 2, a velocity.x of 5 gives 2*5/10 = 1 (full force), and 8
				// gives 0.4.
				float distMult = Mathf.Clamp(useAccMult * remainingDist / (useSpeed), -1, 1);

				float useAirControl = airControl;

				if (wallJumpLimitAirControl && wallJumpAfterTimer > 0)
				{
					// Air control drops to zero right after a wall jump and recovers linearly:
					// halfway through wallJumpAfterTime it is back to half.
					useAirControl *= 1f - wallJumpAfterTimer / wallJumpAfterTime;
				}

				if (doubleJumpAirControlTimer > 0)
				{
					// After a double jump, air control is multiplied by up to 1 +
					// doubleJumpAirControl, and the extra fades as the timer runs down.
					useAirControl *= (1f + doubleJumpAirControl * (doubleJumpAirControlTimer / doubleJumpAirControlTime));
				}

				//Apply movement force
				forceMult = (grounded ? 1f : useAirControl) * (moveDir == 0 ? stopSpeedMult : 1f) * distMult;

				walkForce.x = forceMult * accelerationForce;

				playerPhysics.AddForce(walkForce, ForceMode2D.Impulse);
			}

			if (jumpBoost > 0)
			{
				playerPhysics.AddForce(Vector3.up * jumpBoost, ForceMode2D.Impulse);
				// Loses jumpBoostPower over each jumpBoostTime, so an unreleased boost lasts about
				// jumpBoostTime seconds.
				jumpBoost -= jumpBoostPower / jumpBoostTime * GameTime.fixedDeltaTime;
			}
		}
	}

	protected void CheckCollisions()
	{
		//Floor

		bool onGround = false;

		RaycastHit2D floorHit = Physics2D.CapsuleCast(playerCollider.bounds.center, floorCheckRadius, CapsuleDirection2D.Vertical, 0, Vector2.down, floorOffset, groundLayers);

		if (floorHit.collider != null)
		{
			onGround = true;

			// grounded still holds the previous step's result here, so LandOnGround fires only on
			// the step contact begins.
			if (!grounded)
			{
				LandOnGround();
			}
		}
		grounded = onGround;

		bool leftIs = false;
		bool rightIs = false;

		Vector2 wallBounds = playerCollider.bounds.center;

		//Left Wall

		RaycastHit2D leftWallHit = Physics2D.CapsuleCast(wallBounds, wallCheckSize, CapsuleDirection2D.Vertical, 0, Vector2.left, wallCheckOffset, groundLayers);
		
		if (leftWallHit.collider != null)
		{
			leftIs = true;

			// Only the first step of contact sets lastWallDir and calls HitWall, so HitWall always
			// sees a nonzero lastWallDir.
			if (!leftHit)
			{
				lastWallDir = -1;
				wallJumpFreeTimer = wallJumpFreeTime;
				HitWall(-1f);
			}
		}

		//Right Wall

		RaycastHit2D rightWallHit = Physics2D.CapsuleCast(wallBounds, wallCheckSize, CapsuleDirection2D.Vertical, 0, Vector2.right, wallCheckOffset, groundLayers);
		
		if (rightWallHit.collider != null)
		{
			rightIs = true;

			if (!rightHit)
			{
				lastWallDir = 1;
				wallJumpFreeTimer = wallJumpFreeTime;
				HitWall(1f);
			}
		}

		leftHit = leftIs;
		rightHit = rightIs;
	}

	public void JumpStart()
	{
		if (isInputLocked)
		{
			return;
		}

		// Debounce: a press within noJumpDelay of the previous accepted press is ignored.
		if (noJumpDelayTimer > 0)
		{
			return;
		}
		
		noJumpDelayTimer = noJumpDelay;

		jumpHeldDown = true;

		reJumpTimer = reJumpTime;

		// A recent wall counts as a jump surface even in mid-air; otherwise the press tries a
		// double jump.
		if (grounded || (allowWallJumps && lastWallDir != 0))
		{
			Jump();
		}
		else
		{
			DoubleJump();
		}
	}

	public void JumpRelease()
	{
		if (isMoveLocked)
		{
			return;
		}

		jumpHeldDown = false;

		jumpBoost = 0f;
	}

	public void LandOnGround()
	{
		float useImpact = lastVelocity.y;
		if(useImpact > 0)
		{
			useImpact = 0f;
		}

		if(useImpact < -impactMaxY)
		{
			useImpact = -impactMaxY;
		}

		// Impact is downward landing speed scaled to 0..1. With impactMaxY 20, a lastVelocity.y of
		// -10 gives 0.5. Upward velocity gives 0, which skips the boost.
		useImpact = Mathf.Abs(useImpact / impactMaxY);

		if(useImpact != 0)
		{
			Vector2 boostForce = Vector2.zero;

			boostForce.x = moveDir * landingSpeedBoost * useImpact;
			
			playerPhysics.AddForce(boostForce, ForceMode2D.Impulse);
		}

		if (jumpHeldDown && reJumpTimer > 0)
		{
			Jump();
		}

		doubleJumpsRemain = doubleJumps;

		onLand(this, new ImpactEventArgs() { impact = useImpact });
	}

	protected void HitWall(float dir)
	{
		if (allowWallJumps && lastWallDir != 0 && jumpHeldDown && reJumpTimer > 0)
		{
			Jump();
		}

		float useImpact = Mathf.Clamp(lastVelocity.x, -impactMaxX, impactMaxX);
		useImpact = Mathf.Abs(useImpact) / impactMaxX;

		if (resetDoubleJumpOnWall)
		{
			doubleJumpsRemain = doubleJumps;
		}

		onWallHit(this, new ImpactEventArgs() { impact = useImpact });
	}

	protected void Jump()
	{
		// Clearing downward velocity lets a jump started while falling reach the same height as
		// one from rest.
		StopDownwardVelocity();

		jumpBoost = jumpBoostPower;

		if(lastWallDir == 0)
		{
			jumpForce.x = moveDir * hopPower;
		}
		else
		{
			// Pushes away from the wall and starts wallJumpAfterTimer, which limits air control in
			// MoveUpdate.
			jumpForce.x = -lastWallDir * wallJumpPowerX;

			wallJumpAfterTimer = wallJumpAfterTime;
		}
		jumpForce.y = jumpPower;

		playerPhysics.AddForce(jumpForce, ForceMode2D.Impulse);

		// Clearing the buffer and wall state means one press gives one jump, and the same wall
		// contact cannot be wall-jumped twice.
		JumpUtility();

		onJump(this, null);
	}

	protected void DoubleJump()
	{
		// Refused while a wall is recent, even when wall jumps are off.
		if (grounded == false && allowDoubleJump && doubleJumpsRemain > 0 && lastWallDir == 0)
		{
			StopDownwardVelocity();

			jumpBoost = jumpBoostPower;

			doubleJumpsRemain--;

			jumpForce = Vector2.zero;
			jumpForce.y = doubleJumpPower;

			playerPhysics.AddForce(jumpForce, ForceMode2D.Impulse);

			doubleJumpAirControlTimer = doubleJumpAirControlTime;

			JumpUtility();

			onDoubleJump(this, null);
		}
	}

	protected void StopDownwardVelocity()
	{
		Vector3 vel = playerPhysics.velocity;
		vel.y = Mathf.Max(0, vel.y);

		playerPhysics.velocity = vel;
	}

	protected void JumpUtility()
	{
		reJumpTimer = 0;
		wallJumpFreeTimer = 0;

		lastWallDir = 0;
	}

	public void MoveDirection(float moveDir)
	{
		if (isInputLocked)
		{
			return;
		}

		this.moveDir = moveDir;
	}
}
