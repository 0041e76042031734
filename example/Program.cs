// The start: plays Unity's part for the scripts in src/. It builds the Menu and Game scenes of shared/design.md,
// runs their scripts' Start, FixedUpdate, LateUpdate and messages, and carries out a player's typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CnControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each Load empties the shared GameObject.scene list and fills it again, and every command then
/// reads or changes that list through Find, Send or the scripts. CnInputManager's values and
/// PlayerPrefs are static, so they carry over from one scene to the next.
/// </summary>
public static class Example
{
	/// <summary>
	/// Set only by the Application.quitting handler. Main checks it before reading each line, so a
	/// command that quits still has its output written, and then the loop ends.
	/// </summary>
	public static bool quit;

	// the MenuBtnScript method that each button's OnClick list calls
	static readonly Dictionary<string, string> clicks = new Dictionary<string, string> {
		{ "NewGameBtn", "NewGameClick" }, { "SettingsBtn", "SettingsClick" }, { "StatsBtn", "StatsClick" },
		{ "ExitBtn", "ExitClick" }, { "BackBtn", "BackToMenuClick" }, { "ResetBtn", "ResetStatClick" },
		{ "PauseBtn", "OnPause" }, { "ContinueBtn", "OnContinue" }, { "MenuBtn", "MainMenuClick" }
	};

	// the on-screen control that sets each virtual axis or button
	static readonly Dictionary<string, string> controls = new Dictionary<string, string> {
		{ "Horizontal", "Joystick" }, { "Vertical", "Joystick" }, { "ViewHorizontal", "Touchpad" }, { "Jump", "JumpButton" }
	};

	/// <summary>
	/// Registers the handler when Example is first used, before Main or a test runs. This means
	/// Application.Quit called from any script ends the loop.
	/// </summary>
	static Example ()
	{
		Application.quitting += () => quit = true;
	}

	public static void Main ()
	{
		// The menu is built before any input is read, so the first output is always "Menu\n".
		Console.Write (Load ("Menu"));
		string line;
		// The loop also ends at end of input, when ReadLine returns null.
		while (!quit && (line = Console.ReadLine ()) != null) {
			Console.Write (Run (line));
		}
	}

	// drops the loaded scene's objects and builds the named one, then runs its scripts' Start
	public static string Load (string sceneName)
	{
		// Cleared first so that the scene being built is not built again at the end of the next
		// Run. A LoadScene made by a Start during this build stays pending until the next command
		// finishes.
		SceneManager.pendingScene = null;
		// Objects still referenced from outside, such as a Transform a test kept, survive but can
		// no longer be found or sent messages.
		GameObject.scene.Clear ();
		// Held axes and Jump are zeroed so that they do not carry into the new scene; the values
		// are kept in a static dictionary.
		foreach (string name in controls.Keys) {
			CnInputManager.SetAxis (name, 0);
		}

		// The "Respawn" tag is how Find("ground") locates this object.
		GameObject ground = new GameObject ("Ground") { tag = "Respawn" };
		CityGenerator city = ground.AddComponent<CityGenerator> ();
		// Templates are kept out of the scene, so neither tag searches nor Send reach them.
		// Instantiate copies the components added to them here, such as this Renderer.
		city.cube = Prefab ("Cube", "Cube");
		city.cube.AddComponent<Renderer> ().material = new Material { name = "Concrete" };
		city.FinishMaterial = new Material { name = "FinishMaterial" };
		city.FinishTitle = Prefab ("FinishTitle", "Untagged");
		city.FinishTitle.AddComponent<AudioSource> ();

		GameObject cam = new GameObject ("MainCamera") { tag = "MainCamera" };
		cam.AddComponent<AudioListener> ();
		new GameObject ("CanvasController").AddComponent<MenuBtnScript> ();

		if (sceneName == "Menu") {
			// Menu scene: an orbiting camera and three canvases whose buttons are the keys of
			// clicks.
			cam.AddComponent<MenuCameraController> ().speed = 5;
			cam.transform.position = new Vector3 (50, 60, 0);

			Canvas ("MainMenuCanvas", "NewGameBtn", "SettingsBtn", "StatsBtn", "ExitBtn");
			GameObject settings = Canvas ("SettingsCanvas", "BackBtn");
			// The Slider clamps to 0..10, so "set VolumeSlider 15" stores 10.
			Child ("VolumeSlider", settings).AddComponent<Slider> ().maxValue = 10;
			Child ("RightControlToggle", settings).AddComponent<Toggle> ();
			Child ("FixedJoystickToggle", settings).AddComponent<Toggle> ();
			GameObject stats = Canvas ("StatsCanvas", "ResetBtn", "BackBtn");
			foreach (string name in new[] { "TotalText", "LastText", "BestText" }) {
				Child (name, stats).AddComponent<Text> ();
			}
		} else {
			// Game scene: the player, the on-screen controls named in controls, a fade panel, and
			// the finish and pause canvases.
			GameObject player = new GameObject ("Player") { tag = "Player" };
			PlayerController controller = player.AddComponent<PlayerController> ();
			controller.speed = 10;
			controller.jumpBoost = 3;
			controller.rotationSpeed = 90;
			controller.draftSpeed = 2;
			player.AddComponent<Rigidbody> ();
			// Four sources; the tests expect index 0 to play while running and exactly one of
			// indexes 2 and 3 to play after "leave".
			for (int i = 0; i < 4; i++) {
				player.AddComponent<AudioSource> ();
			}

			GameObject control = Canvas ("ControlCanvas");
			// Each control is pinned to a corner, for example the Touchpad to the top-right (1,1)
			// at (-80,-80), which is inward from that corner.
			Rect (Child ("Joystick", control), Vector2.zero, Vector2.zero).AddComponent<SimpleJoystick> ();
			Rect (Child ("Touchpad", control), Vector2.one, new Vector2 (-80, -80));
			Rect (Child ("JumpButton", control), Vector2.right, new Vector2 (-60, 60));
			Rect (Child ("PauseBtn", control), Vector2.up, new Vector2 (10, -10));

			new GameObject ("FadeWhitePanel").AddComponent<Image> ().enabled = false;
			Child ("ScoreNumbers", Canvas ("FinishCanvas", "NewGameBtn", "MenuBtn")).AddComponent<Text> ();
			Canvas ("PauseCanvas", "ContinueBtn", "NewGameBtn", "MenuBtn");
		}

		// Send snapshots the active objects first, so objects instantiated during Start, such as
		// copies of the cube, do not receive Start in this pass.
		Send (GameObject.scene, "Start", true);
		return sceneName + "\n";
	}

