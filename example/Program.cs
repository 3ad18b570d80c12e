// A console host that plays the engine's part on the stand-ins of stubs/. It registers the
// plainest scenes and prefabs, joined to the scripts as the editor would, then takes typed commands,
// one a line, each an event the engine delivers followed by at least one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Start must come before the loop: it resets the engine, loads scene 0 and runs one frame, so the
// menu's scripts have had Awake and Start before the first command is read.
Game.Start();
Console.WriteLine(Game.Help);
string line;
// The loop ends at the end of input, when ReadLine gives null, or once Run returns false after a
// quit; the body is empty because Run does all the work.
while ((line = Console.ReadLine()) != null && Game.Run(line)) {
}

/// <summary>
/// Holds the command interpreter and the builders of every scene and prefab; Start hands the
/// builders to Engine, which calls them from LoadScene and Instantiate, so a builder runs afresh
/// each time its scene loads or its prefab is copied.
/// </summary>
public static class Game {
	// The length of a frame, in seconds.
	public const float Step = 0.1f;
	public const string Help = "commands: click NAME | press, drag or release X Y | android | touch began, moved or ended X Y"
		+ " | car X Z SPEED [TILT] | enter, exit or hit NAME | wait SECONDS | show NAME | quit";
	// The triggers the car is in; each gets OnTriggerStay every frame.
	static readonly List<GameObject> triggers = new List<GameObject>();

	/// <summary>
	/// Registers the content and loads scene 0, the main menu.
	/// </summary>
	public static void Start () {
		Engine.Reset();
		// Engine.Reset knows nothing of this list, so it is emptied here to begin a restart with
		// the car in no trigger.
		triggers.Clear();
		// The keys are the build indices that LoadScene and LoadLevelAsync receive; a
		// Constants.scenetoload of 1 reaches the level.
		Engine.scenes[0] = MenuScene;
		Engine.scenes[1] = LevelScene;
		// Keys are Resources.Load paths; Load names the prefab after the last slash, so the copy
		// of Menu/MainMenu is called MainMenu(Clone), which Find matches by MainMenu.
		Engine.prefabs["Menu/MainMenu"] = MainMenu;
		Engine.prefabs["Menu/LevelSelection"] = LevelSelection;
		Engine.prefabs["Menu/Loading"] = LoadingScreen;
		Engine.prefabs["Menu/LevelClearMenu"] = ClearMenu;
		Engine.prefabs["Menu/LevelFailedMenu"] = FailMenu;
		Engine.LoadScene(0);
		// Scripts added to live objects got Awake from AddComponent already; this frame gives them
		// Start.
		Engine.Frame(Step);
	}

