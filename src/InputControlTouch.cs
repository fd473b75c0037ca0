/*
 * Tracks every active finger and, off mobile, a left-button mouse touch as EasyTouch objects. It
 * routes each start, update and end through touch handlers kept in ascending priority, with ties
 * placed after earlier ones, and scans them from the end. A new touch that no handler claims is
 * announced on the static touchStarted event. An update that no handler claims goes to the touch's
 * own touchUpdated event. Each Update purges handlers of destroyed callers, then syncs platform
 * touches, then the mouse.
 */
using UnityEngine;
using System.Collections.Generic;

public class EasyTouchArgs : System.EventArgs
{
	public EasyTouch touch;
}



public class InputControlTouch : BaseManager<InputControlTouch>
{
	
	public static event System.EventHandler<EasyTouchArgs> touchStarted = delegate { };
	
	public List<EasyTouch> touches;

	protected EasyTouch mouseTouch;
	protected Vector3 lastMousePos;
	protected static List<InputControlTouchHandler> handlers;

	void Awake()
	{
		StayAlive();
		touches = new List<EasyTouch>();

		if(handlers == null)
			handlers = new List<InputControlTouchHandler>();
	}

	public static InputControlTouchHandler RegisterTouchHandler(MonoBehaviour caller, TouchDelegate touchStarted)
	{
		return RegisterTouchHandler(caller, touchStarted, null, null);
	}
	
	public static InputControlTouchHandler RegisterTouchHandler(MonoBehaviour caller, TouchDelegate touchStarted, int inputPriority)
	{
		return RegisterTouchHandler(caller, touchStarted, null, null, inputPriority);
	}

	public static InputControlTouchHandler RegisterTouchHandler(MonoBehaviour caller, TouchDelegate touchStarted, TouchDelegate touchUpdated, TouchDelegate touchEnded)
	{
		return RegisterTouchHandler(caller, touchStarted, touchUpdated, touchEnded, 0);
	}

	public static InputControlTouchHandler RegisterTouchHandler(MonoBehaviour caller, TouchDelegate touchStarted, TouchDelegate touchUpdated, TouchDelegate touchEnded, int inputPriority)
	{
		InputControlTouchHandler handler = new InputControlTouchHandler(caller.gameObject, touchStarted, touchUpdated, touchEnded, inputPriority);
		

		if(handlers == null)
			handlers = new List<InputControlTouchHandler>();
		
		int i;
		for(i = 0; i < handlers.Count; i++)
		{
			if(handlers[i].inputPriority > handler.inputPriority)
				break;
		}
		handlers.Insert(i,handler);

		return handler;
	}

	void Update()
	{
		TouchUpdate();
	}

	protected void TouchUpdate()
	{
		for(int i = 0; i < handlers.Count; i++)
		{
			if(handlers[i].caller == null)
			{
				handlers.RemoveAt(i);
				i--;
			}
		}

		TouchSyncUpdate();
		MouseSyncUpdate();
	}

	protected void TouchSyncUpdate()
	{
		
		Touch[] inputTouches = Input.touches;
		for(int i = 0; i < inputTouches.Length; i++)
		{
			bool unregistered = true;
			for(int j = 0; j < touches.Count; j++)
			{
				if(touches[j].fingerId == inputTouches[i].fingerId)
				{				
					unregistered = false;

					touches[j].UpdateTouch(inputTouches[i]);
					UpdateTouch(touches[j]);

					// The ended touch stays in touches. It is removed on the first later frame its
					// finger id is missing from Input.touches.
					if(inputTouches[i].phase == TouchPhase.Ended || inputTouches[i].phase == TouchPhase.Canceled)
						EndTouch(touches[j]);
					break;
				}
			}

			// While input is locked, new fingers are not tracked.
			if(unregistered && !InputControl.locked)
			{		
				EasyTouch touch = new EasyTouch();
				touch.UpdateTouch(inputTouches[i]);
				touches.Add(touch);
				NewTouch(touch);
			}
		}

		for(int i = 0; i < touches.Count; i++)
		{
			bool unfound = true;
			// While input is locked, this check is skipped and unfound stays true, so every
			// tracked touch, the mouse one included, is ended and dropped. Otherwise the mouse
			// touch, with id -1, is exempt.
			if(!InputControl.locked)
			{
				unfound = true;
				for(int j = 0; j < inputTouches.Length; j++)
				{
					if(touches[i].fingerId == inputTouches[j].fingerId)
					{
						unfound = false;
						break;
					}
				}
				if(touches[i].fingerId == -1)
					unfound = false;
			}


			if(unfound)
			{
				EndTouch(touches[i]);
				touches.RemoveAt(i);
				i--;
			}
		}
		
	}

