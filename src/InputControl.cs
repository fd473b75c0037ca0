/*
 * Holds a global input lock. Reading locked with no instance gives false, and setting it calls
 * LockInput or UnlockInput.
 */
using UnityEngine;

public class InputControl : BaseManager<InputControl> {

	protected bool inputLocked = false;
	public static bool locked
	{
		get
		{
			 return instance!=null?instance.inputLocked:false;
		}
		set
		{
			if(value)
				LockInput();
			else
				UnlockInput();
		}
	}

	void Awake()
	{
		StayAlive();
	}

	public static void LockInput()
	{
		instance.inputLocked = true;
	}

	public static void UnlockInput()
	{
		instance.inputLocked = false;
	}
}
