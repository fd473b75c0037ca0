using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Key, touch and mouse input, and the auto resolution framing.
/// </summary>
public class InputTests : EngineTest
{
	/// <summary>
	/// An empty component that only owns a registration; destroying its object is how a handler is
	/// dropped.
	/// </summary>
	class Caller : MonoBehaviour { }

	/// <summary>
	/// Records what SingleTouchController tells its subclasses.
	/// </summary>
	class Follower : SingleTouchController
	{
		/// <summary>
		/// Parallel lists: each callback adds one name and one position at the same index.
		/// </summary>
		public readonly List<string> log = new List<string>();
		public readonly List<Vector3> at = new List<Vector3>();

		void Add(string what, Vector3 pos) { log.Add(what); at.Add(pos); }
		protected override void FirstInput(Vector3 pos) { Add("first", pos); }
		protected override void InteractOnPosition(Vector3 pos) { Add("move", pos); }
		protected override void EndInput(Vector3 pos) { Add("end", pos); }
	}

	/// <summary>
	/// Shared by several tests, so it is never modified.
	/// </summary>
	static readonly List<KeyCode> space = new List<KeyCode> { KeyCode.Space };

	/// <summary>
	/// One call is one frame, so two calls with true give a press frame followed by a held frame.
	/// </summary>
	static void Key(bool down)
	{
		Input.SetKey(KeyCode.Space, down);
		Engine.Step();
	}

	static void Finger(int id, float x, float y)
	{
		// The touch list stays as set for the following frames, and a finger is still taken as new
		// although its phase is Moved.
		Input.SetTouches(new[] { new Touch { fingerId = id, position = new Vector2(x, y), phase = TouchPhase.Moved } });
		Engine.Step();
	}

	static void Mouse(float x, float y, bool down)
	{
		// The mouse shows up as a touch with fingerId -1.
		Input.SetMouse(new Vector3(x, y, 0), down);
		Engine.Step();
	}

	// An orthographic camera at the origin, size 5: pixel (640, 540) is (0, 2.5), (712, 540) is (1, 2.5).
	static Camera MakeCamera()
	{
		Camera cam = Make<Camera>("Cam");
		// Size 5 over a 720-pixel height gives 72 pixels a unit: 712 - 640 = 72 px is one unit,
		// and 540 is 180 px above the 360 centre, which is 2.5.
		cam.orthographic = true;
		return cam;
	}

	static Follower MakeFollower()
	{
		Make<InputControlTouch>();
		Follower follower = Make<Follower>();
		follower.inputCamera = MakeCamera();
		return follower;
	}

	[Fact]
	public void S9_KeyHandlersByPriorityConsume()
	{
		Make<InputControlKey>();
		List<string> log = new List<string>();
		// Low priority: its down consumes, but its held and up do not.
		InputControlKey.RegisterKeyHandler(Make<Caller>(), space, k => { log.Add("low down"); return true; },
			k => { log.Add("low held"); return false; }, k => { log.Add("low up"); return false; }, 0);
		InputControlKey.RegisterKeyHandler(Make<Caller>(), space, k => { log.Add("high down"); return true; }, 5);

		// High down consumes the press, so low down never runs, yet low held still runs on both
		// frames and low up runs on release.
		Key(true);
		Key(true);
		Key(false);
		Assert.Equal(new[] { "low held", "high down", "low held", "low up" }, log);
	}

	[Fact]
	public void KeyHandlersOfEqualPriorityNewestFirstAndDestroyedDropped()
	{
		Make<InputControlKey>();
		List<string> log = new List<string>();
		InputControlKey.RegisterKeyHandler(Make<Caller>(), space, k => { log.Add("old"); return false; });
		Caller gone = Make<Caller>();
		// Same priority as the previous one but registered later, so it is asked first and its
		// true stops "old".
		InputControlKey.RegisterKeyHandler(gone, space, k => { log.Add("new"); return true; });
		// Higher priority but bound to A, so pressing Space never reaches it.
		InputControlKey.RegisterKeyHandler(Make<Caller>(), new List<KeyCode> { KeyCode.A }, k => { log.Add("other key"); return false; }, 9);

		Key(true);
		Key(false);
		// After the owner is destroyed and a frame passes, only "old" answers the next press.
		Object.Destroy(gone.gameObject);
		Engine.Step();
		Key(true);
		Assert.Equal(new[] { "new", "old" }, log);
	}