	/// <summary>
	/// Runs one command; false once the game quits.
	/// </summary>
	public static bool Run (string line) {
		// RemoveEmptyEntries lets words be split by any run of spaces; a blank line gives no
		// words, so FirstOrDefault is null and nothing happens, not even a frame.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Every command runs one frame after its event unless wait sets more; blank, quit, unknown
		// and failed commands return before any frame.
		int frames = 1;
		try {
			switch (words.FirstOrDefault()) {
			case null:
				return true;
			case "quit":
				return false;
			case "click":
				var target = Find(words[1]);
				// A Button's listeners receive the click; objects without one get OnClick as a
				// message, and SendMessage prints a line when no script has that method.
				var button = target.GetComponent<Button>();
				if (button != null) button.onClick.Invoke();
				else target.SendMessage("OnClick");
				break;
			case "press": case "drag": case "release":
				// press and drag hold the button and release lets it go; Input sets a down or up
				// edge only when that changes, so drag after press only moves the pointer, and
				// each edge lasts one frame.
				Input.SetMouse(Number(words[1]), Number(words[2]), words[0] != "release");
				break;
			case "android":
				// Stays Android for the rest of the session; only Engine.Reset, through Start,
				// sets the platform back.
				Application.platform = RuntimePlatform.Android;
				break;
			case "touch":
				// Phase names match without regard to case, so touch began 0 5 gives
				// TouchPhase.Began; an unknown phase throws ArgumentException, which the filter
				// below prints. A touch after began measures its delta from the previous touch's
				// position.
				Input.AddTouch(Enum.Parse<TouchPhase>(words[1], true), Number(words[2]), Number(words[3]));
				break;
			case "car":
				var car = Find("Car");
				// The car is placed on the ground plane at x and z and moves only along z; the
				// angles are set only when a tilt is given, so car 0 0 0 after car 0 0 0 30 keeps
				// the tilt of 30.
				car.transform.position = new Vector3(Number(words[1]), 0, Number(words[2]));
				car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, Number(words[3]));
				if (words.Length > 4) car.transform.eulerAngles = new Vector3(0, 0, Number(words[4]));
				break;
			case "enter": case "exit":
				var trigger = Find(words[1]);
				// The trigger's Collider goes with the message; an entered trigger is kept in the
				// list so every later frame also gets OnTriggerStay.
				Find("Car").SendMessage(words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", trigger.GetComponent<Collider>());
				if (words[0] == "enter") triggers.Add(trigger);
				else triggers.Remove(trigger);
				break;
			case "hit":
				var other = Find(words[1]);
				// The single contact lies at the other object's position, so hit Hurdle reports a
				// point at (5, 0, 10).
				var contact = new ContactPoint { point = other.transform.position };
				Find("Car").SendMessage("OnCollisionEnter", new Collision { gameObject = other, contacts = new[] { contact } });
				break;
			case "wait":
				// Seconds become whole frames of Step, rounded and at least one: wait 0.5 gives 5
				// frames, wait 3.5 gives 35, wait 0.01 gives 1.
				frames = Math.Max(1, (int)Math.Round(Number(words[1]) / Step));
				break;
			case "show":
				// Prints the tree as it stands before the command's own frame runs.
				Show(Find(words[1]), "");
				break;
			default:
				// Returns before the frame loop, so a mistyped command leaves the game as it was.
				Console.WriteLine("unknown command; " + Help);
				return true;
			}
			// Stops early once a script quits, so no frame runs after Application.Quit.
			for (int i = 0; i < frames && !Engine.quit; i++) {
				// A copy is walked because entries are removed inside the loop; a destroyed or
				// unloaded trigger is no longer in Engine.objects and is dropped instead of being
				// sent.
				foreach (var trigger in triggers.ToArray()) {
					if (Engine.objects.Contains(trigger)) Find("Car").SendMessage("OnTriggerStay", trigger.GetComponent<Collider>());
					else triggers.Remove(trigger);
				}
				Engine.Frame(Step);
			}
		} catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException) {
			Console.WriteLine(e.Message);
		}
		// False once Application.Quit has set Engine.quit, whichever command led to it.
		return !Engine.quit;
	}

	static float Number (string word) {
		// The invariant culture makes the decimal point a dot whatever the machine's settings, so
		// 4.9 parses the same everywhere.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// A live object by its name, or by the name of the prefab it was made from.
	static GameObject Find (string name) {
		// The first match in Engine.objects, which keeps creation order; removed objects are gone
		// from that list, but inactive ones are still found.
		return Engine.objects.FirstOrDefault(o => o.name == name || o.name == name + "(Clone)")
			?? throw new ArgumentException("no object named " + name);
	}

	// The object, active or not, with its components' values, then its children.
	static void Show (GameObject o, string indent) {
		// Only fields declared on the component's own class, of value type or string, are listed,
		// so references such as a listener's Transform and inherited fields are left out.
		var parts = o.components.Select(c => c.GetType().Name + "(" + string.Join(", ", c.GetType()
			.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
			.Where(f => f.FieldType.IsValueType || f.FieldType == typeof(string))
			.Select(f => f.Name + "=" + f.GetValue(c))) + ")");
		Console.WriteLine(indent + o.name + (o.activeSelf ? " active " : " inactive ") + string.Join(" ", parts));
		// Children are found by scanning every object for this parent, two more spaces deep at
		// each level.
		foreach (var child in Engine.objects.Where(c => c.transform.parent == o.transform)) Show(child, indent + "  ");
	}

	static GameObject Child (GameObject parent, string name) {
		var child = new GameObject(name);
		// Setting parent adds the child to the parent's list, so removing the parent removes the
		// child too, and an inactive parent keeps the child from being Live.
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject Solid (string name, string tag, float x, float z) {
		var solid = new GameObject(name) { tag = tag };
		// At y 0 inside a unit box, so Raycast and the commands' x and z coordinates meet it.
		solid.transform.position = new Vector3(x, 0, z);
		solid.AddComponent<Collider>();
		return solid;
	}

	static GameObject MainCamera (Vector3 position) {
		// The tag lets Camera.main and FindGameObjectWithTag find this object.
		var camera = new GameObject("MainCamera") { tag = "MainCamera" };
		camera.transform.position = position;
		camera.AddComponent<Camera>();
		return camera;
	}

	static void MenuScene () {
		MainCamera(new Vector3(0, 0, -10));
		// Load gives a prefab kept out of the world, and Instantiate runs the MainMenu builder for
		// the copy.
		Object.Instantiate(Resources.Load("Menu/MainMenu"));
		var dialog = new GameObject("ExitDialog");
		foreach (var name in new[] { "Quit", "Cancel" }) {
			var button = Child(dialog, name);
			button.AddComponent<Button>();
			button.AddComponent<QuitButtonListener>();
		}
	}

	static GameObject MainMenu () {
		// The unnamed object is renamed by Instantiate, so the tag is what scripts and tests find
		// the menu by.
		var menu = new GameObject { tag = "MainMenu" };
		foreach (var name in new[] { "PlayButton", "RateUsButton", "MoreAppsButton", "MusicButton", "PrivacyButton" }) {
			var button = Child(menu, name);
			// Only the music button gets a UIButton and a MusicIcon sprite; all five get the same
			// listener script.
			if (name == "MusicButton") {
				button.AddComponent<UIButton>();
				Child(button, "MusicIcon").AddComponent<UISprite>();
			}
			button.AddComponent<MainMenuListener>();
		}
		return menu;
	}

	static GameObject LevelSelection () {
		var root = new GameObject { tag = "LevelSelection" };
		var selector = Child(root, "Selector");
		selector.AddComponent<Rigidbody>();
		// 40 levels, as many as the entries of Constants.timePerLevel and starsPerLevel.
		for (int n = 1; n <= 40; n++) {
			// Level n lies at x = n, where "press n 0" reaches it.
			var level = Child(selector, n.ToString());
			level.tag = "LevelObject";
			// With the menu camera at (0, 0, -10), press n 0 casts a ray along z from (n, 0, -10);
			// at x = 2.5 levels 2 and 3 are hit at the same distance and Raycast keeps the later
			// one, level 3.
			level.transform.position = new Vector3(n, 0, 0);
			level.AddComponent<Collider>();
		}
		// One AudioSource serves both buttons' listeners.
		var swipe = Child(root, "Swipe").AddComponent<AudioSource>();
		foreach (var name in new[] { "BackButton", "NextButton" }) {
			// Back and Next each get their own listener, both pointed at the same selector and
			// sound.
			var listener = Child(root, name).AddComponent<LevelSelectionListener>();
			listener.levelSelectionObject = selector.transform;
			listener.swipe = swipe;
		}
		return root;
	}

	static GameObject LoadingScreen () {
		var root = new GameObject();
		// The Loading script gets its icon, bar and label through these fields, on children named
		// Icon, Bar and Progress that the tests read.
		var loading = root.AddComponent<Loading>();
		loading.loadingIconCircle = Child(root, "Icon").transform;
		loading.loadingBar = Child(root, "Bar").AddComponent<UISprite>();
		loading.loadingProgress = Child(root, "Progress").AddComponent<UILabel>();
		return root;
	}

	static void LevelScene () {
		// ParkingLot lies 20 ahead along z, so car 0 19 stops 1 short of it; Hurdle, CheckPoint
		// and Lights lie between, and Sea off to the side.
		Solid("Ground", "Ground", 0, 0);
		Solid("ParkingLot", "Untagged", 0, 20);
		Solid("Hurdle", "Hurdle", 5, 10);
		Solid("Sea", "Sea", -20, 10);
		Solid("CheckPoint", "CheckPoint", 0, 10);
		Solid("Lights", "lights", 2, 5);
		var car = new GameObject("Car");
		car.AddComponent<Rigidbody>();
		car.AddComponent<AudioSource>();
		var sounds = car.AddComponent<SoundManager>();
		sounds.collision = new AudioClip { name = "collision" };
		sounds.winningSound = new AudioClip { name = "win" };
		sounds.failSound = new AudioClip { name = "fail" };
		var control = car.AddComponent<MyCarControl>();
		control.parkingProgress = new GameObject("ParkingProgress");
		control.parkingProgress.AddComponent<Slider>();
		control.checkPointSound = Child(car, "CheckPointSound").AddComponent<AudioSource>();
		// WaterSplash isn't registered, so Load gives a blank prefab and each copy is an empty
		// WaterSplash(Clone).
		control.WaterSplash = (GameObject)Resources.Load("WaterSplash");
		var lights = car.AddComponent<LightsOn>();
		lights.light1 = Child(car, "Light1");
		lights.light1.AddComponent<Light>();
		lights.light2 = Child(car, "Light2");
		lights.light2.AddComponent<Light>();
		// CameraFollow takes its offset in Start, while the car is at the origin, so the camera
		// keeps (0, 5, -10) from the car.
		MainCamera(new Vector3(0, 5, -10)).AddComponent<CameraFollow>().car = car.transform;
	}

	static GameObject ClearMenu () {
		var menu = new GameObject();
		var rating = menu.AddComponent<RatingManager>();
		// Three stars, all hidden at first.
		rating.stars = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			rating.stars[i] = Child(menu, "Star" + (i + 1));
			rating.stars[i].SetActive(false);
		}
		return menu;
	}

	static GameObject FailMenu () {
		var menu = new GameObject();
		menu.AddComponent<RatingManager>();
		// Both children start active; the tests expect one of them hidden after a failure.
		Child(menu, "Accident").tag = "Accident";
		Child(menu, "TimeOut").tag = "TimeOut";
		return menu;
	}
}
