/*
 * Carries which pad, which button, and whether the button went down or up.
 */
using UnityEngine;
using System;

public class X360InputEventArgs : EventArgs
{
	public Gamepad ControllerId;
	public X360KeyType button;
	public bool down;
}
