/*
 * Holds one gamepad's state as plain fields, which SidePlayerXBoxInput reads for the thumbsticks.
 * The constructor starts every field at zero or false.
 */
using UnityEngine;
using System;

[Serializable]
public class X360ControllerData
{
	public X360ControllerData()
	{
		ButtonA = false;
		ButtonB = false;
		ButtonX = false;
		ButtonY = false;
		
		LeftThumb = Vector2.zero;
		RightThumb = Vector2.zero;
		
		ButtonL1 = false;
		ButtonR1 = false;
		
		L2 = 0;
		R2 = 0;
		
		ButtonStart = false;
	}
	
	public bool ButtonA;
	public bool ButtonB;
	public bool ButtonX;
	public bool ButtonY;
	
	public Vector2 LeftThumb;
	public Vector2 RightThumb;
	
	public bool ButtonL1;
	public bool ButtonR1;
	
	/// <summary>
	/// Each trigger carries both a float value and a bool flag.
	/// </summary>
	public float L2;
	public bool ButtonL2;
	
	public float R2;
	public bool ButtonR2;
	
	public bool ButtonStart;
}
