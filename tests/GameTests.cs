using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game jobs, played in the scene that the start builds, fed by pad input.
/// </summary>
public class GameTests : EngineTest
{
	public GameTests()
	{
		SceneManager.LoadScene(GameScene.Register());
		Engine.Step();
	}

	static void Tap(string button)
	{
		Input.SetButton(button, true);
		Engine.Step();
		Input.SetButton(button, false);
		Engine.Step();
	}

	static void Space()
	{
		Input.SetKey(KeyCode.Space, true);
		Engine.Step();
		Input.SetKey(KeyCode.Space, false);
		Engine.Step();
	}

	/// <summary>
	/// Holds a stick axis for a few frames (one menu step however long), then centres it.
	/// </summary>
	static void Stick(string axis, float value)
	{
		Input.SetAxis(axis, value);
		Engine.Step(10);
		Input.SetAxis(axis, 0);
		Engine.Step();
	}

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static bool Shown(string panel)
	{
		GameObject go = GameObject.Find(panel);
		return go != null && go.GetComponent<CanvasGroup>().alpha >= 1f;
	}

	/// <summary>
	/// Steps for the given time, calling each after every frame; returns how many sounds started
	/// (pooled GameSoundPlayers that became active).
	/// </summary>
	static int Run(float seconds, Action each = null)
	{
		int started = 0;
		HashSet<GameSoundPlayer> last = new HashSet<GameSoundPlayer>(Object.FindObjectsOfType<GameSoundPlayer>());
		for (int i = 0; i < Math.Round(seconds / Engine.frameTime); i++)
		{
			Engine.Step();
			GameSoundPlayer[] now = Object.FindObjectsOfType<GameSoundPlayer>();
			started += now.Count(p => !last.Contains(p));
			last = new HashSet<GameSoundPlayer>(now);
			if (each != null) { each(); }
		}
		return started;
	}

	/// <summary>
	/// Whether each transform's localScale changes over the next 20 frames (a heartbeat cycle).
	/// </summary>
	static bool[] Beats(params Transform[] beats)
	{
		bool[] changed = new bool[beats.Length];
		Vector3[] before = beats.Select(b => b.localScale).ToArray();
		Run(20 * Engine.frameTime, () =>
		{
			for (int i = 0; i < beats.Length; i++) { changed[i] |= beats[i].localScale != before[i]; }
		});
		return changed;
	}

	/// <summary>
	/// The menu options whose heartbeat runs.
	/// </summary>
	static string Highlighted()
	{
		GameObject[] options = Object.FindObjectOfType<CanvasManager>().MenuOptions;
		bool[] beats = Beats(options.Select(o => o.GetComponentInChildren<HeartBeatEffect>().transform).ToArray());
		return string.Join(",", options.Where((o, i) => beats[i]).Select(o => o.name));
	}

	/// <summary>
	/// From the menu to the moment the players' input is switched on.
	/// </summary>
	static void StartMatch()
	{
		Tap("X360P1_A");
		Seconds(6f);
	}

	[Fact]
	public void G1_StickMovesTheMenuHighlightAndAPicksTheOption()
	{
		Assert.Equal("Start", Highlighted());
		Stick("X360P1_LeftVertical", 1);
		Assert.Equal("Options", Highlighted());
		Stick("X360P2_LeftVertical", 1);
		Stick("X360P2_LeftVertical", 1);
		Assert.Equal("Exit", Highlighted());
		Tap("X360P1_A");
		Assert.True(Engine.quit);

		for (int i = 0; i < 3; i++) { Stick("X360P1_LeftVertical", -1); }
		Assert.Equal("Start", Highlighted());
		Tap("X360P1_A");
		Engine.Step(3);
		Assert.InRange(Find<CanvasGroup>("MenuPanel").alpha, 0.1f, 0.9f);
		Engine.Step(11);
		Assert.Null(GameObject.Find("MenuPanel"));
		Assert.InRange(Find<CanvasGroup>("GamePlayPanel").alpha, 0.1f, 0.9f);
		Seconds(1f);
		Assert.True(Shown("GamePlayPanel"));
	}