	/// <summary>
	/// The constructor adds every GameObject to the scene, so the template is removed from the list
	/// right after it is made.
	/// </summary>
	static GameObject Prefab (string name, string tag)
	{
		GameObject prefab = new GameObject (name) { tag = tag };
		GameObject.scene.Remove (prefab);
		return prefab;
	}

	/// <summary>
	/// Names need not be unique. In the Game scene, NewGameBtn exists under both FinishCanvas and
	/// PauseCanvas, and GameObject.Find returns the first active one in creation order.
	/// </summary>
	static GameObject Child (string name, GameObject parent)
	{
		GameObject child = new GameObject (name);
		child.transform.SetParent (parent.transform);
		return child;
	}

	static GameObject Canvas (string name, params string[] children)
	{
		GameObject canvas = new GameObject (name);
		foreach (string child in children) {
			Child (child, canvas);
		}
		return canvas;
	}

	static GameObject Rect (GameObject g, Vector2 corner, Vector2 position)
	{
		RectTransform rect = g.AddComponent<RectTransform> ();
		// Anchors and pivot all take the same corner, so anchoredPosition is measured from that
		// corner.
		rect.anchorMin = rect.anchorMax = rect.pivot = corner;
		rect.anchoredPosition = position;
		return g;
	}

	// calls the message by name on the scripts of the active objects, as Unity does
	static void Send (IEnumerable<GameObject> objects, string message, bool enabledOnly, params object[] args)
	{
		// Activity is checked once, when the list is taken. An object that an earlier script
		// deactivates in the same pass still receives the message, and adding or removing objects
		// cannot break the loop.
		foreach (GameObject g in objects.Where (g => g.activeInHierarchy).ToList ()) {
			foreach (MonoBehaviour script in g.GetComponents<MonoBehaviour> ()) {
				// With enabledOnly false, as for collisions and OnApplicationPause, disabled
				// scripts are called too.
				if (script.enabled || !enabledOnly) {
					// The method is looked up by name, public or not. Scripts without it are
					// skipped by the null check, and args must match its parameters, for example
					// OnApplicationPause(true).
					script.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (script, args);
				}
			}
		}
	}

	/// <summary>
	/// One frame. Time.deltaTime is 0.02 × timeScale, so 50 frames make one second, and while
	/// timeScale is 0 only LateUpdate runs.
	/// </summary>
	static void Frame ()
	{
		if (Time.timeScale > 0) {
			Send (GameObject.scene, "FixedUpdate", true);
		}
		Send (GameObject.scene, "LateUpdate", true);
	}

	// an object's name, or start, finish or ground
	public static GameObject Find (string target)
	{
		// Cubes come in creation order: "start" is the first cube, and "finish" is the first cube
		// with a child.
		GameObject[] cubes = GameObject.FindGameObjectsWithTag ("Cube");
		switch (target) {
		case "start":
			return cubes.FirstOrDefault ();
		case "finish":
			return cubes.FirstOrDefault (c => c.transform.childCount > 0);
		case "ground":
			return GameObject.FindGameObjectWithTag ("Respawn");
		}
		// The fallback searches the whole scene, including inactive objects, so a hidden canvas
		// can still be shown.
		return GameObject.Find (target) ?? GameObject.scene.Find (g => g.name == target);
	}

