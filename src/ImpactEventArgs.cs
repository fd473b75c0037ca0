using System;

/// <summary>
/// How hard a landing or wall hit was, from 0 to 1.
/// </summary>
public class ImpactEventArgs : EventArgs
{
	public float impact;
}
