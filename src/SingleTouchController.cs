/*
 * Follows one touch at a time that no priority handler claimed. It converts the touch to world
 * space through inputCamera, or the main camera when that is null. It calls FirstInput at the
 * start, InteractOnPosition each frame and EndInput at the end, and subclasses override these.
 */
using UnityEngine;

public class SingleTouchController : MonoBehaviour
{
	public Camera inputCamera;
	
	protected EasyTouch currentTouch;
	protected bool clickingDown;
	
	void Awake()
	{
		InputAwake();
	}
	
	protected virtual void InputAwake()
	{
		InputControlTouch.touchStarted += NewTouch;
	}
	
	void OnDestroy()
	{
		// The static event and a held touch would otherwise still call this dead controller.
		InputControlTouch.touchStarted -= NewTouch;
		if(currentTouch != null)
			currentTouch.touchEnded -= EndTouch;
	}
	
	protected virtual void NewTouch(object sender, EasyTouchArgs e)
	{
		// Later touches are ignored while one is held.
		if(currentTouch == null)
		{
			currentTouch = e.touch;
			currentTouch.touchEnded += EndTouch;
			
			FirstInput(currentTouch.GetWorldPosition(inputCamera));
		}
	}
	
	protected virtual void EndTouch(object sender, System.EventArgs e)
	{
		// touchEnded also fires when a handler claims an update of this touch, so input can end
		// here before the finger lifts.
		if(sender == currentTouch)
		{
			EndInput(currentTouch.GetWorldPosition(inputCamera));
			currentTouch = null;
		}
	}
	
	void Update()
	{
		InputUpdate();
	}
	
	protected virtual void InputUpdate()
	{
		TouchInputUpdate();
	}
	
	protected void TouchInputUpdate()
	{
		if(currentTouch != null)
		{
			InteractOnPosition(currentTouch.GetWorldPosition(inputCamera));
		}
	}
	
	protected virtual void FirstInput(Vector3 worldPos)
	{
		
	}
	
	protected virtual void EndInput(Vector3 worldPos)
	{
		
	}
	
	protected virtual void InteractOnPosition(Vector3 worldPos)
	{
		
	}
	
}