	[Fact]
	public void S10_TouchAndMouseReachHandlersAndFollower()
	{
		Follower follower = MakeFollower();
		List<string> got = new List<string>();
		InputControlTouch.RegisterTouchHandler(Make<Caller>(), t => { got.Add("low " + t.fingerId); return false; }, 1);
		// Consumes only finger 0, so the mouse touch (-1) goes on to the low handler.
		InputControlTouch.RegisterTouchHandler(Make<Caller>(), t => { got.Add("high " + t.fingerId); return t.fingerId == 0; }, 2);

		Finger(0, 100, 100);
		Assert.Single(InputControlTouch.instance.touches);
		Input.SetTouches(new Touch[0]);
		Mouse(640, 540, true);
		Assert.Equal(-1, Assert.Single(InputControlTouch.instance.touches).fingerId);
		Mouse(712, 540, true);
		Mouse(712, 540, false);

		Assert.Empty(InputControlTouch.instance.touches);
		// Each handler is called once, when a touch starts, not on every frame; finger 0 was
		// consumed, so the follower only gets the mouse.
		Assert.Equal(new[] { "high 0", "high -1", "low -1" }, got);
		// Press frame gives first and move, the drag gives a move, and the release gives end at
		// the last position.
		Assert.Equal(new[] { "first", "move", "move", "end" }, follower.log);
		Assert.Equal(new[] { new Vector3(0, 2.5f, 0), new Vector3(0, 2.5f, 0), new Vector3(1, 2.5f, 0), new Vector3(1, 2.5f, 0) }, follower.at);

		Object.Destroy(follower);
		Engine.Step();
		Mouse(640, 540, true);   // a destroyed follower takes no new touch
		Assert.Equal(4, follower.log.Count);
	}

	[Fact]
	public void FollowerKeepsItsTouchAndTheLockEndsAndIgnoresTouches()
	{
		Follower follower = MakeFollower();
		Make<InputControl>();
		Finger(3, 640, 540);
		// Finger 3 is still set, so this frame adds a move at (0, 2.5) for it.
		Mouse(712, 540, true);   // a second touch: not followed
		InputControl.locked = true;
		Engine.Step();
		Assert.Empty(InputControlTouch.instance.touches);
		Mouse(712, 540, false);
		Mouse(712, 540, true);
		Assert.Empty(InputControlTouch.instance.touches);
		Assert.Equal(new[] { "first", "move", "move", "end" }, follower.log);
		// The lock ends the followed touch at finger 3's position, not the mouse's.
		Assert.Equal(new Vector3(0, 2.5f, 0), follower.at[3]);

		InputControl.locked = false;
		Engine.Step();
		// Finger 3 never lifted, so unlocking picks it up again as a new touch.
		Assert.Equal(3, Assert.Single(InputControlTouch.instance.touches).fingerId);
		Assert.Equal("first", follower.log[4]);

		Object.Destroy(follower);
		Engine.Step();
		Input.SetTouches(new Touch[0]);   // its finger ends once it is gone: no end for it
		Engine.Step();
		Assert.Equal("move", follower.log[follower.log.Count - 1]);
	}

	[Fact]
	public void S10_InteractableHoversInteractsAndReleases()
	{
		Follower follower = MakeFollower();
		GameObject box = new GameObject("Button");
		// The default 1x1 collider around (0, 2.5) covers pixel (640, 540) but not (100, 100).
		box.transform.position = new Vector3(0, 2.5f, 0);
		box.AddComponent<BoxCollider2D>();
		InputInteractable button = box.AddComponent<InputInteractable>();
		List<string> log = new List<string>();
		button.hoverStart += (s, e) => log.Add("hover");
		button.hoverEnd += (s, e) => log.Add("unhover");
		button.interactStart += (s, e) => log.Add("start");
		button.interactEnd += (s, e) => log.Add("end");
		button.interactRelease += (s, e) => log.Add("release");

		Finger(1, 100, 100);
		Finger(1, 640, 540);
		Finger(1, 100, 100);
		Input.SetTouches(new Touch[0]);
		Mouse(640, 540, true);
		Mouse(640, 540, false);
		Assert.Equal(new[] { "hover", "unhover", "hover", "start", "end", "release" }, log);
		// Finger 1 reached the follower, but the mouse touch did not.
		Assert.Single(follower.log, "first");   // the button consumed the mouse touch

		// Dragged off: hover and interaction end, no release.
		log.Clear();
		// A release off the button gives end without release.
		Mouse(640, 540, true);
		Mouse(100, 100, true);
		Mouse(100, 100, false);
		Assert.Equal(new[] { "hover", "start", "unhover", "end" }, log);

		// Kept on when dragged off: hover ends once and starts again on the way back.
		log.Clear();
		button.keepInteractHoverOff = true;
		Mouse(640, 540, true);
		Mouse(100, 100, true);
		Mouse(100, 100, true);
		Mouse(640, 540, true);
		Mouse(640, 540, false);
		Assert.Equal(new[] { "hover", "start", "unhover", "hover", "end", "release" }, log);

		log.Clear();
		Finger(2, 640, 540);
		Input.SetTouches(new Touch[0]);   // the finger vanishes: its end reaches the button
		Engine.Step();
		Assert.Equal(new[] { "hover", "start", "end", "release" }, log);
	}