	// carries out one command and returns what it prints; a scene that it asked for is built before it returns
	public static string Run (string line)
	{
		// Empty entries are dropped, so "  frames   3 " reads as two words.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string output;
		try {
			output = Command (words);
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
			output = "can't read the command: " + line + "\n";
		}
		// For example, "tap NewGameBtn" in the menu makes Command return "" after the script
		// requested Game, so Run returns "Game\n".
		return SceneManager.pendingScene == null ? output : output + Load (SceneManager.pendingScene);
	}

	static string Command (string[] words)
	{
		if (words.Length == 0) {
			return "";
		}
		GameObject g;
		// Looked up once, before the command changes anything.
		GameObject player = GameObject.FindGameObjectWithTag ("Player");
		switch (words [0]) {
		case "tap":
			// The button must be active and listed in clicks. Its method is then called on the
			// single MenuBtnScript, whichever canvas holds the button.
			if (GameObject.Find (words [1]) == null || !clicks.ContainsKey (words [1])) {
				return words [1] + " is not on screen\n";
			}
			typeof (MenuBtnScript).GetMethod (clicks [words [1]]).Invoke (GameObject.Find ("CanvasController").GetComponent<MenuBtnScript> (), null);
			return "";
		case "set":
			// A slider takes any float, which it clamps; a toggle is on only for the exact word
			// "1".
			g = GameObject.Find (words [1]);
			if (g?.GetComponent<Slider> () != null) {
				g.GetComponent<Slider> ().value = float.Parse (words [2]);
			} else if (g?.GetComponent<Toggle> () != null) {
				g.GetComponent<Toggle> ().isOn = words [2] == "1";
			} else {
				return "no slider or toggle " + words [1] + " on screen\n";
			}
			return "";
		case "axis":
		case "button":
			// Axes and buttons share the same storage: a button counts as held while its value is
			// not 0.
			if (!controls.ContainsKey (words [1])) {
				return "no virtual axis or button " + words [1] + "\n";
			}
			if (GameObject.Find (controls [words [1]]) == null) {
				return controls [words [1]] + " is not on screen\n";
			}
			CnInputManager.SetAxis (words [1], float.Parse (words [2]));
			return "";
		case "frames":
			// A count of 0 or less runs no frames.
			for (int i = int.Parse (words [1]); i > 0; i--) {
				Frame ();
			}
			return "";
		case "touch":
		case "leave":
			g = Find (words [1]);
			if (g == null || player == null) {
				return (g == null ? "no " + words [1] : "no player") + " in this scene\n";
			}
			// A single contact with normal (0, y, 0), where y is the third word or 1 by default.
			// The tests use "0" for a wall contact and the default for landing on top.
			Collision collision = new Collision { gameObject = g, contacts = new[] { new ContactPoint { normal = new Vector3 (0, words.Length > 2 ? float.Parse (words [2]) : 1, 0) } } };
			// "touch" sends Enter and Stay in the same command; "leave" sends Exit. Only the
			// player receives them.
			foreach (string message in words [0] == "touch" ? new[] { "OnCollisionEnter", "OnCollisionStay" } : new[] { "OnCollisionExit" }) {
				Send (new[] { player }, message, false, collision);
			}
			return "";
		case "background":
			Send (GameObject.scene, "OnApplicationPause", false, true);
			return "";
		case "show":
			g = Find (words [1]);
			return g == null ? "no " + words [1] + " in this scene\n" : Show (g);
		case "prefs":
			// Prints the file, so SetInt values not yet written by Save do not appear.
			return File.Exists (PlayerPrefs.file) ? File.ReadAllText (PlayerPrefs.file) : "nothing saved\n";
		}
		return "unknown command: " + words [0] + "\n";
	}

	/// <summary>
	/// The Transform is not in the components list, so its values are printed in the header line
	/// instead.
	/// </summary>
	static string Show (GameObject g)
	{
		Transform t = g.transform;
		string s = $"{g.name}: {(g.activeInHierarchy ? "active" : "inactive")}, position {t.position}, euler {t.eulerAngles}, scale {t.localScale}\n";
		foreach (Component c in g.GetComponents<Component> ()) {
			// Arm order matters: the specific Behaviour types come before the Behaviour arm, which
			// only marks disabled ones. For Text, newlines become " | ".
			s += "  " + c.GetType ().Name + c switch {
				Text x => ": " + x.text?.Replace ("\n", " | "),
				Slider x => ": " + x.value,
				Toggle x => ": " + (x.isOn ? "on" : "off"),
				Image x => $": {(x.enabled ? "enabled" : "disabled")}, alpha {x.color.a:F2}",
				RectTransform x => $": anchors {x.anchorMin} {x.anchorMax}, pivot {x.pivot}, anchoredPosition {x.anchoredPosition}",
				SimpleJoystick x => $": SnapsToFinger {x.SnapsToFinger}, HideOnRelease {x.HideOnRelease}",
				AudioSource x => x.isPlaying ? ": playing" : ": not playing",
				Rigidbody x => $": isKinematic {x.isKinematic}, velocity {x.velocity}",
				Renderer x => ": " + x.material.name,
				AudioListener => ": volume " + AudioListener.volume,
				Behaviour x => x.enabled ? "" : " (disabled)",
				_ => ""
			} + "\n";
		}
		return s;
	}
}
