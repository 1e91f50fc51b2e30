// The start: does the host's part for the game (screen, scenes, frames, input) and reads commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from standard input. Main sets a 960 by 640 screen, registers the scenes and
/// loads "Load", then reads commands one line at a time. Each line that is not blank and not a
/// comment is echoed with "&gt; " and passed to Run, which advances time, simulates input or prints
/// a report. Exceptions are printed with "! " and the loop goes on. It stops at "quit", at the end
/// of input, or when Host.QuitRequested is true. State reads the game's singletons and objects,
/// some private fields through Placeholders.Get, and prints positions as x and z of the play plane.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Host.SetScreen(960, 640);
		Scenes.Register();
		Host.LoadScene("Load");
		string line;
		// QuitRequested is checked before the next line is read, so a quit request does not
		// consume any more input.
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// Runs of spaces and tabs become single separators.
			string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with "#" are skipped without an echo.
			if (a.Length == 0 || a[0].StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line.Trim());
			// "quit" is handled here and not passed to Run.
			if (a[0] == "quit")
			{
				break;
			}
			// A missing argument (IndexOutOfRangeException), a bad number or a missing object ends
			// only the current command.
			try
			{
				Run(a);
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e);
			}
		}
	}

	static float F(string s)
	{
		// The invariant culture keeps "0.5" a valid number whatever the system locale is.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	public static void Run(string[] a)
	{
		switch (a[0])
		{
			case "wait": Host.RunSeconds(F(a[1])); break;
			case "hold": Host.PointerDown(F(a[1]), F(a[2])); break;
			case "release": Host.PointerUp(); break;
			case "press": Press(a[1]); break;
			// Takes the first UIScrollList found. If none exists, the NullReferenceException is
			// caught in Main.
			case "scroll": Object.FindObjectOfType<UIScrollList>().ScrollToItem(int.Parse(a[1]), 0); break;
			// Any argument gives Escape.
			case "key": Host.PressKey(KeyCode.Escape); break;
			case "background": Host.ApplicationPause(true); break;
			case "foreground": Host.ApplicationPause(false); break;
			case "state": State(); break;
			case "debug-complete":
				// Does nothing while no GameController exists.
				if (MonoSingleton<GameController>.IsInitialized)
				{
					MonoSingleton<GameController>.Instance.DebugCompleteLevel();
				}
				break;
			default: Console.WriteLine("? commands: wait S, hold X Y, release, press NAME, scroll N, key escape, background, foreground, state, debug-complete, quit"); break;
		}
	}

	static string Path(Component c)
	{
		// Gives "Parent/Name", or just the name for a root object.
		Transform parent = c.transform.parent;
		return parent != null ? parent.name + "/" + c.name : c.name;
	}

	/// <summary>Taps the active EZ GUI button named NAME (or Parent/NAME), a shown one first.</summary>
	public static bool Press(string name)
	{
		// The first pass accepts only buttons whose renderer is enabled. The second pass accepts
		// any match, so a hidden button is tapped only when no shown one has the name.
		for (int pass = 0; pass < 2; pass++)
		{
			foreach (AutoSpriteControlBase b in Object.FindObjectsOfType<AutoSpriteControlBase>())
			{
				if ((b.name == name || Path(b) == name) && (pass == 1 || Shown(b)))
				{
					// Returns the result of Tap for the first match.
					return b.Tap();
				}
			}
		}
		Console.WriteLine("no active button " + name);
		return false;
	}

	static bool Shown(Component c)
	{
		// False when the component has no renderer.
		return c.renderer != null && c.renderer.enabled;
	}

	static string P(Vector3 v)
	{
		// At most one decimal, for example (12.34, -5) prints as "(12.3, -5)".
		return string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#})", v.x, v.y);
	}

	static void State()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		LevelManager levels = MonoSingleton<LevelManager>.Instance;
		// CurrentLevel is read only once the manager and its level list exist.
		Level level = levels != null && levels.Levels != null ? levels.CurrentLevel : null;
		if (level != null)
		{
			Console.WriteLine(string.Format("level: {0} \"{1}\" {2}, score {3}, best {4}, missions done {5}/{6}", levels.CurrentLevelIndex, level.LevelTitle,
				level.IsUnlocked ? "unlocked" : "locked", level.CurrentScore.Data, level.BestScore.Data, levels.NumOfMissionsCompleted, levels.NumOfMissions));
			foreach (Mission m in level.Missions)
			{
				// The mission id is a private field read by reflection. "done" shows when either
				// completion flag is set.
				Console.WriteLine(string.Format("  mission {0}: {1}/{2} {3}{4}\"{5}\"", Placeholders.Get(m, "missionId"), m.ValueCollected, m.ValueRequired,
					m.IsCompleted || m.HasCompleted ? "done " : "", m.IsActive ? "active " : "", m.MissionDescriptionWithoutValue.Replace("\n", " ")));
			}
		}
		// The GameController is used first, then the MapController, and without either the hero is
		// none.
		Astro hero = MonoSingleton<GameController>.IsInitialized ? MonoSingleton<GameController>.Instance.Hero : MonoSingleton<MapController>.IsInitialized ? MonoSingleton<MapController>.Instance.Hero : null;
		Console.WriteLine(hero == null ? "hero: none" : "hero: at " + P(new Vector3(hero.transform.position.x, hero.transform.position.z, 0))
			+ (hero.IsAlive ? " alive" : " dead") + (hero.OrbitFocus != null ? ", orbiting " + hero.OrbitFocus.name : "") + (hero.IsAutoPiloting ? ", autopilot" : ""));
		List<string> rockets = new List<string>();
		foreach (Pursuer r in Object.FindObjectsOfType<Pursuer>())
		{
			rockets.Add(P(new Vector3(r.transform.position.x, r.transform.position.z, 0)) + (r.IsFrozen ? " frozen" : ""));
		}
		foreach (BossRocket b in Object.FindObjectsOfType<BossRocket>())
		{
			Shield shield = (Shield)Placeholders.Get(b, "shield");
			// The shield colour is added only while the shield object is active.
			rockets.Add("boss " + P(new Vector3(b.transform.position.x, b.transform.position.z, 0)) + " " + b.RocketState + ", life " + b.CurrentLife + (b.IsFrozen ? ", frozen" : "")
				+ (shield != null && shield.gameObject.activeSelf ? ", shield colour " + Placeholders.Get(shield, "colorIndex") : ""));
		}
		if (rockets.Count > 0)
		{
			Console.WriteLine("rockets: " + string.Join(", ", rockets));
		}
		HealthBar bar = Object.FindObjectOfType<HealthBar>();
		if (bar != null)
		{
			Console.WriteLine("health bar: " + bar.CurrentLife + " dots");
		}
		List<string> credits = new List<string>();
		foreach (CreditsNameView line in Object.FindObjectsOfType<CreditsNameView>())
		{
			// This assumes a GameController exists whenever a credits line does.
			Vector3 s = MonoSingleton<GameController>.Instance.HudCamera.WorldToScreenPoint(line.transform.position);
			credits.Add((line is CreditsUnit9Icon ? "icon " : "") + line.Index + " " + P(s));
		}
		if (credits.Count > 0)
		{
			Console.WriteLine("credits on the interface camera: " + string.Join(", ", credits));
		}
		UniverseGenerator universe = MonoSingleton<GameController>.IsInitialized ? MonoSingleton<GameController>.Instance.Universe : null;
		// The target is shown only once the universe has points of interest and a target planet.
		if (universe != null && universe.PointsOfInterest.Count > 0 && universe.TargetPlanet != null)
		{
			Vector3 t = universe.TargetPlanet.transform.position;
			// The distance is measured in 3D and rounded to a whole number.
			Console.WriteLine("target planet: at " + P(new Vector3(t.x, t.z, 0)) + (hero != null ? string.Format(CultureInfo.InvariantCulture, ", {0:0} away", Vector3.Distance(t, hero.transform.position)) : ""));
		}
		Camera cam = Camera.main;
		List<string> planets = new List<string>();
		foreach (Planet p in Object.FindObjectsOfType<Planet>())
		{
			Vector3 s = cam != null ? cam.WorldToScreenPoint(p.transform.position) : Vector3.zero;
			// A planet counts as on screen when its renderer is enabled and its screen point lies
			// within 0 to the width and 0 to the height. Without a main camera, the list stays
			// empty.
			if (cam != null && p.renderer.enabled && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height)
			{
				planets.Add(p.name + " " + P(s) + (p.IsTutorialTarget ? " marked" : ""));
			}
		}
		Console.WriteLine("planets on screen: " + string.Join(", ", planets) + (cam != null ? "; camera at " + P(new Vector3(cam.transform.position.x, cam.transform.position.z, 0)) : ""));
		List<string> views = new List<string>();
		foreach (View v in Object.FindObjectsOfType<View>())
		{
			// Only views that are currently displaying are listed.
			if (v.IsDisplaying)
			{
				views.Add(v.name + " " + v.CurrentDisplayState);
			}
		}
		TutorialView tutorial = Object.FindObjectOfType<TutorialView>();
		if (tutorial != null && tutorial.IsDisplaying)
		{
			// The tutorial text is read from a private field through reflection.
			views.Add("tutorial message \"" + ((SpriteText)Placeholders.Get(tutorial, "message")).Text + "\"");
		}
		if (Object.FindObjectOfType<TargetAnimalView>() != null)
		{
			views.Add("TargetAnimalView");
		}
		MapView map = Object.FindObjectOfType<MapView>();
		if (map != null)
		{
			views.Add("settings " + (map.SettingsAndroidMenu.SettingsMenuOpen ? "open" : "closed"));
			views.Add("locked notice " + (map.LevelLockedMessage.gameObject.activeSelf ? "shown" : "hidden"));
			float promptZ = ((Component)Placeholders.Get(map, "fbLoginButton")).transform.position.z;
			// The prompt counts as hidden when the button's z is more than 0.5 below the shown
			// position. With a shown z of 10, 9.4 is hidden and 9.6 is shown.
			views.Add("facebook prompt " + (promptZ < (float)Placeholders.Get(map, "socialShownPositionZ") - 0.5f ? "hidden" : "shown"));
		}
		// The ending screen counts as shown once its quad's alpha passes 0.5.
		if (MonoSingleton<ViewManager>.IsInitialized && MonoSingleton<ViewManager>.Instance.EndingScreenQuad.Color.a > 0.5f)
		{
			views.Add("ending screen");
		}
		if (MonoSingleton<GameController>.IsInitialized)
		{
			views.Add(MonoSingleton<GameController>.Instance.IsPaused ? "paused" : "running");
		}
		Console.WriteLine("views: " + string.Join(", ", views));
		List<string> buttons = new List<string>();
		foreach (AutoSpriteControlBase b in Object.FindObjectsOfType<AutoSpriteControlBase>())
		{
			if (Shown(b))
			{
				ButtonWithFadingText label = b.GetComponent<ButtonWithFadingText>();
				// Lists every shown button by parent and name, and adds its label text when that
				// text is not empty.
				buttons.Add(Path(b) + (label != null && label.Text.Length > 0 ? " \"" + label.Text + "\"" : ""));
			}
		}
		Console.WriteLine("buttons: " + string.Join(", ", buttons));
	}
}