	[Fact]
	public void G1_SpaceAdvancesOneStateAPress()
	{
		GameObject menu = GameObject.Find("MenuPanel");
		string[] shows = { "GamePlayPanel", "GameOverPanel", "MenuPanel" };
		for (int i = 0; i < 3; i++)
		{
			Space();
			// A second press during the menu's fade is ignored.
			if (i == 0) { Engine.Step(); Space(); }
			// The last press comes just before game over starts taking A.
			Seconds(i == 1 ? 2.25f : 1f);
			Assert.True(Shown(shows[i]));
			Assert.Equal(i == 1, GameObject.Find("GameOverPanel") != null);
		}
		Assert.NotEqual(menu, GameObject.Find("MenuPanel"));
		// No handler of the old scene is left to answer the pad.
		Tap("X360P1_Start");
		Tap("X360P1_A");
		Seconds(1f);
		Assert.True(Shown("GamePlayPanel"));
	}

	[Fact]
	public void G2_AOnOptionsShowsCreditsAndAfter2sABringsBackTheMenu()
	{
		Stick("X360P1_LeftVertical", 1);
		Tap("X360P1_A");
		Seconds(1f);
		Assert.Null(GameObject.Find("MenuPanel"));
		Assert.True(Shown("CreditsPanel"));
		Tap("X360P1_A");
		Seconds(1f);
		Assert.True(Shown("CreditsPanel"));

		Seconds(1f);
		Tap("X360P1_A");
		Seconds(1f);
		Assert.Null(GameObject.Find("CreditsPanel"));
		Assert.True(Shown("MenuPanel"));
		Assert.Equal("Options", Highlighted());

		// Space leaves the credits before the delay is over; A in the menu then starts the match alone.
		Tap("X360P1_A");
		Seconds(1f);
		Space();
		Seconds(3f);
		Stick("X360P1_LeftVertical", -1);
		Tap("X360P1_A");
		Seconds(1f);
		Assert.Null(GameObject.Find("MenuPanel"));
		Assert.True(Shown("GamePlayPanel"));
	}

	[Fact]
	public void G3_CountdownThenTheMatchStarts()
	{
		ShockwaveGame game = ShockwaveGame.instance;
		Transform pivot = GameObject.Find("CameraPivot").transform, cam = Camera.main.transform;
		Behaviour input = Find<SidePlayerXBoxInput>("P1"), weapon = Find<PlayerWaveWeapon>("P2");
		Seconds(1f);
		Assert.Equal(4f, pivot.position.y);
		Assert.Null(GameObject.Find("Buoy"));

		Tap("X360P1_A");
		Seconds(0.5f);
		Assert.True(game.gamePrep);
		Assert.False(game.gameActive || input.enabled || weapon.enabled);

		string[] texts = { "Three", "Two", "One", "Go" };
		Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		bool[] centred = new bool[4];
		float buoyScale = -1;
		int sounds = Run(5f, () =>
		{
			// Each text reaches the centre and the screen shakes while it is there.
			for (int i = 0; i < 4; i++) { centred[i] |= Find<Text>(texts[i]).transform.position == centre && cam.localPosition != Vector3.zero; }
			GameObject buoy = GameObject.Find("Buoy");
			if (buoy != null && buoyScale < 0) { buoyScale = buoy.transform.localScale.x; }
		});
		Assert.Equal(4, sounds);
		Assert.All(centred, Assert.True);
		Assert.True(game.gameActive && input.enabled && weapon.enabled);
		Assert.InRange(buoyScale, 0f, 0.2f);

		Seconds(3f);
		Assert.Equal(1f, GameObject.Find("Buoy").transform.localScale.x, 2);
		Assert.Equal(1f, pivot.position.y, 2);
	}

