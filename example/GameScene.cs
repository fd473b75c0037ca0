/*
 * Register runs once: it makes the shared placeholder sprite and sound and the manager, music and
 * effect prefabs, keeps them in static fields, and hands Build to the engine as the scene's
 * builder, returning its build index. Build starts by emptying toActivate, then wires the scene's
 * objects to those prefabs and to each other through public fields, helped by Player, BuildCanvas
 * and the small makers below. Every scene object comes from Make, which creates it inactive and
 * queues it, so no component wakes before the last field is set. Build therefore needs Register to
 * have run first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the engine would load it: blank placeholder art, objects
/// made inactive and woken in creation order once all their fields are set.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// These are used both as GameObject.layer values and as bit positions for masks: 1 &lt;&lt;
	/// GroundLayer is 256, 1 &lt;&lt; PlayerLayer is 512 and 1 &lt;&lt; ItemLayer is 1024.
	/// </summary>
	public const int GroundLayer = 8, PlayerLayer = 9, ItemLayer = 10;

	/// <summary>
	/// Make fills this list and the end of Build drains it, in creation order.
	/// </summary>
	static readonly List<GameObject> toActivate = new List<GameObject>();
	/// <summary>
	/// Both are made in Register and reused by Box, Sound and the wave bit prefab.
	/// </summary>
	static Sprite blank;
	static AudioClip beep;

	// Assets: made once and kept across scene loads, as prefabs are.
	static GameObject managerPrefabTime, managerPrefabSound, managerPrefabMusic, managerPrefabInput;
	static GameSoundGroup sfxGroup;
	static GameMusic music;
	static ShockWaveBit waveBit;
	static GameObject trail, deathMark, outBlast, spawnPuff;

	/// <summary>
	/// Makes the prefabs and registers the scene; returns its build index.
	/// </summary>
	public static int Register()
	{
		blank = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
		// 22050 samples at 44100 Hz gives a half-second clip, which every GameSound made in Sound
		// plays.
		beep = AudioClip.Create("beep", 22050, 1, 44100, false);

		// The gameplay TimeGroup prefab reaches the scene only through the GameTime manager
		// prefab's field.
		TimeGroup gameplayTime = Prefab("GameplayTime").AddComponent<TimeGroup>();
		managerPrefabTime = Prefab("GameTime");
		managerPrefabTime.AddComponent<GameTime>().gameplayTime = gameplayTime;

		// Master is the parent group of both Sfx and Music, and all three go into the sound
		// manager's list.
		GameSoundGroup master = Prefab("Master").AddComponent<GameSoundGroup>();
		sfxGroup = Prefab("Sfx").AddComponent<GameSoundGroup>();
		sfxGroup.parentGroup = master;
		GameSoundGroup musicGroup = Prefab("Music").AddComponent<GameSoundGroup>();
		musicGroup.parentGroup = master;
		managerPrefabSound = Prefab("GameSoundManager");
		GameSoundManager soundManager = managerPrefabSound.AddComponent<GameSoundManager>();
		soundManager.listName = "SoundGroups";
		soundManager.prefabList = new List<GameSoundGroup> { master, sfxGroup, musicGroup };
		soundManager.soundPlayer = Prefab("GameSoundPlayer").AddComponent<GameSoundPlayer>();

		managerPrefabMusic = Prefab("GameMusicManager");
		managerPrefabMusic.AddComponent<GameMusicManager>().musicGroup = musicGroup;
		managerPrefabInput = Prefab("X360InputManager");
		managerPrefabInput.AddComponent<X360InputManager>().DeadzoneBuffer = 0.2f;

		music = Prefab("SeaMusic").AddComponent<GameMusic>();
		// 441000 samples at 44100 Hz makes each layer ten seconds long.
		music.musicLayers = new List<AudioClip> { AudioClip.Create("waves", 441000, 2, 44100, false), AudioClip.Create("drums", 441000, 2, 44100, false) };
		music.layerFadeTime = 1f;

		waveBit = Prefab("ShockWaveBit").AddComponent<ShockWaveBit>();
		waveBit.lifeTime = 1f;
		waveBit.pushForce = 20f;
		// A half-unit square trigger, so bits meet bodies through OnTriggerEnter2D without
		// blocking them.
		BoxCollider2D bitBox = waveBit.gameObject.AddComponent<BoxCollider2D>();
		bitBox.isTrigger = true;
		bitBox.size = new Vector2(0.5f, 0.5f);
		waveBit.gameObject.AddComponent<SpriteRenderer>().sprite = blank;

		trail = Prefab("Trail");
		trail.AddComponent<TrailSelfDestroy>().time = 1f;
		deathMark = Prefab("DeathMark");
		deathMark.AddComponent<DestroyLifeTime>().lifeTime = 1f;
		spawnPuff = Prefab("SpawnPuff");
		spawnPuff.AddComponent<DestroyLifeTime>().lifeTime = 0.5f;
		outBlast = Prefab("OutScreenBlast");
		OutScreenBlast blast = outBlast.AddComponent<OutScreenBlast>();
		// The sphere is a child of the blast prefab, so the blast's fields point into its own
		// hierarchy.
		GameObject sphere = Prefab("Sphere");
		sphere.transform.parent = outBlast.transform;
		blast.sphere = sphere.transform;
		blast.sphereRender = sphere.AddComponent<MeshRenderer>();
		blast.sphereTime = 0.5f;
		blast.time = 1f;
		blast.endScale = 3f;

		// The engine keeps Build as this scene's builder, and the index returned is what Program
		// passes to SceneManager.LoadScene.
		return Engine.AddScene(Build);
	}

	static void Build()
	{
		// toActivate is static, so anything left from an earlier build is dropped before the new
		// objects are queued.
		toActivate.Clear();

		ManagerSetup setup = Make("ManagerSetup").AddComponent<ManagerSetup>();
		setup.parentToSelf = true;
		// The list holds the four manager prefabs themselves, not scene instances.
		setup.initializeObjects = new List<GameObject> { managerPrefabTime, managerPrefabSound, managerPrefabMusic, managerPrefabInput };

		Make("ScoreManager").AddComponent<ScoreManager>();

		// The level: a floor with a low wall in its middle, kill triggers around it that also
		// teleport items, and a teleport trigger that an item falls into.
		ShockwaveLevel level = Make("Level").AddComponent<ShockwaveLevel>();
		// The level sits at the origin, so the relocate points are at world (-2, 4) and (2, 4),
		// one on each side of the wall.
		level.itemRelocateA = Make("RelocateA", level.transform, -2, 4).transform;
		level.itemRelocateB = Make("RelocateB", level.transform, 2, 4).transform;
		// The floor spans x from -6 to 6 with its top at y 0, and the wall rises from that top to
		// y 1.5.
		Box("Floor", level.transform, 0, -0.5f, 12, 1, GroundLayer, false);
		Box("Wall", level.transform, 0, 0.75f, 0.4f, 1.5f, GroundLayer, false);
		foreach (Vector2 at in new[] { new Vector2(-11, 0), new Vector2(11, 0), new Vector2(0, -10) })
		{
			// A point with y 0 gives a side strip 2 wide and 30 high, so (-11, 0) and (11, 0)
			// cover x 10 to 12 on either side. (0, -10) gives a strip 30 wide and 2 high below the
			// floor. Layer 0 keeps all three out of the ground mask.
			BoxCollider2D box = Box("KillTrigger", level.transform, at.x, at.y, at.y == 0 ? 2 : 30, at.y == 0 ? 30 : 2, 0, true);
			KillPlayerTrigger kill = box.gameObject.AddComponent<KillPlayerTrigger>();
			// hitMask 512 is the player layer's bit, while the TeleportTrigger on the same box
			// gets 1024, the item layer's bit.
			kill.hitMask = 1 << PlayerLayer;
			kill.outOfScreenBlast = true;
			box.gameObject.AddComponent<TeleportTrigger>().hitMask = 1 << ItemLayer;
		}
		Box("TeleportTrigger", level.transform, 8, -3, 3, 2, 0, true).gameObject.AddComponent<TeleportTrigger>().hitMask = 1 << ItemLayer;
		// At x 8 the crate is past the floor's right edge at 6, so under its body's default
		// gravity it drops from y 3 toward the teleport trigger spanning y -4 to -2.
		BoxCollider2D crate = Box("Crate", null, 8, 3, 0.8f, 0.8f, ItemLayer, false);
		crate.gameObject.AddComponent<Rigidbody2D>();

		ShockwaveGame game = Make("ShockwaveGame").AddComponent<ShockwaveGame>();
		// The game's own object, at the origin, serves as the centre.
		game.gameCenter = game.transform;
		game.activeLevel = level;
		// The players start at x -3 and 3, on either side of the wall, with the bottoms of their
		// boxes on the floor top.
		SidePlayerMovement playerOne = Player("P1", Gamepad.P1, -3, Color.blue);
		SidePlayerMovement playerTwo = Player("P2", Gamepad.P2, 3, Color.red);
		game.playerOne = playerOne;
		game.playerTwo = playerTwo;

		// The buoy sits above the wall at (0, 3) and is given the spawn puff prefab.
		SpawnObjOnStart buoy = Make("Buoy", null, 0, 3).AddComponent<SpawnObjOnStart>();
		buoy.grow.overgrow = 1.3f;
		buoy.grow.overgrowRegain = 1f;
		buoy.grow.valueLerpSpeed = 4f;
		buoy.grow.valueMoveSpeed = 1f;
		buoy.createOnCreate = spawnPuff;

		CameraPivotHandler pivot = Make("CameraPivot").AddComponent<CameraPivotHandler>();
		pivot.upX = 30;
		pivot.upPos = new Vector3(0, 4, -10);
		pivot.downPos = new Vector3(0, 1, -10);
		pivot.lerpRotateSpeed = pivot.lerpMoveSpeed = 2f;
		pivot.moveRotateSpeed = 5f;
		pivot.moveMoveSpeed = 0.5f;
		pivot.menuFrequency = 0.5f;
		pivot.gameFrequency = 1f;
		pivot.sideWave.strength.value = pivot.sideWave.strength.valueTarget = 2f;
		pivot.sideWave.frequency.valueLerpSpeed = 1f;
		// The camera is a child of the pivot and starts at the world origin, while the pivot's
		// upPos and downPos both lie 10 units back on z.
		GameObject cameraObj = Make("Main Camera", pivot.transform);
		// In Unity, Camera.main looks up this MainCamera tag.
		cameraObj.tag = "MainCamera";
		cameraObj.AddComponent<Camera>();
		ScreenShake shake = cameraObj.AddComponent<ScreenShake>();
		shake.defaultShake.maxTime = 0.3f;

		GameMusicPlay musicPlay = Make("MusicPlay").AddComponent<GameMusicPlay>();
		musicPlay.playMusic = music;

		// These are the four components that Player leaves disabled, passed on to the gameplay
		// panel's state manager.
		BuildCanvas(new Behaviour[] { playerOne.GetComponent<SidePlayerXBoxInput>(), playerOne.GetComponent<PlayerWaveWeapon>(),
			playerTwo.GetComponent<SidePlayerXBoxInput>(), playerTwo.GetComponent<PlayerWaveWeapon>() });

		// Objects made with active false, such as the hidden panels, are not in the list and stay
		// inactive. Their queued children get switched on but stay hidden under them.
		foreach (GameObject go in toActivate) { go.SetActive(true); }
	}

	/// <summary>
	/// Builds one player: a 1 by 1 box on the player layer with its input and weapon disabled, a
	/// respawn pod at its start point, and health wired to the shared effect prefabs. It returns
	/// the movement component.
	/// </summary>
	static SidePlayerMovement Player(string name, Gamepad pad, float x, Color color)
	{
		BoxCollider2D box = Box(name, null, x, 0.5f, 1, 1, PlayerLayer, false);
		GameObject go = box.gameObject;
		// The body's own gravity is off, and the movement component is given customGravity
		// instead.
		go.AddComponent<Rigidbody2D>().gravityScale = 0;

		SidePlayerMovement move = go.AddComponent<SidePlayerMovement>();
		move.customGravity = 0.5f;
		// 256 is the ground layer's bit, and only Floor and Wall are on that layer.
		move.groundLayers = 1 << GroundLayer;
		move.floorCheckRadius = new Vector2(0.9f, 0.9f);
		move.wallCheckSize = new Vector2(0.4f, 0.6f);
		move.wallCheckOffset = 0.35f;
		move.accelerationForce = 1f;
		move.maximumWalkSpeed = 6f;
		move.airControl = 0.3f;
		move.stopSpeedMult = 0.5f;
		move.jumpPower = 10f;
		move.hopPower = 1f;
		move.noJumpDelay = 0.1f;
		move.jumpBoostPower = 0.2f;
		move.jumpBoostTime = 0.2f;
		move.reJumpTime = 0.15f;
		move.impactMaxX = 10f;
		move.impactMaxY = 20f;
		move.landingSpeedBoost = 1f;
		move.allowDoubleJump = true;
		move.doubleJumpPower = 8f;
		move.doubleJumpAirControl = 1f;
		move.doubleJumpAirControlTime = 0.3f;
		move.doubleJumps = 1;
		move.resetDoubleJumpOnWall = true;
		move.wallGripForce = 0.05f;
		move.allowWallJumps = true;
		move.wallJumpFreeTime = 0.2f;
		move.wallJumpPowerX = 6f;
		move.wallJumpAfterTime = 0.3f;
		move.wallJumpLimitAirControl = true;

		SidePlayerXBoxInput input = go.AddComponent<SidePlayerXBoxInput>();
		input.xboxID = pad;
		input.jumpButton = X360KeyType.A;
		input.shockWaveButton = X360KeyType.X;
		input.enabled = false;

		PlayerWaveWeapon weapon = go.AddComponent<PlayerWaveWeapon>();
		weapon.waveBitObj = waveBit;
		weapon.waveColor = color;
		weapon.chargeTime = 1f;
		weapon.minWaveSpeed = 4f;
		weapon.maxWaveSpeed = 12f;
		weapon.waveAngle = 60f;
		// With 24 bits to a full circle they lie 15 degrees apart, and FireShockWave keeps those
		// inside the 60-degree arc. An aim along +x therefore fires five bits, at -30, -15, 0, 15
		// and 30.
		weapon.fullCircleWaveAmount = 24;
		weapon.enabled = false;

		// The pod is a separate, unparented object at the player's start point, so respawns return
		// there.
		PlayerPod pod = Make(name + "Pod", null, x, 0.5f).AddComponent<PlayerPod>();
		pod.player = move;
		pod.spawnTime = 1f;

		PlayerHealth health = go.AddComponent<PlayerHealth>();
		health.maxLives = 1;
		health.trailObj = trail;
		health.spawnOnDeath = deathMark;
		health.spawnOnOutOfScreenBlast = outBlast;
		health.respawnPod = pod;
		health.finalWaveSpeed = 6f;
		health.deathScreenShake = 0.5f;

		go.AddComponent<SidePlayerScreenShake>();
		return move;
	}

	/// <summary>
	/// Builds the UI in screen pixels: the menu, gameplay, game-over, black and credits panels,
	/// plus the remark texts. Of the panels, only the menu starts active.
	/// </summary>
	static void BuildCanvas(Behaviour[] componentsToToggle)
	{
		CanvasManager canvas = Make("Canvas").AddComponent<CanvasManager>();
		Transform root = canvas.transform;
		// Positions below are in pixels derived from these two values. ScreenPrinter reports a
		// text only while it lies within 0 to width and 0 to height.
		float w = Screen.width, h = Screen.height;

		canvas.MenuPanel = Panel("MenuPanel", root, true);
		QuitApplication quit = canvas.MenuPanel.AddComponent<QuitApplication>();
		Option[] options = { Option.Start, Option.Options, Option.Exit };
		canvas.MenuOptions = new GameObject[options.Length];
		for (int i = 0; i < options.Length; i++)
		{
			// The options go down from the screen centre 60 pixels apart: Start at h/2, Options at
			// h/2 - 60 and Exit at h/2 - 120. Each label's name and text are the enum's name.
			GameObject option = Label(options[i].ToString(), canvas.MenuPanel.transform, w / 2, h / 2 - i * 60, options[i].ToString()).gameObject;
			option.AddComponent<MenuOption>().Option = options[i];
			Button button = option.AddComponent<Button>();
			// The beat lives on a child, where ScreenPrinter looks for it with
			// GetComponentInChildren.
			HeartBeatEffect beat = Make("Beat", option.transform).AddComponent<HeartBeatEffect>();
			beat.Steps = 5;
			beat.Increment = 0.04f;
			beat.BeatPause = 0.1f;
			beat.Continious = true;
			canvas.MenuOptions[i] = option;
			if (options[i] == Option.Start) { button.onClick.AddListener(canvas.MenuToPlay); }
			// The Options entry opens the credits panel.
			if (options[i] == Option.Options) { button.onClick.AddListener(canvas.MenuToCredits); }
			if (options[i] == Option.Exit) { button.onClick.AddListener(quit.Quit); }
		}

		canvas.GamePlayPanel = Panel("GamePlayPanel", root, false);
		Transform play = canvas.GamePlayPanel.transform;
		GamePlayStateManager state = canvas.GamePlayPanel.AddComponent<GamePlayStateManager>();
		// The field is not public, so it is set by reflection.
		SetField(state, "componentsToToggle", componentsToToggle);
		// The countdown labels start off screen: Three at (1.5w, 1.5h), Two and Go at (w/2, 2h),
		// and One at (-0.5w, 1.5h), since w - 1.5w is -0.5w.
		state.three = Label("Three", play, w * 1.5f, h * 1.5f, "3");
		state.two = Label("Two", play, w / 2, h * 2, "2");
		state.one = Label("One", play, w - w * 1.5f, h * 1.5f, "1");
		state.go = Label("Go", play, w / 2, h * 2, "GO!");
		state.matchCountText = Label("Timer", play, w / 2, h - 40, "");
		state.matchCounter = 30f;
		// The scores sit 80 pixels in from each side and 40 below the top edge, level with the
		// timer.
		state.playerOneScoreText = Label("ScoreP1", play, 80, h - 40, "");
		state.playerTwoScoreText = Label("ScoreP2", play, w - 80, h - 40, "");
		HeartBeatEffect timerBeat = state.matchCountText.gameObject.AddComponent<HeartBeatEffect>();
		timerBeat.Steps = 5;
		timerBeat.Increment = 0.05f;
		state.matchCounterHeartbeat = timerBeat;
		// There are six sounds, each the half-second beep routed to the Sfx group.
		state.soundOne = Sound("SoundOne", play);
		state.soundTwo = Sound("SoundTwo", play);
		state.soundThree = Sound("SoundThree", play);
		state.soundGo = Sound("SoundGo", play);
		state.soundAlarm = Sound("SoundAlarm", play);
		state.soundEndBuzz = Sound("SoundEndBuzz", play);

		canvas.GameOverPanel = Panel("GameOverPanel", root, false);
		Transform over = canvas.GameOverPanel.transform;
		GameOver gameOver = canvas.GameOverPanel.AddComponent<GameOver>();
		gameOver.bgImage = Make("Background", over, w / 2, h / 2).AddComponent<Image>();
		gameOver.winnerText = Label("Winner", over, w / 2, h / 2 + 100, "");
		gameOver.pointsText = Label("Points", over, w / 2, h / 2 + 40, "");
		gameOver.noWinnerText = Label("NoWinner", over, w / 2, h / 2 - 20, "");
		gameOver.throwOutText = Label("ThrowOut", over, w / 2, h / 2 - 80, "");
		gameOver.playerOneImage = Make("P1Image", over, w / 2 - 200, h / 2);
		gameOver.playerOneImage.AddComponent<Image>();
		gameOver.playerTwoImage = Make("P2Image", over, w / 2 + 200, h / 2);
		gameOver.playerTwoImage.AddComponent<Image>();
		gameOver.winnerCam = Make("WinnerCam", over);
		gameOver.winnerCam.AddComponent<Camera>();

		canvas.BlackPanel = Panel("BlackPanel", root, false);
		// Unlike the other panels, the black panel is not disabled when it fades out. GetComponent
		// finds the PanelFade that Panel added.
		canvas.BlackPanel.GetComponent<PanelFade>().DisableOnFadeOut = false;
		canvas.CreditsPanel = Panel("CreditsPanel", root, false);
		Label("Credits", canvas.CreditsPanel.transform, w / 2, h / 2, "A two-player shockwave game");

		SnarlyRemarks remarks = Make("SnarlyRemarks", root).AddComponent<SnarlyRemarks>();
		// Both remark texts start above the screen, at 1.2h and 1.6h.
		remarks.P1RemarkText = Label("RemarkP1", remarks.transform, 0, h * 1.2f, "");
		remarks.P2RemarkText = Label("RemarkP2", remarks.transform, w / 2, h * 1.6f, "");
		remarks.resetTime = 3f;
	}

	static GameObject Panel(string name, Transform parent, bool active)
	{
		// Only panels made active are queued for waking, so the others stay off until something
		// switches them on.
		GameObject panel = Make(name, parent, 0, 0, active);
		panel.AddComponent<CanvasGroup>();
		PanelFade fade = panel.AddComponent<PanelFade>();
		fade.FadePerFrame = 0.1f;
		fade.DisableOnFadeOut = true;
		return panel;
	}

	static Text Label(string name, Transform parent, float x, float y, string text)
	{
		Text label = Make(name, parent, x, y).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static GameSound Sound(string name, Transform parent)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<AudioSource>().clip = beep;
		GameSound sound = go.AddComponent<GameSound>();
		// The sound group field is not public, so it is set through SetField.
		SetField(sound, "_soundGroup", sfxGroup);
		return sound;
	}

	static BoxCollider2D Box(string name, Transform parent, float x, float y, float width, float height, int layer, bool trigger)
	{
		GameObject go = Make(name, parent, x, y);
		go.layer = layer;
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		go.AddComponent<SpriteRenderer>().sprite = blank;
		return box;
	}

	static GameObject Prefab(string name)
	{
		return Engine.CreatePrefab(name);
	}

	/// <summary>
	/// An object of the scene, woken at the end of the build unless it starts inactive.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = new GameObject(name);
		// The object is inactive from creation, so components added afterwards don't wake until
		// Build's last loop, by which time their fields are set.
		go.SetActive(false);
		go.transform.parent = parent;
		// The position is set after the parent, so x and y are world coordinates whatever the
		// parent's position.
		go.transform.position = new Vector3(x, y, 0);
		if (active) { toActivate.Add(go); }
		return go;
	}

	/// <summary>
	/// Sets a non-public serialized field, as the engine does from the scene file.
	/// </summary>
	public static void SetField(object target, string field, object value)
	{
		// The loop walks up the base types because reflection does not return a base class's
		// private fields from the derived type. The most derived match wins, and an unknown name
		// changes nothing.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
	}
}
