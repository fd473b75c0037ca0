/*
 * Fits a child camera to the rectangle that runs from this transform out to the visionEdge
 * transform. Without invert, the whole rectangle stays visible at any screen aspect. With invert,
 * the rectangle fills the screen instead. SetupAutoRes runs once, on Awake or on the first edge
 * query. FixResolution then sets the orthographic size, the four edge offsets and a perspective
 * field of view that matches them. LateUpdate calls FixResolution again whenever the screen size,
 * edge offset, camera depth, zoom or x/y position changes. Each refit also notifies the registered
 * addons.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AutoResolution : MonoBehaviour
{
	public enum Alignment
	{
		none,
		left,
		top,
		right,
		bottom,
		topLeft,
		topRight,
		bottomLeft,
		bottomRight
	}

	protected float baseFOV;
	/// <summary>
	/// Camera z minus this transform's z. LateUpdate compares it with the current difference to
	/// notice depth changes.
	/// </summary>
	protected float baseCameraZ;
	public float zoom = 1f;
	public Transform visionEdge;
	/// <summary>
	/// Absolute x and y distance from this transform to visionEdge: the half-width and half-height
	/// that must fit.
	/// </summary>
	protected Vector3 edgePoint;
	public bool invert = false;
	protected float lastZoom = 0f;
	protected Vector3 lastPos = Vector3.zero;

	protected List<AutoRes_Base> addons = null;

	protected float originalSize = 0f;
	protected float screenHorizontal = 0f;
	protected float screenVertical = 0f;
	protected float lastWidth = 0f;
	protected float lastHeight = 0f;

	protected bool initd = false;

	public Camera useCamera { get; protected set; }

	public float leftOffset { get; protected set; }
	/// <summary>
	/// Edge queries call SetupAutoRes first, so they work even before Awake. These use this
	/// transform's position; the camera* variants use the camera's position.
	/// </summary>
	public float left
	{
		get
		{
			SetupAutoRes();
			return transform.position.x + leftOffset;
		}
	}
	public float cameraLeft
	{
		get
		{
			SetupAutoRes();
			return useCamera.transform.position.x + leftOffset;
		}
	}
	public float topOffset { get; protected set; }
	public float top
	{
		get
		{
			SetupAutoRes();
			return transform.position.y + topOffset;
		}
	}
	public float cameraTop
	{
		get
		{
			SetupAutoRes();
			return useCamera.transform.position.y + topOffset;
		}
	}

	public float rightOffset { get; protected set; }
	public float right
	{
		get
		{
			SetupAutoRes();
			return transform.position.x + rightOffset;
		}
	}
	public float cameraRight
	{
		get
		{
			SetupAutoRes();
			return useCamera.transform.position.x + rightOffset;
		}
	}
	public float bottomOffset { get; protected set; }
	public float bottom
	{
		get
		{
			SetupAutoRes();
			return transform.position.y + bottomOffset;
		}
	}
	public float cameraBottom
	{
		get
		{
			SetupAutoRes();
			return useCamera.transform.position.y + bottomOffset;
		}
	}


	void Awake()
	{
		SetupAutoRes();
	}

	protected void SetupAutoRes()
	{
		// Runs only once; later calls return at once.
		if (initd)
		{
			return;
		}
		initd = true;
		
		useCamera = gameObject.GetComponentInChildren<Camera>();
		baseFOV = useCamera.fieldOfView;
		Vector3 diff = (useCamera.transform.position - transform.position);
		baseCameraZ = diff.z;

		lastPos = transform.position;

		FixResolution();
	}

	public void AddAddon(AutoRes_Base addon)
	{
		if (addons == null)
		{
			addons = new List<AutoRes_Base>();
		}
		if (!addons.Contains(addon))
		{
			addons.Add(addon);
		}
	}

	// (newDepth - cameraZ) / (depth - cameraZ)
	public float SizeMultZ(float z)
	{
		// A missing or orthographic camera does not scale with depth. Example: camera at z -10,
		// this at z 0 and z = 10 gives 20 / 10 = 2.
		if (useCamera == null || useCamera.orthographic)
		{
			return 1f;
		}
		float newZ = z - useCamera.transform.position.z;
		float baseZ = transform.position.z - useCamera.transform.position.z;

		// If this transform is at or behind the camera, baseZ is 0 or less and 1 is returned
		// instead.
		if (baseZ > 0f)
		{
			return newZ / baseZ;
		}

		return 1f;
	}

	protected void FixResolution()
	{
		edgePoint = visionEdge.position - transform.position;
		edgePoint.x = Mathf.Abs(edgePoint.x);
		edgePoint.y = Mathf.Abs(edgePoint.y);
		
		// Aspect of the area to show. Example: edgePoint (8, 4) gives 2.
		float fixedRatio = edgePoint.x / edgePoint.y;

		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		// A zero screen dimension counts as 1, so the ratio never divides by zero.
		if (screenWidth == 0)
		{
			screenWidth = 1;
		}
		if (screenHeight == 0)
		{
			screenHeight = 1;
		}
		float screenRatio = screenWidth / screenHeight;

		float division = screenRatio / fixedRatio;

		// Example with fixedRatio 2 and a 1600x1200 screen (ratio 1.333): division is 0.667, so
		// the multiplier is 1.5 and the size is 6. The half-width 6 * 1.333 = 8 then just fits.
		// With invert on a wider screen the multiplier drops below 1 and crops the height instead.
		float screenMult = invert ? Mathf.Min(1f, 1f / division) : Mathf.Max(1f, 1f / division);
		
		useCamera.orthographicSize = (edgePoint.y * screenMult) / zoom;
		
		// Must run before the FOV step, which reads topOffset.
		BorderRefresh(screenRatio);

		
		Vector3 diff = (useCamera.transform.position - transform.position);
		baseCameraZ = diff.z;
		
		// Perspective FOV that shows the same half-height (topOffset) at the background depth:
		// twice atan(half-height / distance), in degrees. topOffset already holds the zoom.
		float cameraFOV = (Mathf.Atan(topOffset / Mathf.Abs(baseCameraZ)) * Mathf.Rad2Deg) * 2f;
		useCamera.fieldOfView = cameraFOV;
		
		// Recorded so LateUpdate can detect what changed.
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		lastZoom = zoom;
		lastPos = transform.position;
	}

	void LateUpdate()
	{
		Vector3 bgPosition = transform.position;
		Vector2 edge = visionEdge.position - transform.position;
		Vector3 diff = (useCamera.transform.position - transform.position);
		float zDiff = diff.z;

		// Only x and y of the position are compared. A z move shows up through the camera z
		// difference instead.
		if (Screen.width != lastWidth || 
		    Screen.height != lastHeight || 
		    edgePoint.x != Mathf.Abs(edge.x) || 
		    edgePoint.y != Mathf.Abs(edge.y) || 
		    baseCameraZ != zDiff ||
		    lastZoom != zoom ||
		    bgPosition.x != lastPos.x ||
		    bgPosition.y != lastPos.y)
		{
			FixResolution();
		}
	}

	protected void BorderRefresh(float screenRatio)
	{
		// orthographicSize is the half-height, and times the aspect it gives the half-width.
		leftOffset = -(useCamera.orthographicSize * screenRatio);
		topOffset = (useCamera.orthographicSize);
		rightOffset = (useCamera.orthographicSize * screenRatio);
		bottomOffset = -(useCamera.orthographicSize);

		if (addons != null)
		{
			for (int i = 0; i < addons.Count; i++)
			{
				if (addons[i] != null)
				{
					addons[i].UpdatedRes();
				}
				else
				{
					// Destroyed addons compare equal to null and are dropped. The i-- keeps the
					// next entry from being skipped.
					addons.RemoveAt(i);
					i--;
				}
			}
		}
	}
}
