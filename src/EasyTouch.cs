using System;
using UnityEngine;


/// <summary>
/// Wrapper shared by finger touches and the left mouse button; the mouse uses fingerId -1, which no
/// real finger has.
/// </summary>
public class EasyTouch
{
	public event EventHandler touchUpdated = delegate { };

	public event EventHandler touchEnded = delegate { };


	public TouchPhase phase {get; private set;}

	public int fingerId {get; private set;}

	public Vector2 position {get; private set;}

	public Vector2 deltaPosition {get; private set;}
	
	public float deltaTime {get; private set;}

	public bool ended {get; private set;}

	public void UpdateTouch(Touch t)
    {
		phase = t.phase;
		fingerId = t.fingerId;
        position = t.position;
		deltaPosition = t.deltaPosition;
		deltaTime = t.deltaTime;

		// Ending fires touchEnded at most once, because TouchEnded checks the ended flag before
		// raising it.
		if(phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
			TouchEnded();
    }

	public void UpdateMouse(TouchPhase phase, Vector2 position, Vector2 deltaPosition)
    {
		fingerId = -1;
		this.phase = phase;
		this.position = position;
		this.deltaPosition = deltaPosition;
		
		if(phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
			TouchEnded();

    }

	public void UpdateEvent()
	{
		touchUpdated(this, null);
	}

	/// <summary>
	/// Raises touchEnded and then drops every subscriber, so a handler that took the touch gets no
	/// later end callbacks from this instance.
	/// </summary>
	public void UpdateEndEvent()
	{
		touchEnded(this, null);
		touchEnded = delegate { };
	}

	/// <summary>
	/// Returns the appropriate world space position of this touch.
	/// </summary>
	/// <returns>The world position as a 2d vector.</returns>
	public Vector2 GetWorldPosition()
	{
		return GetWorldPosition(null);
	}

	/// <summary>
	/// Returns the appropriate world space position of this touch for the given camera.
	/// Uses the main camera as a fallback if onCam is null.
	/// </summary>
	/// <returns>The world position as a 2d vector.</returns>
	/// <param name="onCam">In what camera's space should the world position be checked.</param>
	public Vector2 GetWorldPosition(Camera onCam)
	{
		// Falls back to Camera.main, so with no camera passed and no camera tagged main this
		// throws.
		if(onCam != null)
			return onCam.ScreenToWorldPoint(position);
		else
			return Camera.main.ScreenToWorldPoint(position);
	}

	public void TouchEnded()
	{
		if(!ended)
		{
			ended = true;
			touchEnded(this, null);
		}
	}
}