	[Fact]
	public void G4_StickWalksAJumpsDoubleJumpsAndWallJumps()
	{
		StartMatch();
		Transform p1 = GameObject.Find("P1").transform, cam = Camera.main.transform;

		// Walking right into the wall stops there and shakes the screen.
		bool shook = false;
		Input.SetAxis("X360P1_LeftHorizontal", 1);
		Run(1.5f, () => shook |= cam.localPosition != Vector3.zero);
		Assert.InRange(p1.position.x, -0.8f, -0.6f);
		Assert.True(shook);

		// A jump up along the wall, then A again in the air pushes away from it; the stick held
		// toward the wall gets its air control back only gradually.
		Input.SetAxis("X360P1_LeftHorizontal", 0);
		Seconds(0.5f);
		Tap("X360P1_A");
		Input.SetAxis("X360P1_LeftHorizontal", 1);
		Engine.Step(6);
		Tap("X360P1_A");
		Engine.Step(10);
		Assert.True(p1.position.x < -1.65f);

		// Landing shakes the screen.
		Input.SetAxis("X360P1_LeftHorizontal", 0);
		shook = false;
		Run(2f, () => shook |= p1.position.y < 0.6f && cam.localPosition != Vector3.zero);
		Assert.True(shook);

		Tap("X360P1_A");
		Seconds(0.5f);
		float y = p1.position.y;
		Assert.True(y > 2f);
		Tap("X360P1_A");
		Seconds(0.3f);
		Assert.True(p1.position.y > y + 0.5f);
	}

	/// <summary>
	/// Charges the shockwave for the given time and releases it; returns the mean velocity of the
	/// bits it fired.
	/// </summary>
	static Vector3 Fire(float charge)
	{
		Input.SetButton("X360P1_X", true);
		Seconds(charge);
		Input.SetButton("X360P1_X", false);
		Engine.Step();
		ShockWaveBit[] bits = Object.FindObjectsOfType<ShockWaveBit>();
		Assert.NotEmpty(bits);
		Vector3[] from = bits.Select(b => b.transform.position).ToArray();
		Engine.Step();
		Vector3 sum = Vector3.zero;
		for (int i = 0; i < bits.Length; i++) { sum += bits[i].transform.position - from[i]; }
		return sum / bits.Length / Engine.frameTime;
	}

	[Fact]
	public void G5_XChargesAndFiresBitsAimedByTheRightStick()
	{
		StartMatch();
		Transform p1 = GameObject.Find("P1").transform, p2 = GameObject.Find("P2").transform;
		Input.SetAxis("X360P1_RightVertical", 1);
		Vector3 slow = Fire(0.2f);
		Assert.True(slow.y > 3f && Mathf.Abs(slow.x) < 0.01f);
		Seconds(1f);
		Assert.Empty(Object.FindObjectsOfType<ShockWaveBit>());
		// The bits passed through P1, their shooter, without pushing it.
		Assert.Equal(0.5f, p1.position.y, 2);

		Input.SetAxis("X360P1_RightVertical", 0);
		Input.SetAxis("X360P1_RightHorizontal", 1);
		Vector3 fast = Fire(1f);
		Assert.True(fast.x > slow.y * 1.5f);
		Seconds(0.5f);
		Assert.True(p2.position.x > 4f);
	}

	[Fact]
	public void G6_KnockoutScoresForTheOtherPlayer()
	{
		StartMatch();
		Transform p2 = GameObject.Find("P2").transform;

		Input.SetButton("X360P1_X", true);
		Seconds(1f);
		Input.SetButton("X360P1_X", false);
		bool flewOff = false;
		for (int i = 0; i < 120 && ScoreManager.instance.playerOneScore == 0; i++)
		{
			Engine.Step();
			flewOff |= p2.position.x > 6.5f;
		}

		Assert.True(flewOff);
		Assert.Equal(1, ScoreManager.instance.playerOneScore);
		Assert.Equal(0, ScoreManager.instance.playerTwoScore);
		Assert.Equal(new Vector3(3, 0.5f, 0), p2.position);
		Assert.Equal("1", Find<Text>("ScoreP1").text);
	}

