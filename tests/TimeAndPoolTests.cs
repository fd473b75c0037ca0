/*
 * Tests for game time, object pools, scene managers and singletons, run on the EngineTest harness.
 * Each test builds prefabs with Engine.CreatePrefab or components with Make, then advances the
 * engine with Engine.Step or Seconds and checks what changed. The time tests check that a
 * TimeGroup's scale reaches GameTime and Unity's Time. The pool tests check how objects move
 * between active and inactive and how the pool grows and shrinks. The manager and singleton tests
 * load scenes through Engine.AddScene to see which objects survive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Game time, object pools and the managers, built the way example/GameScene joins them.
/// </summary>
public class TimeAndPoolTests : EngineTest
{
	/// <summary>
	/// A bare component marked ISingleton, used to try Singleton.KeepAlive and Singleton.Get
	/// without any other behaviour.
	/// </summary>
	class Keeper : MonoBehaviour, ISingleton { }

	/// <summary>
	/// After an empty scene loads, Solo.Instance is expected to be null, unlike Keeper, which is
	/// kept alive.
	/// </summary>
	class Solo : Singleton<Solo> { }

	/// <summary>
	/// The gameplay TimeGroup prefab (with TimeGroupUnity) under the given parent, started by a
	/// GameTime; returns its scene instance.
	/// </summary>
	static TimeGroup StartGameplay(TimeGroup parent)
	{
		// Both components go on the prefab before StartGameTime, so the scene instance it returns
		// carries them.
		TimeGroup play = Engine.CreatePrefab("GameplayTime").AddComponent<TimeGroup>();
		play.gameObject.AddComponent<TimeGroupUnity>();
		play.parentGroup = parent;
		return StartGameTime(play);
	}

	[Fact]
	public void S7_GameTimeFollowsTheGameplayGroup()
	{
		TimeGroup world = Engine.CreatePrefab("World").AddComponent<TimeGroup>();
		TimeGroup play = StartGameplay(world);
		// The gameplay group keeps its own scale while its parent is at 0.5, and deltaTime is
		// expected to be frameTime × 0.5, so a parent's scale carries into its child.
		world.timeScale = 0.5f;
		Engine.Step();

		Assert.Equal(2, Object.FindObjectsOfType<TimeGroup>().Length);
		Assert.Equal(Engine.frameTime * 0.5f, GameTime.deltaTime, 5);
		Assert.Equal(0.01f, GameTime.fixedDeltaTime, 5);
		// Unity's Time.timeScale mirrors the combined 0.5, while both fixed steps are expected to
		// read 0.01.
		Assert.Equal(0.5f, Time.timeScale, 5);
		Assert.Equal(0.01f, Time.fixedDeltaTime, 5);
		float passed = play.passedTime;
		// One real second at a combined scale of 0.5 adds 0.5 to passedTime.
		Seconds(1f);
		Assert.Equal(0.5f, play.passedTime - passed, 3);
	}

	[Fact]
	public void TimeGroupAdjustsFreezesAndCapsFrames()
	{
		TimeGroup play = StartGameplay(null);
		// The scale moves from 1 toward 0.5 at 1 per second: after 0.25 s it is 0.75, and by 0.75
		// s it stops at the target of 0.5.
		play.AdjustTimeScale(0.5f, 1f);
		Seconds(0.25f);
		Assert.Equal(0.75f, play.timeScale, 3);
		Seconds(0.5f);
		Assert.Equal(0.5f, play.timeScale, 3);

		play.freezeTime = 0.5f;
		// freezeTime is set before FreezeTime, which freezes for that many seconds: both deltas
		// read 0 and passedTime stands still at 0.4 s. By 0.6 s, deltaTime is back to frameTime ×
		// 0.5.
		play.FreezeTime();
		float passed = play.passedTime;
		Seconds(0.4f);
		Assert.Equal(0f, GameTime.deltaTime);
		Assert.Equal(0f, GameTime.fixedDeltaTime);
		Assert.Equal(passed, play.passedTime);
		Seconds(0.2f);
		Assert.Equal(Engine.frameTime * 0.5f, GameTime.deltaTime, 5);

		// A 1-second frame at scale 0.5 would give 0.5, but deltaTime is expected to be capped at
		// 1/3.
		Engine.frameTime = 1f;
		Engine.Step();
		Assert.Equal(1 / 3f, GameTime.deltaTime, 5);
	}

	[Fact]
	public void S8_PoolPullsReusesAndReturns()
	{
		ObjectPoolObj bit = Engine.CreatePrefab("Bit").AddComponent<ObjectPoolObj>();
		bit.lifeTime = 0.5f;
		ObjectPool poolPrefab = Engine.CreatePrefab("BitPool").AddComponent<ObjectPool>();
		poolPrefab.poolPrefab = bit.gameObject;
		// The prefab points at the pool prefab, so CreateAndPlace goes through AutoInstancer,
		// which makes a single scene instance of that pool.
		bit.prefabPool = poolPrefab;

		ObjectPoolObj a = bit.CreateAndPlace(new Vector3(1, 2, 0));
		ObjectPool pool = a.pool;
		Assert.Same(AutoInstancer.Get(poolPrefab), pool);
		Assert.Single(Object.FindObjectsOfType<ObjectPool>());
		Assert.Equal(new Vector3(1, 2, 0), a.transform.position);
		Assert.Equal(1, pool.activeAmount);

		// With a lifeTime of 0.5, after 0.6 s the object has deactivated itself and been returned.
		Seconds(0.6f);
		Assert.False(a.gameObject.activeSelf);
		Assert.Equal(0, pool.activeAmount);

		// Create hands back the inactive a first; Pull then has to add b. When b returns, only a
		// counts as active. Clear deactivates everything but keeps both objects, so the size stays
		// 2.
		Assert.Same(a, bit.Create());
		ObjectPoolObj b = pool.Pull();
		Assert.NotSame(a, b);
		pool.ReturnToPool(b);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal(1, pool.activeAmount);
		pool.Clear();
		Assert.False(a.gameObject.activeSelf);
		Assert.Equal(0, pool.activeAmount);
		Assert.Equal(2, pool.poolSize);

		// A full pool that may not overflow gives no object.
		pool.allowOverFlow = false;
		pool.maxPoolSize = 2;
		bit.Create();
		bit.Create();
		Assert.Null(bit.Create());

		// A destroyed scene instance is replaced by a new one.
		Object.Destroy(pool.gameObject);
		Engine.Step();
		// Destroy takes effect on the step, and the next Create makes a new pool instance.
		Assert.True(bit.Create().pool != null);
	}

	[Fact]
	public void FallbackPoolReusesItselfAndTrimsOverflow()
	{
		ObjectPoolObj bit = Engine.CreatePrefab("Bit").AddComponent<ObjectPoolObj>();
		// With no prefabPool set, Create builds a pool named after the prefab plus "_Pool".
		ObjectPool pool = bit.Create().pool;
		Assert.Equal("Bit_Pool", pool.name);
		pool.maxPoolSize = 2;
		pool.overFlowTime = 1f;
		// With overflow allowed, the first Create plus three more, all still active, push the size
		// past maxPoolSize to 4, all in the same pool.
		for (int i = 0; i < 3; i++) { Assert.Same(pool, bit.Create().pool); }
		Assert.Equal(4, pool.poolSize);

		pool.Clear();
		// The first period keeps its peak of 4 as the floor; the next one trims to maxPoolSize.
		Seconds(2.2f);
		Assert.Equal(2, pool.poolSize);
		Assert.Equal(2, pool.transform.childCount);   // the dropped objects are gone
		ObjectPoolObj again = bit.Create();
		// The next Create reuses one of the two kept objects without growing the pool.
		Assert.True(again == pool[0] || again == pool[1]);
		Assert.Equal(2, pool.poolSize);
	}

	[Fact]
	public void S17_ManagersSpawnOnceAndSurviveLoads()
	{
		GameObject thing = Engine.CreatePrefab("Thing");
		thing.AddComponent<QuitApplication>();
		GameObject setupPrefab = Engine.CreatePrefab("Setup");
		ManagerSetup setup = setupPrefab.AddComponent<ManagerSetup>();
		setup.parentToSelf = true;
		setup.initializeObjects = new List<GameObject> { thing };
		// The registered scene builder instantiates the setup prefab each time the scene loads.
		int scene = Engine.AddScene(() => Object.Instantiate(setupPrefab));

		SceneManager.LoadScene(scene);
		ManagerSetup first = ManagerSetup.instance;
		// Made in the first scene, this object is expected to survive the reload.
		DontDestroy kept = Make<DontDestroy>();
		Engine.Step();
		// The reloaded scene brings a second ManagerSetup, which removes itself.
		SceneManager.LoadScene(scene);
		// Only one QuitApplication exists after the reload, so the second ManagerSetup did not
		// spawn its objects again.
		QuitApplication quit = Assert.Single(Object.FindObjectsOfType<QuitApplication>());
		Engine.Step();

		Assert.Same(first, ManagerSetup.instance);
		Assert.Single(Object.FindObjectsOfType<ManagerSetup>());
		Assert.Equal("Thing", quit.name);
		// Because parentToSelf is set, spawned objects sit under the first setup's transform.
		Assert.Same(first.transform, quit.transform.parent);
		Assert.True(kept != null);
		// The setup is also expected to provide an EventSystem with exactly one
		// StandaloneInputModule, forced active.
		Assert.True(Assert.Single(Object.FindObjectsOfType<StandaloneInputModule>()).forceModuleActive);
		Assert.NotNull(Object.FindObjectOfType<EventSystem>());

		quit.Quit();
		Assert.True(Engine.quit);
	}

	[Fact]
	public void S17_SingletonsKeepTheFirstInstance()
	{
		Keeper first = Make<Keeper>(), second = Make<Keeper>();
		Solo solo = Make<Solo>();
		// The first KeepAlive for a type wins; the second is rejected, and that object is gone
		// after the next step.
		Assert.True(Singleton.KeepAlive(first));
		Assert.False(Singleton.KeepAlive(second));
		Assert.Same(first, Singleton.Get<Keeper>());
		Assert.Same(solo, Solo.Instance);
		Engine.Step();
		Assert.True(second == null);

		// An empty scene load keeps the accepted Keeper, while Solo, never kept alive, is gone.
		SceneManager.LoadScene(Engine.AddScene(() => { }));
		Assert.True(first != null);
		Assert.Same(first, Singleton.Get<Keeper>());
		Assert.Null(Solo.Instance);
	}

	[Fact]
	public void SingletonKeepAliveAcceptsTheInstanceGetFound()
	{
		// Get can find the instance before its own KeepAlive call (another object's Awake first).
		Keeper keeper = Make<Keeper>();
		Assert.Same(keeper, Singleton.Get<Keeper>());
		// KeepAlive still returns true because the object Get already found is the one being kept.
		Assert.True(Singleton.KeepAlive(keeper));
		SceneManager.LoadScene(Engine.AddScene(() => { }));
		Assert.True(keeper != null);
	}
}
