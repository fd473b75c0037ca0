/*
 * Tests for the LivelyEffects value types, screen shake, particle group regulation and weighted
 * random choice. The value types are plain objects advanced by explicit Update(dt) calls, so their
 * numbers can be traced exactly. ScreenShake and ParticleRegulator are components driven by
 * Engine.Step and Seconds, and the tests read their results back from the transform or the
 * ParticleSystem. ChancedSelection picks among a list by weight, with Random seeded so the counts
 * are stable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Lively values, screen shake, particle groups and weighted choice.
/// </summary>
public class ValueTests : EngineTest
{
	[Fact]
	public void S12_LivelyValuesMoveWithTime()
	{
		// Snaps to a new random target in range every second.
		LivelyEffects.MorphingValue morph = new LivelyEffects.MorphingValue { valueMin = 2, valueMax = 4, valueMorph = 100, resetTimeMin = 1, resetTimeMax = 1 };
		List<float> seen = new List<float>();
		// Fifty 0.1 s steps cover 5 s with a reset every second. Allowing 2 to 6 distinct values
		// leaves room for repeated draws and for resets that land at the edges.
		for (int i = 0; i < 50; i++) { morph.Update(0.1f); seen.Add(morph.value); }
		Assert.All(seen, v => Assert.InRange(v, 2f, 4f));
		Assert.InRange(seen.Distinct().Count(), 2, 6);

		LivelyEffects.SmoothMatchValue match = new LivelyEffects.SmoothMatchValue { valueTarget = 1, valueMoveSpeed = 2 };
		// Speed 2 over 0.25 s moves the value 0.5 toward 1. The next 1 s would carry it 2 further,
		// but it stops exactly at the target.
		match.Update(0.25f);
		Assert.Equal(0.5f, match.value, 5);
		match.Update(1f);
		Assert.Equal(1f, match.value);

		LivelyEffects.SinusValue sinus = new LivelyEffects.SinusValue();
		// Setting both value and valueTarget skips smoothing. Frequency π/2 over 1 s gives a phase
		// of π/2, and sin = 1 times strength 2 gives 2.
		sinus.frequency.value = sinus.frequency.valueTarget = Mathf.PI / 2;
		sinus.strength.value = sinus.strength.valueTarget = 2;
		sinus.Update(1f);
		Assert.Equal(2f, sinus.value, 4);

		LivelyEffects.TimerValue timer = new LivelyEffects.TimerValue { time = 2 };
		timer.Run();
		timer.Update(0.5f);
		// 0.5 s of a 2 s timer gives 0.25.
		Assert.Equal(0.25f, timer.percent, 5);
		LivelyEffects.CountDownValue countdown = new LivelyEffects.CountDownValue { speed = 2 };
		countdown.Run(4f);
		countdown.Update(0.5f);
		// Run(4) at speed 2 lasts 2 s. After 0.5 s, 1 of 4 has elapsed, so percent counts down to
		// 0.75.
		Assert.Equal(0.75f, countdown.percent, 5);
		Assert.True(countdown.isRunning);
	}

	[Fact]
	public void TimersCompleteOnceAndClamp()
	{
		int done = 0;
		LivelyEffects.TimerValue timer = new LivelyEffects.TimerValue { time = 1 };
		timer.timerCompleted += () => done++;
		// Updates before Run do nothing. After Run, 0.6 s plus 0.6 s passes the 1 s time; RunNew
		// in between does not restart the timer, and the completion fires once. A later update
		// does not fire it again.
		timer.Update(5f);
		Assert.Equal(0, done);   // never run: idle
		timer.Run();
		timer.Update(0.6f);
		timer.RunNew();          // still running: not restarted
		timer.Update(0.6f);
		Assert.Equal(1, done);
		Assert.Equal(0f, timer.invPercent, 5);
		Assert.False(timer.isRunning);
		timer.Update(1f);
		Assert.Equal(1, done);

		LivelyEffects.CountDownValue countdown = new LivelyEffects.CountDownValue();
		countdown.timerCompleted += () => done++;
		countdown.Run(1f);
		// 1.5 s overshoots the 1 s countdown. It completes once and clamps, with invPercent at 1.
		countdown.Update(1.5f);
		countdown.Update(1f);
		Assert.Equal(2, done);
		Assert.Equal(1f, countdown.invPercent, 5);
	}

	[Fact]
	public void OverGrowPopsPastOneAndSettles()
	{
		LivelyEffects.OverGrowValue pop = new LivelyEffects.OverGrowValue { overgrow = 1.5f, overgrowRegain = 2, valueMoveSpeed = 3 };
		pop.Reset();
		float peak = 0;
		// Growing overshoots past 1 to a peak between 1.2 and the overgrow of 1.5, then settles at
		// exactly 1 with the target reset to 1.
		for (int i = 0; i < 30; i++) { pop.Update(0.1f); peak = Mathf.Max(peak, pop.value); }
		Assert.InRange(peak, 1.2f, 1.5f);
		Assert.Equal(1f, pop.value);
		Assert.Equal(1f, pop.valueTarget);

		// Shrinking to 0 resets, ready for the next pop.
		pop.grow = false;
		for (int i = 0; i < 10; i++) { pop.Update(0.1f); }
		Assert.Equal(0f, pop.value);
		Assert.Equal(1.5f, pop.valueTarget);
	}

	static float Offset(ScreenShake shake)
	{
		// Only x and y count, so the camera's z of −10 does not inflate the offset.
		return ((Vector2)shake.transform.localPosition).magnitude;
	}

	[Fact]
	public void S13_ShakesAndKnockbacksFadeBack()
	{
		ScreenShake a = Make<ScreenShake>("CamA"), b = Make<ScreenShake>("CamB");
		a.transform.localPosition = new Vector3(0, 0, -10);
		ScreenShake.ShakeAll(0.5f);
		Engine.Step();
		// ShakeAll reaches every ScreenShake. A shake of up to ±0.5 per axis stays under 0.5·√2 ≈
		// 0.707.
		Assert.InRange(Offset(a), 1e-6f, 0.71f);
		Assert.InRange(Offset(b), 1e-6f, 0.71f);
		Assert.Equal(-10f, a.transform.localPosition.z);
		Seconds(0.3f);   // past the default maxTime of 0.25 s
		Assert.Equal(new Vector3(0, 0, -10), a.transform.localPosition);

		a.knockbackEnabled = true;
		a.knockBackRestore = 1;
		// Only a has knockback enabled: it jumps 0.5 on x and restores at 1 per second, so one
		// step pulls it back by frameTime. b does not move.
		ScreenShake.KnockbackAll(0.5f, 0);
		Engine.Step();
		Assert.Equal(new Vector3(0.5f - Engine.frameTime, 0, -10), a.transform.localPosition);
		Assert.Equal(Vector3.zero, b.transform.localPosition);
		Seconds(0.5f);
		Assert.Equal(new Vector3(0, 0, -10), a.transform.localPosition);
	}

	[Fact]
	public void ShakeDataTimingKnockbackFormsAndDebugSwitch()
	{
		ScreenShake cam = Make<ScreenShake>();
		cam.knockbackEnabled = true;   // knockBackRestore 0: the offset holds
		// strengthYMult 0 keeps y at 0. With maxTime 0.5, the shake is still on at 0.4 s and gone
		// by 0.6 s.
		ScreenShake.ShakeAll(new ScreenShake.ShakeData { strength = 1, maxTime = 0.5f, strengthYMult = 0 });
		Seconds(0.4f);
		Assert.InRange(Offset(cam), 1e-6f, 1f);
		Assert.Equal(0f, cam.transform.localPosition.y);
		Seconds(0.2f);
		Assert.Equal(Vector3.zero, cam.transform.localPosition);

		// (3, 4) normalizes to (0.6, 0.8), and times 2 gives (1.2, 1.6).
		ScreenShake.KnockbackAllNormalized(3, 4, 2);
		Engine.Step();
		Assert.Equal(new Vector3(1.2f, 1.6f, 0), cam.transform.localPosition);
		// A length of 2 at 90° gives (0, 2), which replaces the earlier offset rather than adding
		// to it.
		ScreenShake.KnockbackAllAngular(2, 90);
		Engine.Step();
		Assert.Equal(new Vector3(0, 2, 0), cam.transform.localPosition);

		// With debugEnabled off, both the shake and the knockback are ignored and the position
		// holds.
		LivelyEffects.debugEnabled = false;
		ScreenShake.ShakeAll(1f);
		ScreenShake.KnockbackAll(5, 5);
		Engine.Step();
		Assert.Equal(new Vector3(0, 2, 0), cam.transform.localPosition);
	}

	[Fact]
	public void S16_GroupDrivesItsRegulators()
	{
		ParticleRegulator[] regs = new ParticleRegulator[2];
		for (int i = 0; i < regs.Length; i++)
		{
			regs[i] = Make<ParticleRegulator>("Sparks" + i);
			regs[i].system = regs[i].gameObject.AddComponent<ParticleSystem>();
			// Maximums of 100 and 200, so charge maps to a different rate for each regulator.
			regs[i].maxParticles = 100 * (i + 1);
		}
		ParticleGroupRegulator group = Make<ParticleGroupRegulator>();
		group.ParticleRegulators = regs;
		// One step starts both particle systems.
		Engine.Step();
		Assert.All(regs, r => Assert.True(r.system.isPlaying));

		group.SetGroupColor(Color.red);
		// Charge scales each maximum: 0.5 gives 50 and 100. 1.4 is clamped to 1, giving 200, and
		// −0.2 is clamped to 0.
		group.SetGroupCharge(0.5f);
		Assert.All(regs, r => Assert.Equal(Color.red, r.system.main.startColor.color));
		Assert.Equal(50f, regs[0].system.emission.rateOverTime.constant, 4);
		Assert.Equal(100f, regs[1].system.emission.rateOverTime.constant, 4);
		group.SetGroupCharge(1.4f);
		Assert.Equal(200f, regs[1].system.emission.rateOverTime.constant, 4);
		group.SetGroupCharge(-0.2f);
		Assert.Equal(0f, regs[1].system.emission.rateOverTime.constant);

		group.StopGroupEmmiting();
		Assert.All(regs, r => Assert.False(r.system.isPlaying));
	}

	/// <summary>
	/// Not selectable for any caller.
	/// </summary>
	class Gated : ChancedSelection
	{
		/// <summary>
		/// This passes only for a null caller and only when the base rule agrees, so the tests'
		/// "player" calls never pick it.
		/// </summary>
		public override bool CanSelect(object caller) { return caller == null && base.CanSelect(caller); }
	}

	[Fact]
	public void S18_PicksByChanceAmongSelectable()
	{
		Random.InitState(7);
		ChancedSelection never = new ChancedSelection(), rare = new ChancedSelection { chance = 1 }, common = new ChancedSelection { chance = 3 };
		List<ChancedSelection> options = new List<ChancedSelection> { never, rare, new Gated { chance = 4 }, common };
		// Only rare and common are ever picked. Common holds 3 of the 4 selectable weight, about
		// 750 of 1000 picks, checked within 650 to 850.
		List<ChancedSelection> picks = Enumerable.Range(0, 1000).Select(i => ChancedSelection.GetSelection(options, "player")).ToList();
		Assert.Equal(1000, picks.Count(p => p == rare || p == common));
		Assert.InRange(picks.Count(p => p == common), 650, 850);
		Random.InitState(659178);   // the first draw is the top of the range
		Assert.Same(common, ChancedSelection.GetSelection(options, "player"));
	}

	[Fact]
	public void ChancedSelectionGivesDefaultWhenNoneSelectable()
	{
		// An entry left at the default chance is not selectable, and an empty list also yields
		// null.
		Assert.Null(ChancedSelection.GetSelection(new List<ChancedSelection> { new ChancedSelection() }));
		Assert.Null(ChancedSelection.GetSelection(new List<ChancedSelection>()));
	}
}
