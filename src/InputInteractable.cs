using UnityEngine;

/// <summary>
/// Collider2D object that takes touches through InputControlTouch at its own inputPriority and
/// raises hover and interact events.
/// </summary>
public class InputInteractable : MonoBehaviour
{
	public bool interactive = true;
	public bool consumes = true;
	
	public event System.EventHandler<EasyTouchArgs> interactStart = delegate { };
	public event System.EventHandler<EasyTouchArgs> interactEnd = delegate { };
	public event System.EventHandler<EasyTouchArgs> interactRelease = delegate { };
	public event System.EventHandler hoverStart = delegate { };
	public event System.EventHandler hoverEnd = delegate { };
	
	public Collider2D interactCollider{get;protected set;}
	public EasyTouch currentTouch{get;protected set;}
	public bool interacting{get;protected set;}
	public bool hovering{get;protected set;}
	protected InputControlTouchHandler handler;
	public int inputPriority;
	public bool keepInteractHoverOff;
	
	void Awake()
	{
		AwakeInteractable();
	}
	
	protected virtual void AwakeInteractable()
	{
		
		interactCollider = gameObject.GetComponent<Collider2D>();
		
		// inputPriority is read once here; changing it after Awake has no effect on routing.
		handler = InputControlTouch.RegisterTouchHandler(this, InputStart, InputUpdate, InputEnd,inputPriority);
	}

	/// <summary>
	/// Checks if this interactable can consume a touch in the game world. The passed in position
	/// should be in screen space.
	/// </summary>
	/// <returns><c>true</c>, if interactable screen hit was checked, <c>false</c> otherwise.</returns>
	/// <param name="position">Position.</param>
	public bool CheckInteractableScreenHit(Vector2 position)
	{
		if(gameObject.activeSelf && interactCollider != null && interactive && enabled)
		{
			// Counts as a hit through any active camera whose culling mask includes this object's
			// layer.
			for(int i = 0; i < Camera.allCamerasCount; i++)
			{
				Camera c = Camera.allCameras[i];
				if(c.gameObject.activeSelf && c.enabled && GameUtility.IsInLayerMask(gameObject,c.cullingMask))
				{
					Vector2 worldPos = c.ScreenToWorldPoint(position);
					if(interactCollider.OverlapPoint(worldPos))
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Checks if this interactable can consume a touch in the game world using the given
	/// position. The given position should be in the game world.
	/// </summary>
	/// <returns><c>true</c>, if interactable hit was checked, <c>false</c> otherwise.</returns>
	/// <param name="position">Position.</param>
	public bool CheckInteractableHit(Vector2 position)
	{
		if(gameObject.activeSelf && interactCollider != null && interactive && enabled)
		{
			return interactCollider.OverlapPoint(position);
		}
		return false;
	}
	
	protected bool InputStart(EasyTouch touch)
	{
		if(CheckInteractableScreenHit(touch.position))
		{		
			// A second touch over the object is still consumed when consumes is set, but it does
			// not replace the current touch.
			if(currentTouch == null)
			{
				currentTouch = touch;
				InteractionStart();
			}

			return consumes;
		}

		return false;
	}
	
	protected virtual void InteractionStart()
	{
		interacting = true;
		if(!hovering)
		{
			hovering = true;
			hoverStart(this,null);
		}
		
		
		interactStart(this, new EasyTouchArgs { touch = currentTouch });
	}
	
	protected bool InputUpdate(EasyTouch touch)
	{
		if(touch == currentTouch)
		{
			// Dragging off the collider ends hover, and the interaction too unless
			// keepInteractHoverOff is set; dragging back on then hovers again.
			if(!CheckInteractableScreenHit(touch.position))
			{
				if(hovering)
					HoverInteractionEnd();
			}
			else if(!hovering)
			{
				hovering = true;
				hoverStart(this,null);
			}
		}
		
		// Returns false so updates keep going to every handler and no touch end is forced on
		// others.
		return false;
	}
	
	protected virtual void HoverInteractionEnd()
	{
		hovering = false;
		hoverEnd(this, null);
		if(!keepInteractHoverOff)
			InteractionEnd();
	}
	
	void Update()
	{
		UpdateTouches();
	}
	
	protected void UpdateTouches()
	{
		// Hover from touches passing over is tracked only while not interacting; during an
		// interaction, InputUpdate handles hover.
		if(!interacting && gameObject.activeSelf && interactCollider != null && interactive && enabled)
		{
			bool hit = false;
			
			for(int i = 0; i < InputControlTouch.instance.touches.Count; i++)
			{
				EasyTouch touch = InputControlTouch.instance.touches[i];
				if(CheckInteractableScreenHit(touch.position))
				{
					hit = true;
					break;
				}
				
			}
			
			if(!hovering && hit)
			{
				hoverStart(this, null);
				hovering = true;
			}
			else if(hovering && !hit)
			{
				hoverEnd(this, null);
				hovering = false;
			}
			
		}
	}
	
	protected bool InputEnd(EasyTouch touch)
	{
		if(touch == currentTouch && interacting)
		{
			InteractionRelease();
		}
		
		return false;
	}
	
	public virtual void InteractionRelease()
	{
		// Kept because InteractionEnd clears currentTouch before interactRelease is raised.
		EasyTouch touch = currentTouch;
		InteractionEnd();
		interactRelease(this, new EasyTouchArgs { touch = touch });
	}
	
	protected virtual void InteractionEnd()
	{
		interactEnd(this,new EasyTouchArgs{touch = currentTouch});
		currentTouch = null;
		
		interacting = false;
		hovering = false;
	}

	public void ForceInteractionEnd()
	{
		if(interacting)
		{
			InteractionEnd();
		}
	}
}
