/*
 * Checks the ambient motion components by building each one on bare game objects, setting its
 * public tuning fields, then advancing the engine frame by frame (Engine.Step) or by seconds
 * (Seconds). Transforms, colours and object counts are then compared against values worked out
 * from those fields. Game-phase reactions are driven through Raise, which calls
 * GamePlayStateManager's private static events by reflection. Inactive lets a test fill in a
 * component's fields before activation runs its setup. The destruction tests rely on a destroyed
 * component comparing equal to null.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// S15: the ambient motion scripts, each on small objects stepped frame by frame.
/// </summary>
public class AmbientTests : EngineTest
{
	/// <summary>
	/// Raises one of GamePlayStateManager's state events, as its countdown does.
	/// </summary>
	static void Raise(string gameEvent)
	{
		// A field-like event keeps its delegate in a private static field of the same name, so
		// reading it gives the current subscribers. With none, the value is null and the call
		// below would throw, so the component under test must already be listening.
		FieldInfo f = typeof(GamePlayStateManager).GetField(gameEvent, BindingFlags.Static | BindingFlags.NonPublic);
		((EventHandler)f.GetValue(null))(null, EventArgs.Empty);
	}

	/// <summary>
	/// Components added to an inactive object do not run Awake or OnEnable until SetActive(true),
	/// so their fields can be set first instead of starting from defaults.
	/// </summary>
	static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	[Fact]
	public void S15_AmbientWaveWorld_WaveDriftsOverTime()
	{
		AmbientWaveWorld world = Make<AmbientWaveWorld>();
		// With frequencyOverX 2, frequencyOverY 1 and no time elapsed, the expected value is
		// sin(2·x + 1·y) at (0.3, 0.4).
		world.frequencyOverX = 2f;
		world.frequencyOverY = 1f;
		world.frequencyOverTimeX = 1f;
		world.frequencyOverTimeY = 2f;

		Assert.Equal(Mathf.Sin(2 * 0.3f + 0.4f), world.WaveX(0.3f, 0.4f), 4);
		// After 0.5 s the time terms add 0.5 · frequencyOverTimeX = 0.5 to x and 0.5 ·
		// frequencyOverTimeY = 1 to y, giving the phase 2·(0.3 + 0.5) + (0.4 + 1).
		Seconds(0.5f);
		Assert.Equal(Mathf.Sin(2 * (0.3f + 0.5f) + (0.4f + 1f)), world.WaveX(0.3f, 0.4f), 3);
	}

	[Fact]
	public void S15_AmbientWaveObj_SwaysChildrenByDistanceAndTurnsThem()
	{
		AmbientWaveWorld world = Make<AmbientWaveWorld>();
		world.frequencyOverX = world.frequencyOverY = 1f;
		GameObject root = new GameObject("Weed");
		Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
		a.position = new Vector3(0, 1, 0);
		b.position = new Vector3(0, 2, 0);
		a.parent = root.transform;
		b.parent = a;
		AmbientWaveObj weed = root.AddComponent<AmbientWaveObj>();
		weed.maxEffect = 1f;
		weed.effectScaleMult = 1f;
		weed.upScaleUse = 0.5f;
		root.transform.localScale = new Vector3(2, 1, 1); // effect 0.5 + 0.5 * 2

		// With an effect factor of 1.5, B at distance 2 moves by the full WaveX(0, 2)·1.5, and A
		// at distance 1 moves by the 1/2 share of that.
		Engine.Step();
		// The nearer bit moves by half as much as the farthest.
		Assert.Equal(world.WaveX(0, 1) * 0.5f * 1.5f, a.position.x, 4);
		Assert.Equal(world.WaveX(0, 2) * 1.5f, b.position.x, 4);
		// The sway is horizontal only: A's height stays at 1.
		Assert.Equal(1f, a.position.y);
		// A turns to follow the line toward its last descendant; the leaf B keeps its rotation.
		Assert.Equal(-GameUtility.GetAngle(b.position - a.position), EffectTests.Signed(a.eulerAngles.z), 3);
		Assert.Equal(0f, b.eulerAngles.z);
	}

	[Fact]
	public void S15_BoatMovement_BobsAndPatrolsBetweenBounds()
	{
		BoatMovement boat = Make<BoatMovement>();
		boat.Xpos = 1f;
		boat.Zpos = 5f;
		boat.Xmin = -2f;
		boat.Xmax = 2f;
		boat.Ymin = -1f;
		boat.Ymax = 1f;
		boat.moveSpeedX = 4f;
		boat.moveSpeedY = 4f;
		boat.treshold = 0.1f;
		Engine.Step(); // Start places it
		Vector3 last = boat.transform.position;
		Assert.Equal(5f, last.z);
		// One frame at moveSpeedX 4 is expected to move it 4/60 ≈ 0.067 left from Xpos 1, so it
		// sets off toward Xmin.
		Assert.Equal(1f - 4f / 60, last.x, 3);

		float minX = 0, maxX = 0, minY = 0, maxY = 0;
		// 240 frames at speed 4 cover far more than the 4-unit span from Xmin to Xmax, so both
		// bounds are reached several times.
		for (int i = 0; i < 240; i++)
		{
			Engine.Step();
			Vector3 p = boat.transform.position;
			// Faces its direction: 90 going left, 270 going right.
			Assert.Equal(p.x < last.x ? 90f : 270f, boat.transform.eulerAngles.y);
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
			last = p;
		}
		// The boat may pass a bound by up to 0.1 before it turns back.
		Assert.InRange(minX, -2.1f, -2f);
		Assert.InRange(maxX, 2f, 2.1f);
		Assert.InRange(minY, -1.07f, -0.93f); // within a step of its bounds
		Assert.InRange(maxY, 0.93f, 1.07f);
	}

	[Fact]
	public void S15_CameraFollow_LeadsTheTargetAndSettles()
	{
		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(2, 3, 0);
		CameraFollow follow = Make<CameraFollow>();
		follow.transform.position = new Vector3(0, 0, -10);
		follow.followObj = target;
		follow.followSpeed = 2f;
		follow.forwardSpeed = 3f;
		// On the first frame the camera jumps straight to the target's x and y and keeps its own z
		// of -10.
		Engine.Step();
		Assert.Equal(new Vector3(2, 3, -10), follow.transform.position);

		// After the target moves, the camera has to overshoot in x while staying below the target
		// in y.
		target.position = new Vector3(4, 5, 0);
		float maxX = 0;
		for (int i = 0; i < 60; i++)
		{
			Engine.Step();
			maxX = Mathf.Max(maxX, follow.transform.position.x);
			Assert.True(follow.transform.position.y < 5f);
		}
		Assert.True(maxX > 4.3f); // leads past the target while it trails behind
		Seconds(5f); // settles on the target (a plain lerp, so only nearly)
		Assert.InRange((follow.transform.position - new Vector3(4, 5, -10)).magnitude, 0f, 1e-4f);
	}

	[Fact]
	public void S15_CameraPivotHandler_LowersAndLevelsOnGamePrep()
	{
		Make<ShockwaveGame>();
		GameObject go = Inactive("Pivot");
		CameraPivotHandler pivot = go.AddComponent<CameraPivotHandler>();
		pivot.upX = 30f;
		pivot.upPos = new Vector3(0, 4, -10);
		pivot.downPos = new Vector3(0, 1, -10);
		pivot.lerpRotateSpeed = pivot.lerpMoveSpeed = 2f;
		pivot.moveRotateSpeed = 5f;
		pivot.moveMoveSpeed = 0.5f;
		pivot.menuFrequency = 0.5f;
		pivot.gameFrequency = 1f;
		// Strength is set on both value and valueTarget, so it holds at 2 instead of easing in
		// from another value.
		pivot.sideWave.strength.value = pivot.sideWave.strength.valueTarget = 2f;
		// A lerp speed of 100 brings frequency onto its target within the first second, so
		// menuFrequency 0.5 can be checked to three places.
		pivot.sideWave.frequency.valueLerpSpeed = 100f;
		go.SetActive(true);
		Assert.Equal(pivot.upPos, go.transform.position);
		Assert.Equal(30f, go.transform.localEulerAngles.x);

		Seconds(1f);
		Assert.Equal(pivot.upPos, go.transform.position);
		Assert.Equal(30f, go.transform.localEulerAngles.x, 3);
		Assert.Equal(0.5f, pivot.sideWave.frequency.value, 3);
		Assert.NotEqual(0f, pivot.sideWave.value);
		// The side wave's current value drives the y rotation directly, read back as a signed
		// angle.
		Assert.Equal(pivot.sideWave.value, EffectTests.Signed(go.transform.localEulerAngles.y), 3);

		// After onGamePrep and 5 s, the pivot is expected at downPos, level in x, with the wave at
		// gameFrequency 1.
		Raise("onGamePrep");
		Seconds(5f);
		Assert.Equal(pivot.downPos, go.transform.position);
		Assert.Equal(0f, go.transform.localEulerAngles.x);
		Assert.Equal(1f, pivot.sideWave.frequency.value, 3);
	}

	[Fact]
	public void S15_SunLightWiggle_SwaysOnACircle()
	{
		SunLightWiggle sun = Make<SunLightWiggle>();
		sun.transform.localEulerAngles = new Vector3(0, 0, 45);
		sun.strength = 10f;
		sun.frequency = 2f;

		// Strength 10 scales sin and cos of the phase into x and y, while z keeps its 45.
		Seconds(0.5f); // t = 1
		Assert.Equal(new Vector3(Mathf.Sin(1) * 10, Mathf.Cos(1) * 10, 45), sun.transform.localEulerAngles);
	}

	[Fact]
	public void S15_VisionDrift_SetsVerticalSineOffset()
	{
		VisionDrift drift = Make<VisionDrift>();
		drift.transform.localPosition = new Vector3(3, 3, 3);
		drift.drift.frequency.value = drift.drift.frequency.valueTarget = 2f;
		drift.drift.strength.value = drift.drift.strength.valueTarget = 0.5f;

		// Frequency 2 for 0.5 s gives phase 1, so y is sin(1)·0.5. x and z read 0 despite the
		// start at (3, 3, 3), so the offset replaces the local position rather than adding to it.
		Seconds(0.5f);
		Assert.Equal(new Vector3(0, Mathf.Sin(1) * 0.5f, 0), drift.transform.localPosition);
	}

	[Fact]
	public void S15_WaveBitEmitter_FiresBurstsOverAngles()
	{
		ShockWaveBit bit = Engine.CreatePrefab("Bit").AddComponent<ShockWaveBit>();
		bit.gameObject.AddComponent<SpriteRenderer>();
		GameObject go = Inactive("Emitter");
		go.transform.position = new Vector3(2, 1, 0);
		go.transform.eulerAngles = new Vector3(0, 0, 30);
		WaveBitEmitter emitter = go.AddComponent<WaveBitEmitter>();
		emitter.waveBitObj = bit;
		emitter.waveColor = Color.red;
		// Equal minimum and maximum fix the pause at 0.41 s, just past the 0.4 s checked below, so
		// the first shot lands two frames later.
		emitter.pauseTimeMin = emitter.pauseTimeMax = 0.41f;
		emitter.fireAmount = 2;
		emitter.emission = 9f; // shots per second within a burst
		// Eight shots per full circle puts 45° between bits. From the emitter's 30° up to 30 +
		// maxAngle 90, one shot holds bits at 30, 75 and 120.
		emitter.fullCircleWaveAmount = 8;
		emitter.maxAngle = 90f;
		emitter.useSpeed = 3f;
		emitter.emit = true;
		go.SetActive(true);

		Seconds(0.4f);
		Assert.Empty(Object.FindObjectsOfType<ShockWaveBit>());
		Engine.Step(2);
		ShockWaveBit[] bits = Object.FindObjectsOfType<ShockWaveBit>();
		// The expected order assumes FindObjectsOfType lists bits in the order they were created.
		Assert.Equal(new[] { 30f, 75f, 120f }, bits.Select(b => (float)Math.Round(b.transform.eulerAngles.z, 3)));
		Assert.All(bits, b => Assert.Equal(Color.red, b.GetComponent<SpriteRenderer>().color));
		Engine.Step(5);
		Vector3 d = bits[1].transform.position - go.transform.position; // flies out along its angle
		Assert.Equal(75f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg, 2);
		Engine.Step(2);
		// At 9 shots a second, the burst's second shot comes about 6.7 frames after the first, so
		// seven frames on there are two shots of three bits each.
		Assert.Equal(6, Object.FindObjectsOfType<ShockWaveBit>().Length);
		Engine.Step(10); // the pause between bursts
		Assert.Equal(6, Object.FindObjectsOfType<ShockWaveBit>().Length);
		Engine.Step(25);
		// Once the 0.41 s pause has run, the next burst's first shot adds three more bits.
		Assert.Equal(9, Object.FindObjectsOfType<ShockWaveBit>().Length);
	}

	[Fact]
	public void S15_SpawnObjOnStart_HiddenUntilGameStartThenGrowsIn()
	{
		Make<ShockwaveGame>();
		GameObject puff = Engine.CreatePrefab("Puff");
		puff.AddComponent<SpriteRenderer>();
		GameObject go = new GameObject("Buoy");
		go.transform.position = new Vector3(1, 3, 0);
		go.transform.localScale = new Vector3(2, 2, 2);
		SpawnObjOnStart spawn = go.AddComponent<SpawnObjOnStart>();
		spawn.grow.overgrow = 1.3f;
		spawn.grow.overgrowRegain = 1f;
		spawn.grow.valueLerpSpeed = 4f;
		spawn.grow.valueMoveSpeed = 1f;
		spawn.createOnCreate = puff;
		// Made before any game start, the object hides itself at once: it is inactive and scaled
		// to zero.
		Assert.False(go.activeSelf);
		Assert.Equal(Vector3.zero, go.transform.localScale);
		Seconds(1f);

		Raise("onGameStart");
		Assert.True(go.activeSelf);
		// The prefab given as createOnCreate is the only SpriteRenderer, and it is placed at the
		// object's position.
		Assert.Equal(new Vector3(1, 3, 0), Object.FindObjectsOfType<SpriteRenderer>().Single().transform.position);
		float peak = 0;
		// The peak must pass 2.2, above the stored scale of 2, before the scale settles back at
		// exactly (2, 2, 2).
		for (int i = 0; i < 300; i++)
		{
			Engine.Step();
			peak = Mathf.Max(peak, go.transform.localScale.x);
		}
		Assert.True(peak > 2.2f); // pops past its size
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);

		Raise("onGameStart"); // an active one is left alone
		Assert.Single(Object.FindObjectsOfType<SpriteRenderer>());
		Assert.True(Make<SpawnObjOnStart>().gameObject.activeSelf); // made during play: shown at once
	}

	[Fact]
	public void S15_OutScreenBlast_GrowsFadesAndDestroysItself()
	{
		OutScreenBlast blast = Make<OutScreenBlast>();
		GameObject sphere = new GameObject("Sphere");
		sphere.transform.parent = blast.transform;
		blast.sphere = sphere.transform;
		blast.sphereRender = sphere.AddComponent<MeshRenderer>();
		blast.sphereTime = 0.5f;
		blast.time = 1f;
		blast.endScale = 3f;

		// At 0.25 s, half of sphereTime, the scale is 1.5 of endScale 3 and the alpha is 0.5: both
		// are linear in elapsed time over sphereTime.
		Seconds(0.25f);
		Assert.Equal(1.5f, sphere.transform.localScale.x, 2);
		Assert.Equal(0.5f, blast.sphereRender.material.color.a, 2);
		Seconds(0.3f);
		Assert.Equal(Vector3.one * 3, sphere.transform.localScale);
		Assert.Equal(0f, blast.sphereRender.material.color.a);
		// At 0.95 s the blast is still alive; by 1.05 s it has passed time 1 and has been
		// destroyed.
		Seconds(0.4f);
		Assert.True(blast != null);
		Seconds(0.1f);
		Assert.True(blast == null);
	}

	[Fact]
	public void S15_TrailSelfDestroy_CountsDownOnlyOnceDetached()
	{
		Transform player = new GameObject("Player").transform;
		TrailSelfDestroy trail = Make<TrailSelfDestroy>();
		trail.transform.parent = player;
		trail.time = 0.5f;

		// While the trail is parented nothing counts down. After detaching, 0.45 s is short of
		// time 0.5, and 0.55 s is past it.
		Seconds(1f);
		Assert.True(trail != null);
		trail.transform.parent = null;
		Seconds(0.45f);
		Assert.True(trail != null);
		Seconds(0.1f);
		Assert.True(trail == null);
	}

	[Fact]
	public void S15_DestroyLifeTime_DestroysAfterItsLifeTimeOnGameTime()
	{
		// At half time scale, lifeTime 0.5 ends after 1 s of real time, so the mark survives 0.95
		// s and is gone by 1.05 s.
		EffectTests.Gameplay().timeScale = 0.5f;
		DestroyLifeTime mark = Make<DestroyLifeTime>();
		mark.lifeTime = 0.5f;

		Seconds(0.95f);
		Assert.True(mark != null);
		Seconds(0.1f);
		Assert.True(mark == null);
	}
}
