using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine is one static world, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a reset engine, with the scripts' static state cleared and a fresh
/// persistent data folder.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "shockwave-tests-" + Guid.NewGuid().ToString("N"));
	// The exceptions the scripts threw, which the engine writes to standard error: none, unless a
	// test takes them out.
	protected readonly StringWriter errors = new StringWriter();
	readonly TextWriter standardError = Console.Error;

	protected EngineTest()
	{
		Console.SetError(errors);
		Engine.Reset();
		Singleton.singletons.Clear();
		AutoInstancer.instances.Clear();
		LivelyEffects.debugEnabled = true;
		foreach (string name in new[] { "handlers", "registeredKeys", "allkeys" }) { SetStatic(typeof(InputControlKey), name, null); }
		SetStatic(typeof(InputControlTouch), "handlers", null);
		foreach (Type t in new[] { typeof(X360InputManager), typeof(GamePlayStateManager), typeof(InputControlTouch), typeof(GameSoundGroup), typeof(SpriteAnimator) })
		{
			// Drops the subscribers of each static event, keeping its initial empty handler.
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				Delegate d = f.GetValue(null) as Delegate;
				if (d != null) { f.SetValue(null, d.GetInvocationList()[0]); }
			}
		}
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
	}

	public void Dispose()
	{
		string thrown = errors.ToString();
		Console.SetError(standardError);
		Engine.Reset();
		if (Directory.Exists(dataPath)) { Directory.Delete(dataPath, true); }
		Assert.Equal("", thrown);
	}

	static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>
	/// A new active object with the component; its Awake has run.
	/// </summary>
	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}

	/// <summary>
	/// A GameTime whose gameplayTime is the given TimeGroup prefab, as the game's manager prefab
	/// makes it; returns the gameplay group's scene instance.
	/// </summary>
	protected static TimeGroup StartGameTime(TimeGroup gameplayPrefab)
	{
		GameObject go = new GameObject("GameTime");
		go.SetActive(false);
		go.AddComponent<GameTime>().gameplayTime = gameplayPrefab;
		go.SetActive(true);
		return GameTime.gameplay;
	}

	protected static void Seconds(float seconds)
	{
		Engine.Step((int)Math.Round(seconds / Engine.frameTime));
	}
}