	[Fact]
	public void G7_TimerCountsDownBeatsShowsTenthsAndEndsTheMatch()
	{
		StartMatch();
		Text timer = Find<Text>("Timer");
		GamePlayStateManager state = Object.FindObjectOfType<GamePlayStateManager>();
		Seconds(5f);
		Assert.Equal("24", timer.text);
		Seconds(12f);

		// From 12 s to the end: the heartbeat (timer scale changes) only under 10.5 s, tenths under 10 s.
		Vector3 scale = timer.transform.localScale;
		int early = 0, beats = 0;
		bool tenths = true;
		int sounds = Run(13f, () =>
		{
			float t = state.matchCounter;
			if (timer.transform.localScale != scale) { if (t > 10.5f) { early++; } else if (t > 0) { beats++; } }
			scale = timer.transform.localScale;
			tenths &= t > 9.9f || t <= 0 || Regex.IsMatch(timer.text, @"^\d\.\d$");
		});
		Assert.Equal(0, early);
		Assert.True(beats > 20, "the timer's heartbeat does not pulse under 10.5 s");
		Assert.True(tenths);
		// An alarm as the timer passes each second under 10, then the end buzz.
		Assert.Equal(11, sounds);
		Assert.Equal("0", timer.text);
		Assert.False(Find<PlayerWaveWeapon>("P1").enabled);
		Assert.True(Shown("GameOverPanel"));
	}

	[Fact]
	public void G8_GameOverNamesTheWinnerAndAReloadsTheMenu()
	{
		GameObject menu = GameObject.Find("MenuPanel");
		StartMatch();
		ScoreManager.instance.playerOneScore = 1;
		Tap("X360P1_Start");
		Seconds(1f);
		Assert.True(Shown("GameOverPanel"));
		Assert.Equal("Player 1 wins", Find<Text>("Winner").text);
		Assert.Equal("1 PT", Find<Text>("Points").text);
		ScoreManager.instance.playerTwoScore = 3;
		Engine.Step();
		Assert.Equal("Player 2 wins", Find<Text>("Winner").text);
		Assert.Equal("3 PTS", Find<Text>("Points").text);

		Tap("X360P1_A");
		Seconds(1f);
		Assert.Null(GameObject.Find("BlackPanel"));
		Seconds(1f);
		Tap("X360P1_A");
		Assert.NotNull(GameObject.Find("BlackPanel"));
		Seconds(1f);
		Assert.True(Shown("MenuPanel"));
		Assert.NotEqual(menu, GameObject.Find("MenuPanel"));
		Assert.Equal(0, ScoreManager.instance.playerOneScore + ScoreManager.instance.playerTwoScore);

		// The reloaded menu starts a new match; a 0-0 end is a draw.
		StartMatch();
		Tap("X360P2_Start");
		Seconds(1f);
		Assert.Equal("Double Fail!", Find<Text>("Winner").text);
		Assert.Equal("You both have 0 points...", Find<Text>("NoWinner").text);
		Assert.Null(GameObject.Find("WinnerCam"));
	}

	[Fact]
	public void G9_ACrateFallenIntoTheTeleportLandsBetweenTheRelocateMarkers()
	{
		Transform crate = GameObject.Find("Crate").transform;
		float a = GameObject.Find("RelocateA").transform.position.x, b = GameObject.Find("RelocateB").transform.position.x;
		float lowest = crate.position.y;
		for (int i = 0; i < 120 && (lowest > 0 || crate.position.y < 3.5f); i++)
		{
			Engine.Step();
			lowest = Mathf.Min(lowest, crate.position.y);
		}
		Assert.True(lowest < -1f);
		Assert.InRange(crate.position.x, a, b);
		Assert.Equal(4f, crate.position.y, 1);
		Assert.InRange(crate.GetComponent<Rigidbody2D>().velocity.y, -0.5f, 0f);

		// Thrown off the left side, it is put back between the markers as well.
		crate.GetComponent<Rigidbody2D>().velocity = new Vector2(-40, 5);
		Seconds(0.4f);
		Assert.InRange(crate.position.x, a, b);
		Assert.InRange(crate.position.y, 2f, 4f);
	}

	[Fact]
	public void KnockoutOutsideTheMatchNeitherScoresNorRespawns()
	{
		// In the menu, P2 drops into the right KillTrigger.
		Transform p2 = GameObject.Find("P2").transform;
		p2.position = new Vector3(11, 0.5f, 0);
		Seconds(2f);
		Assert.Equal(0, ScoreManager.instance.playerOneScore);
		Assert.True(p2.position.y < -5f);
	}
}
