/*
 * Main registers and loads the scene, then alternates between feeding input to the engine's Input
 * and stepping frames, and has ScreenPrinter print after the load and after every frame.
 * ScreenPrinter.Read takes a snapshot of the screen as name-to-text pairs. Print compares it with
 * the snapshot kept in last and writes only the new, changed and vanished entries, so the output
 * reads as a change log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads the game scene on the stand-in engine, reads one command a line from standard
/// input (N frames, press/release NAME, axis NAME VALUE, quit) and prints what is on screen whenever
/// it changes.
/// </summary>
public static class Program
{
	public static void Main()
	{
		SceneManager.LoadScene(GameScene.Register());
		ScreenPrinter screen = new ScreenPrinter();
		// With nothing in last yet, this first print lists everything on screen.
		screen.Print(Console.Out);

		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped.
			if (words.Length == 0 || words[0].StartsWith("#")) { continue; }
			int frames;
			float value;
			if (words[0] == "quit") { break; }
			else if (int.TryParse(words[0], out frames))
			{
				// Prints after every frame and stops early once the game has quit.
				for (int i = 0; i < frames && !Engine.quit; i++)
				{
					Engine.Step();
					screen.Print(Console.Out);
				}
			}
			else if ((words[0] == "press" || words[0] == "release") && words.Length == 2) { SetInput(words[1], words[0] == "press"); }
			else if (words[0] == "axis" && words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) { Input.SetAxis(words[1], value); }
			else { Console.WriteLine("? " + line + "  (commands: N | press NAME | release NAME | axis NAME VALUE | quit)"); }
		}
		if (!Engine.quit) { Application.Quit(); }
		Console.WriteLine("[" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s] quit");
	}

	static void SetInput(string name, bool pressed)
	{
		KeyCode key;
		// A name that parses as a KeyCode drives a key, and anything else is treated as a named
		// button. A number also parses, as that enum value.
		if (Enum.TryParse(name, out key)) { Input.SetKey(key, pressed); }
		else { Input.SetButton(name, pressed); }
	}
}

/// <summary>
/// What is on screen: the panels showing, the highlighted menu option, each visible text, the
/// players and the crate. Print writes one line for each thing that changed since the last call.
/// </summary>
public class ScreenPrinter
{
	/// <summary>
	/// In Unity, GameObject.Find returns only active objects, so an inactive panel is left out.
	/// </summary>
	static readonly string[] shownNames = { "MenuPanel", "GamePlayPanel", "GameOverPanel", "BlackPanel", "CreditsPanel", "WinnerCam", "P1Image", "P2Image" };
	static readonly string[] bodies = { "P1", "P2", "Crate" };

	readonly Dictionary<string, string> last = new Dictionary<string, string>();
	/// <summary>
	/// These hold the last scale seen for each beat and the time it last changed.
	/// </summary>
	readonly Dictionary<HeartBeatEffect, Vector3> beatScale = new Dictionary<HeartBeatEffect, Vector3>();
	readonly Dictionary<HeartBeatEffect, float> beatTime = new Dictionary<HeartBeatEffect, float>();

	public Dictionary<string, string> Read()
	{
		Dictionary<string, string> now = new Dictionary<string, string>();
		List<string> shown = new List<string>();
		foreach (string name in shownNames)
		{
			GameObject go = GameObject.Find(name);
			if (go != null && Visible(go)) { shown.Add(name); }
		}
		now["screen"] = string.Join(", ", shown);

		CanvasManager canvas = UnityEngine.Object.FindObjectOfType<CanvasManager>();
		if (canvas != null && shown.Contains("MenuPanel"))
		{
			foreach (GameObject option in canvas.MenuOptions) { Watch(option.GetComponentInChildren<HeartBeatEffect>()); }
			// The result is -1 when no beat has changed yet.
			float newest = beatTime.Values.DefaultIfEmpty(-1f).Max();
			// Only options whose beat changed at that newest time, within the last quarter second,
			// are named. Several options appear only on a tie.
			now["menu highlight"] = string.Join(", ", canvas.MenuOptions.Where(o => Beating(o.GetComponentInChildren<HeartBeatEffect>(), newest)).Select(o => o.name));
		}

		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			Vector3 p = text.transform.position;
			// A text must be non-empty, inside the screen in pixels, and not under a fully
			// transparent CanvasGroup.
			if (!string.IsNullOrEmpty(text.text) && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height && Visible(text.gameObject))
			{
				// Entries are keyed by object name, so two texts with the same name share one
				// entry.
				now[text.name] = text.text;
			}
		}

		foreach (string name in bodies)
		{
			GameObject go = GameObject.Find(name);
			if (go != null)
			{
				Vector3 p = go.transform.position;
				now[name] = "(" + p.x.ToString("0.0", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.0", CultureInfo.InvariantCulture) + ")";
			}
		}
		return now;
	}

	static bool Visible(GameObject go)
	{
		CanvasGroup group = go.GetComponentInParent<CanvasGroup>();
		// The nearest CanvasGroup on the object or above it decides, and no group at all means
		// visible.
		return group == null || group.alpha > 0;
	}

	void Watch(HeartBeatEffect beat)
	{
		Vector3 scale = beat.transform.localScale;
		Vector3 before;
		// The first sighting only records the scale, so a beat can count as changed only from its
		// second look on.
		if (beatScale.TryGetValue(beat, out before) && before != scale) { beatTime[beat] = Time.time; }
		beatScale[beat] = scale;
	}

	// The option whose HeartBeatEffect changed its scale last, within the last quarter second.
	bool Beating(HeartBeatEffect beat, float newest)
	{
		float at;
		return beatTime.TryGetValue(beat, out at) && at == newest && Time.time - at < 0.25f;
	}

	public void Print(System.IO.TextWriter output)
	{
		Dictionary<string, string> now = Read();
		string time = "[" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s] ";
		foreach (KeyValuePair<string, string> item in now)
		{
			string before;
			if (!last.TryGetValue(item.Key, out before) || before != item.Value) { output.WriteLine(time + item.Key + ": " + item.Value); }
		}
		// Keys gone since the last print are shown as -.
		foreach (string key in last.Keys.Where(k => !now.ContainsKey(k)))
		{
			output.WriteLine(time + key + ": -");
		}
		last.Clear();
		foreach (KeyValuePair<string, string> item in now) { last[item.Key] = item.Value; }
	}
}
