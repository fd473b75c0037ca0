/*
 * Feeds one gamepad into the movement and weapon components on the same object. Button events from
 * X360InputManager map the jump button to JumpStart on press and JumpRelease on release, and the
 * shock wave button to charge on press and fire on release. Update passes the left stick x and the
 * right stick every frame.
 */
using UnityEngine;

public class SidePlayerXBoxInput : MonoBehaviour
{
	protected SidePlayerMovement movement;
	
	protected X360ControllerData controllerData;

	protected PlayerWaveWeapon weapon;

	public Gamepad xboxID;

	public X360KeyType jumpButton;
	public X360KeyType shockWaveButton;
	
	void Awake()
	{
		movement = gameObject.GetComponent<SidePlayerMovement>();
		weapon = gameObject.GetComponent<PlayerWaveWeapon>();

		X360InputManager.ButtonChanged += X360InputManager_ButtonChanged;
	}

	void OnDestroy()
	{
		X360InputManager.ButtonChanged -= X360InputManager_ButtonChanged;
	}

	void Start()
	{
		switch (xboxID)
		{
			case Gamepad.P1:
				controllerData = Singleton<X360InputManager>.Instance.P1Input;
				break;
			case Gamepad.P2:
				controllerData = Singleton<X360InputManager>.Instance.P2Input;
				break;
		}
	}
	
	void X360InputManager_ButtonChanged(object sender, X360InputEventArgs e)
	{
		if (!enabled)
		{
			return;
		}
		
		// The event is static, so presses from other pads arrive here too. controllerData stays
		// null when xboxID is neither P1 nor P2.
		if (controllerData == null || e.ControllerId != xboxID)
		{
			return;
		}
		
		if (e.button == jumpButton)
		{
			if (e.down)
			{
				movement.JumpStart();
			}
			else
			{
				movement.JumpRelease();
			}
		}

		if (e.button == shockWaveButton)
		{
			if (e.down)
			{
				weapon.ChargeWeapon();
			}
			else
			{
				weapon.FireWeapon();
			}
		}
	}
	
	void Update()
	{
		movement.MoveDirection(controllerData.LeftThumb.x);
		weapon.SetDirection(controllerData.RightThumb);
	}
}