	/// <summary>
	/// AutoResolution at (2, 1) framing a 16x9 area (visionEdge at the corner), camera child at z -10.
	/// </summary>
	static AutoResolution MakeRes(bool orthographic)
	{
		GameObject root = new GameObject("Res");
		// Inactive while being built, so AutoResolution wakes only once visionEdge is set.
		root.SetActive(false);
		root.transform.position = new Vector3(2, 1, 0);
		Camera cam = MakeCamera();
		cam.orthographic = orthographic;
		cam.transform.parent = root.transform;
		cam.transform.localPosition = new Vector3(0, 0, -10);
		AutoResolution res = root.AddComponent<AutoResolution>();
		res.visionEdge = new GameObject("Edge").transform;
		res.visionEdge.position = new Vector3(10, 5.5f, 0);
		root.SetActive(true);
		return res;
	}

	[Fact]
	public void S11_AutoResolutionFramesTheAreaAndAnchors()
	{
		AutoResolution res = MakeRes(true);
		// The edge is (8, 4.5) from the root, a 16x9 area, so the half-height is 4.5 on the
		// default screen.
		Assert.Equal(4.5f, res.useCamera.orthographicSize, 4);
		AutoRes_Anchor anchor = Make<AutoRes_Anchor>();
		anchor.alignTo = AutoResolution.Alignment.topRight;

		// 4:3 screen: the view grows taller to keep the full width.
		Screen.SetResolution(1024, 768, false);
		Engine.Step();
		// Keeping the width 16 at 4:3 gives a half-height of 8 * 3 / 4 = 6, so left = 2 - 8, right
		// = 2 + 8, top = 1 + 6 and bottom = 1 - 6.
		Assert.Equal(6f, res.useCamera.orthographicSize, 4);
		Assert.Equal(-6f, res.left, 4);
		Assert.Equal(10f, res.right, 4);
		Assert.Equal(7f, res.top, 4);
		Assert.Equal(-5f, res.bottom, 4);
		Assert.Equal(new Vector3(10, 7, 0), anchor.transform.position);
	}

	[Fact]
	public void AutoResInvertCropsAndScalesByDepth()
	{
		AutoResolution res = MakeRes(false);
		// Invert keeps the height of 4.5 and crops the width, so the right offset is 4.5 * 4 / 3 =
		// 6.
		res.invert = true;
		Screen.SetResolution(1024, 768, false);
		Engine.Step();
		Assert.Equal(4.5f, res.useCamera.orthographicSize, 4);
		Assert.Equal(6f, res.rightOffset, 4);

		// Twice as far from the camera as the AutoResolution: scale 2.
		AutoRes_Scale scaled = Make<AutoRes_Scale>();
		scaled.transform.position = new Vector3(0, 0, 10);
		GameObject far = new GameObject("Far");
		// Inactive until alignTo is set, so the anchor starts with the right alignment.
		far.SetActive(false);
		far.transform.position = new Vector3(0, 0, 10);
		far.AddComponent<AutoRes_Anchor>().alignTo = AutoResolution.Alignment.right;
		far.SetActive(true);
		Engine.Step();
		Assert.Equal(Vector3.one * 2, scaled.transform.localScale);
		// At twice the depth the offset doubles to 12, so x = 2 + 12, y stays at the root's 1 and
		// z is unchanged.
		Assert.Equal(new Vector3(14, 1, 10), far.transform.position);

		// The perspective view shows the zoomed half-height (4.5 / 2) at the AutoResolution's depth.
		res.zoom = 2f;
		Engine.Step();
		Assert.Equal(2f * Mathf.Atan(2.25f / 10f) * Mathf.Rad2Deg, res.useCamera.fieldOfView, 3);
	}
}