	protected void MouseSyncUpdate()
	{
		if(Application.isMobilePlatform)return;

		if(Input.GetMouseButtonDown(0) && !InputControl.locked)
		{
			EndMouseTouch();
			StartMouseTouch();
		}
		
		if(Input.GetMouseButtonUp(0))
			EndMouseTouch();

		if(mouseTouch != null)
		{
			Vector3 deltaPos = Input.mousePosition-lastMousePos;
			// On the frame the mouse touch starts, lastMousePos was just set, so the delta is
			// zero. Stationary then replaces Began before any update handler sees it.
			TouchPhase phase = deltaPos != Vector3.zero?TouchPhase.Moved:TouchPhase.Stationary;
			mouseTouch.UpdateMouse(phase,Input.mousePosition,deltaPos);
			UpdateTouch(mouseTouch);
			lastMousePos = Input.mousePosition;
		}
	}

	protected void StartMouseTouch()
	{
		lastMousePos = Input.mousePosition;
		mouseTouch = new EasyTouch();
		mouseTouch.UpdateMouse(TouchPhase.Began, Input.mousePosition,Vector2.zero);
		touches.Add(mouseTouch);
		NewTouch(mouseTouch);

	}

	protected void EndMouseTouch()
	{
		if(mouseTouch != null)
		{
			mouseTouch.UpdateMouse(TouchPhase.Ended, Input.mousePosition,Vector2.zero);
			EndTouch(mouseTouch);
			touches.Remove(mouseTouch);
			mouseTouch = null;
		}
	}

	protected void NewTouch(EasyTouch touch)
	{
		int currPriority = int.MinValue;
		// The first handler to return true fixes currPriority. Others of that same priority are
		// still offered the touch, and the scan stops at the first lower one. With priorities 0,
		// 2, 2, 5, where 5 declines and a 2 claims, both 2s are asked and 0 is not.
		for(int i = handlers.Count-1; i >= 0; i--)
		{
			if(handlers[i].inputPriority >= currPriority)
			{
				if(handlers[i].TouchStarted(touch))
					currPriority = handlers[i].inputPriority;
			}
			else
				break;
		}
		
		if(currPriority == int.MinValue)
			touchStarted(this, new EasyTouchArgs{touch = touch});
	}

	protected void UpdateTouch(EasyTouch touch)
	{
		int currPriority = int.MinValue;
		// This is the same scan, but handlers below a claiming priority get TouchEnded instead. A
		// claim makes the touch raise touchEnded and clear its listeners, so anything that took it
		// from touchStarted loses it.
		for(int i = handlers.Count-1; i >= 0; i--)
		{
			if(handlers[i].inputPriority >= currPriority)
			{
				if(handlers[i].TouchUpdated(touch))
					currPriority = handlers[i].inputPriority;
			}
			else
				handlers[i].TouchEnded(touch);
		}

		if(currPriority <= int.MinValue)
			touch.UpdateEvent();
		else
			touch.UpdateEndEvent();
	}

	protected void EndTouch(EasyTouch touch)
	{

		// Marks the touch ended first, which raises its touchEnded event once, then tells every
		// handler regardless of priority.
		touch.TouchEnded();
		for(int i = handlers.Count-1; i >= 0; i--)
			handlers[i].TouchEnded(touch);
	}
}

[System.Serializable]
public class InputControlTouchHandler
{
	public int inputPriority;
	
	public InputControlTouchHandler(GameObject caller, TouchDelegate touchStarted, TouchDelegate touchUpdated, TouchDelegate touchEnded, int inputPriority)
	{
		this.caller = caller;
		this.touchStarted = touchStarted;
		this.touchUpdated = touchUpdated;
		this.touchEnded = touchEnded;
		this.inputPriority = inputPriority;
	}

	public GameObject caller{get;private set;}
	public TouchDelegate touchStarted{get;private set;}
	public TouchDelegate touchUpdated{get;private set;}
	public TouchDelegate touchEnded{get;private set;}



	public bool TouchStarted(EasyTouch t)
	{
		if(touchStarted != null)
			return touchStarted(t);
		return false;
	}

	public bool TouchUpdated(EasyTouch t)
	{
		if(touchUpdated != null)
			return touchUpdated(t);
		return false;
	}

	public void TouchEnded(EasyTouch t)
	{
		if(touchEnded != null)
			touchEnded(t);
	}
}
