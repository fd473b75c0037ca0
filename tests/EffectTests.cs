/*
 * Checks the visual effect components (sprite flashes, beats, hovers, text and panel fades, sprite
 * animation, bars and a stretched line sprite). Each is driven through the engine's frame
 * stepping, then transforms, colours, material property blocks and canvas alpha are read back.
 * Helpers build blank centred sprites, a started gameplay TimeGroup for components on game time,
 * and a two-node bar with a sound manager. Played reports which sounds were played by listing the
 * clip names of live GameSoundPlayer objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// S14: the effect scripts, each on small objects stepped frame by frame.
/// </summary>
public class EffectTests : EngineTest
{
	internal static Sprite Blank(int w = 16, int h = 16)
	{
		return Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
	}

	internal static TimeGroup Gameplay()
	{
		return StartGameTime(Engine.CreatePrefab("Gameplay").AddComponent<TimeGroup>());
	}

	/// <summary>
	/// An angle read back in 0..360 as -180..180.
	/// </summary>
	internal static float Signed(float angle)
	{
		// For example, 350 becomes -10. Exactly 180 stays 180, so tests compare half turns by
		// magnitude.
		return angle > 180f ? angle - 360f : angle;
	}

	static MaterialPropertyBlock Block(SpriteRenderer r)
	{
		// A fresh block filled from the renderer each time, so every read sees the current values.
		MaterialPropertyBlock b = new MaterialPropertyBlock();
		r.GetPropertyBlock(b);
		return b;
	}

	[Fact]
	public void S14_FlashSprite_HoldsOrFadesThenDropsToZero()
	{
		SpriteRenderer root = new GameObject("Ship").AddComponent<SpriteRenderer>();
		SpriteRenderer child = new GameObject("Sail").AddComponent<SpriteRenderer>();
		child.transform.parent = root.transform;
		// A property already on the child shows that the flash merges into its block instead of
		// replacing it.
		MaterialPropertyBlock other = new MaterialPropertyBlock();
		other.SetFloat("_Other", 3f);
		child.SetPropertyBlock(other);
		FlashSprite flash = root.gameObject.AddComponent<FlashSprite>();

		// Hold mode: the amount stays at 0.8 for the 0.5 s duration, then drops to 0.
		flash.Flash(Color.red, 0.8f, 0.5f, false);
		Seconds(0.4f);
		foreach (SpriteRenderer r in new[] { root, child })
		{
			Assert.Equal(Color.red, Block(r).GetColor("_FlashColor"));
			Assert.Equal(0.8f, Block(r).GetFloat("_FlashAmount"));
		}
		Assert.Equal(3f, Block(child).GetFloat("_Other"));
		Seconds(0.15f);
		Assert.Equal(0f, Block(child).GetFloat("_FlashAmount"));

		// Fade mode: the amount falls linearly from 1, so it reads 0.5 halfway through the 0.5 s.
		flash.Flash(Color.blue, 1f, 0.5f, true);
		Seconds(0.25f);
		Assert.Equal(0.5f, Block(child).GetFloat("_FlashAmount"), 2);
		Seconds(0.3f);
		Assert.Equal(0f, Block(child).GetFloat("_FlashAmount"));
	}

	[Fact]
	public void S14_HeartBeatEffect_BeatsUpAndBackRepeatsAfterPauseAndStops()
	{
		HeartBeatEffect beat = Make<HeartBeatEffect>();
		beat.Steps = 3;
		beat.Increment = 0.1f;
		beat.BeatPause = 0.5f;
		beat.Continious = true;
		beat.yAxis = true;
		Transform t = beat.transform;

		beat.StartEffect();
		float peak = 0f;
		// Three steps of 0.1 raise the x scale to a peak of 1.3, and it returns to one within 8
		// frames while y stays at 1.
		for (int i = 0; i < 8; i++)
		{
			Engine.Step();
			peak = Mathf.Max(peak, t.localScale.x);
			Assert.Equal(1f, t.localScale.y);
		}
		Assert.Equal(1.3f, peak, 4);
		Assert.Equal(Vector3.one, t.localScale);
		// 24 frames of the 0.5 s BeatPause keep the base scale; 0.15 s later the next beat has
		// begun.
		for (int i = 0; i < 24; i++)
		{
			Engine.Step(); // the pause between beats
			Assert.Equal(Vector3.one, t.localScale);
		}
		Seconds(0.15f);
		Assert.True(t.localScale.x > 1.05f);

		beat.StopEffect();
		// StopEffect freezes the scale where it is, without resetting it.
		Vector3 held = t.localScale;
		Seconds(1f);
		Assert.Equal(held, t.localScale);

		beat.StartEffect();
		Engine.Step(2);
		beat.enabled = false;   // mid-beat: the start size stays the base
		beat.enabled = true;
		// Eight frames end the beat at exactly one, so re-enabling mid-beat did not take the
		// enlarged scale as the base.
		Engine.Step(8);
		Assert.Equal(Vector3.one, t.localScale);
	}

	[Fact]
	public void S14_HoverEffect_BobsUpByMagnitudeAlongItsCurveAndBack()
	{
		HoverEffect prefab = Engine.CreatePrefab("Hover").AddComponent<HoverEffect>();
		prefab.Magnitude = 1f;
		prefab.Duration = 1f;
		prefab.LerpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.9f), new Keyframe(1, 1));
		prefab.PlayOnAwake = true;

		HoverEffect hover = Object.Instantiate(prefab, new Vector3(2, 3, 0), Quaternion.identity);
		// After 15 frames the height is expected near 3.9, about 0.9 of Magnitude, the value of
		// the curve's middle key.
		Engine.Step(15);
		Assert.InRange(hover.transform.position.y, 3.85f, 3.95f);
		float peak = 0f;
		for (int i = 0; i < 75; i++)
		{
			Engine.Step();
			peak = Mathf.Max(peak, hover.transform.position.y);
		}
		// The peak is the full Magnitude, and 90 frames in all end back at the spawn position.
		Assert.Equal(4f, peak, 3);
		Assert.Equal(new Vector3(2, 3, 0), hover.transform.position);
	}

	[Fact]
	public void S14_TextFlashEffect_FadesOutAndInRepeatedlyUntilStopped()
	{
		Text text = Make<Text>();
		TextFlashEffect effect = text.gameObject.AddComponent<TextFlashEffect>();
		effect.Speed = 2f;
		effect.Continious = true;
		Engine.Step();

		effect.Flash();
		Seconds(0.25f);
		// At Speed 2 a fade lasts 0.5 s: half faded at 0.25 s, out at 0.5 s, back in by 1 s, and
		// half out again at 1.25 s.
		Assert.InRange(text.canvasRenderer.GetAlpha(), 0.4f, 0.6f);
		Seconds(0.25f);
		Assert.InRange(text.canvasRenderer.GetAlpha(), 0f, 0.1f);
		Seconds(0.5f);
		Assert.InRange(text.canvasRenderer.GetAlpha(), 0.9f, 1f);
		Seconds(0.25f);
		Assert.InRange(text.canvasRenderer.GetAlpha(), 0.4f, 0.6f);

		// After StopEffect the text ends hidden at exactly 0 instead of coming back to 1.
		effect.StopEffect();
		Seconds(1.5f);
		Assert.Equal(0f, text.canvasRenderer.GetAlpha());
	}

	[Fact]
	public void S14_TextFlashEffect_FlashOnStartFadesAtItsSpeed()
	{
		Text text = Make<Text>();
		TextFlashEffect effect = text.gameObject.AddComponent<TextFlashEffect>();
		effect.Speed = 2f;
		effect.FlashOnStart = true;

		Seconds(0.5f); // out over 1 / Speed seconds
		Assert.InRange(text.canvasRenderer.GetAlpha(), 0f, 0.1f);
		Seconds(0.5f); // and back in
		Assert.InRange(text.canvasRenderer.GetAlpha(), 0.9f, 1f);
	}

	[Fact]
	public void S14_PanelFade_FadesPerFrameAndDisablesOnFadeOut()
	{
		PanelFade fade = Make<PanelFade>();
		CanvasGroup group = fade.GetComponent<CanvasGroup>();
		fade.DisableOnFadeOut = true;
		Engine.Step(); // Start turns the unset step into 0.1 per frame

		// FadeIn sets alpha to 0 at once; at 0.1 per frame it reads 0.5 after five frames.
		fade.FadeIn();
		Assert.Equal(0f, group.alpha);
		Engine.Step(5);
		Assert.Equal(0.5f, group.alpha, 4);
		Engine.Step(10);
		Assert.True(group.alpha >= 0.999f);

		// FadeOut falls from full at the same rate. The object stays active until alpha reaches
		// about 0, and DisableOnFadeOut then deactivates it.
		fade.FadeOut();
		Engine.Step(5);
		Assert.Equal(0.5f, group.alpha, 4);
		Assert.True(fade.gameObject.activeSelf);
		Engine.Step(8);
		Assert.True(group.alpha <= 0.001f);
		Assert.False(fade.gameObject.activeSelf);
	}

	[Fact]
	public void S14_SpriteAnimator_PlaysLoopsRewindsAndRaisesEvents()
	{
		GameObject go = new GameObject("Anim");
		SpriteRenderer r = go.AddComponent<SpriteRenderer>();
		SpriteAnimator anim = go.AddComponent<SpriteAnimator>();
		List<Sprite> s = new List<Sprite> { Blank(), Blank(), Blank() };
		List<string> log = new List<string>();
		// started, stopped and frame are subscribed on the type, so they are static and hear every
		// animator.
		SpriteAnimator.started += (o, e) => log.Add("start");
		SpriteAnimator.stopped += (o, e) => log.Add("stop");
		SpriteAnimator.frame += (o, e) => log.Add("" + e.frameIndex);
		anim.frameInterval = 40f; // ms
		anim.loop = true;

		anim.Animate(s, 1);
		Assert.Same(s[1], r.sprite);
		Engine.Step(5); // 83 ms: two steps, the second looping to the first frame
		Assert.Same(s[0], r.sprite);
		anim.playBackSpeed = -1f;
		Engine.Step(); // rewinds past the first frame to the last
		Assert.Same(s[2], r.sprite);
		anim.loop = false;
		anim.playBackSpeed = 1f;
		Engine.Step(3); // runs off the end and stops
		Assert.False(anim.isAnimating);
		Assert.Same(s[2], r.sprite);
		// The log reads: start, frame 2, frame 0 after looping, frame 2 after rewinding, then
		// stop, followed by a frame event with index 3, one past the last sprite.
		Assert.Equal("start,2,0,2,stop,3", string.Join(",", log));
	}

	[Fact]
	public void S14_SpriteUIBar_SizesAlongLongerAxisAndRegainsColour()
	{
		Gameplay();
		GameObject go = new GameObject("Bar");
		go.transform.localScale = new Vector3(1, 4, 1);
		SpriteRenderer r = go.AddComponent<SpriteRenderer>();
		r.color = Color.blue;
		SpriteUIBar bar = go.AddComponent<SpriteUIBar>();
		bar.spriteRenderer = r;
		bar.regainColorTime = 0.5f;

		// The longer axis is y (4), so 0.25 gives 4 · 0.25 = 1 and x is left alone.
		bar.UpdateSize(0.25f);
		Assert.Equal(new Vector3(1, 1, 1), go.transform.localScale);
		bar.UpdateSize(2f); // clamped, and scaled from the first size
		Assert.Equal(new Vector3(1, 4, 1), go.transform.localScale);

		// The new colour shows at once and blends back to the original blue over regainColorTime.
		// Halfway through, both r and b are 0.5.
		bar.ChangeBarColor(Color.red);
		Assert.Equal(Color.red, r.color);
		Seconds(0.25f);
		Assert.Equal(0.5f, r.color.b, 1);
		Assert.Equal(0.5f, r.color.r, 1);
		Seconds(0.3f);
		Assert.Equal(Color.blue, r.color);
	}

	/// <summary>
	/// A bar of two nodes with a sound manager; the nodes start on the empty sprite.
	/// </summary>
	static NodedUIBar NodedBar(params Sprite[] fills)
	{
		Gameplay();
		// Sounds played by the bar show up as GameSoundPlayer objects, which Played reads.
		Make<GameSoundManager>().soundPlayer = Engine.CreatePrefab("Player").AddComponent<GameSoundPlayer>();
		GameObject go = new GameObject("Bar");
		go.SetActive(false);
		NodedUIBar bar = go.AddComponent<NodedUIBar>();
		bar.nodeFillSprites = fills.ToList();
		for (int i = 0; i < 2; i++)
		{
			SpriteRenderer node = new GameObject("Node").AddComponent<SpriteRenderer>();
			node.sprite = fills[0];
			bar.nodeRenderers.Add(node);
		}
		bar.fillNodeSound = Sound("fill");
		bar.emptyNodeSound = Sound("empty");
		bar.wobbleStrength = 0.2f;
		bar.wobble.frequency.value = bar.wobble.frequency.valueTarget = 10f;
		go.SetActive(true);
		return bar;
	}

	static GameSound Sound(string clip)
	{
		GameObject go = new GameObject(clip);
		go.AddComponent<AudioSource>().clip = AudioClip.Create(clip, 44100, 1, 44100, false);
		return go.AddComponent<GameSound>();
	}

	static string Played()
	{
		return string.Join(",", Object.FindObjectsOfType<GameSoundPlayer>().Select(p => p.GetComponent<AudioSource>().clip.name));
	}

	static void SetValue(NodedUIBar bar, float value)
	{
		// Setting value and valueTarget together skips any easing, so one step shows the final
		// state.
		bar.value.value = bar.value.valueTarget = value;
		Engine.Step();
	}

	[Fact]
	public void S14_NodedUIBar_ShowsNodesPerValueAndPlaysFillSounds()
	{
		Sprite empty = Blank(), part = Blank(), full = Blank();
		NodedUIBar bar = NodedBar(empty, part, full);
		Transform first = bar.nodeRenderers[0].transform;

		// Each node covers half the range, so 0.5 fills the first node with the last sprite and
		// leaves the second empty.
		SetValue(bar, 0.5f);
		Assert.Same(full, bar.nodeRenderers[0].sprite);
		Assert.Same(empty, bar.nodeRenderers[1].sprite);
		Assert.NotEqual(1f, first.localScale.x); // filling kicks the wobble
		Assert.Equal(Vector3.one, bar.nodeRenderers[1].transform.localScale);
		Assert.Equal("fill", Played());

		SetValue(bar, 1f);
		Assert.Same(full, bar.nodeRenderers[1].sprite);
		SetValue(bar, 0f);
		Assert.Same(empty, bar.nodeRenderers[0].sprite);
		Assert.Same(empty, bar.nodeRenderers[1].sprite);
		// Each node that fills plays one fill sound, and each that empties plays one empty sound,
		// in that order.
		Assert.Equal("fill,fill,empty,empty", Played());
		SetValue(bar, 0.25f);   // the first node half full
		// Half of a node selects the middle of the three fill sprites.
		Assert.Same(part, bar.nodeRenderers[0].sprite);
		Assert.Same(empty, bar.nodeRenderers[1].sprite);
	}

	[Fact]
	public void S14_LineRender2D_StretchesSpriteBetweenPoints()
	{
		LineRender2D render = Make<LineRender2D>();
		render.line = new GameObject("Line").AddComponent<SpriteRenderer>();
		render.line.sprite = Blank(10, 100);
		render.width = 20;
		render.pointA = new GameObject("A").transform;
		render.pointB = new GameObject("B").transform;
		render.pointA.position = new Vector3(1, 1, 0);
		render.pointB.position = new Vector3(5, 1, 0);
		Transform line = render.line.transform;

		render.PoolObjUpdate(0.1f);
		Assert.Equal(new Vector3(3, 1, 0), line.position);
		// The scale is the same after the next move because both segments are 4 long; only
		// position and angle follow the direction.
		Assert.Equal(new Vector3(2, 0.04f, 1), line.localScale);
		Assert.Equal(90f, Mathf.Abs(Signed(line.eulerAngles.z)), 3);

		render.pointB.position = new Vector3(1, -3, 0); // redrawn on every update
		render.PoolObjUpdate(0.1f);
		// The sprite sits at the segment's midpoint: between (1, 1) and (1, -3) that is (1, -1).
		Assert.Equal(new Vector3(1, -1, 0), line.position);
		Assert.Equal(new Vector3(2, 0.04f, 1), line.localScale);
		Assert.Equal(180f, Mathf.Abs(Signed(line.eulerAngles.z)), 3);

		render.pointB.position = new Vector3(4, 5, 0);   // along the segment (3, 4)
		render.PoolObjUpdate(0.1f);
		// The segment's angle, atan2(4, 3) = 53.13°, minus 90° gives -36.87°, in line with the 90
		// and 180 magnitudes above.
		Assert.Equal(-36.87f, Signed(line.eulerAngles.z), 2);
	}
}
