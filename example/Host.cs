// The example program: it plays Unity's part. It builds the game's scenes from the real scripts, runs the
// frames, turns each typed command into the player's input and prints what the player would see.
using System.Collections.Generic;
using System.Linq;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;
using Console = System.Console;

public static class Host {
	/// <summary>
	/// Seconds per simulated frame, 0.0625: Command turns "wait 2" into 2 / 0.0625 = 32 frames.
	/// </summary>
	const float frameTime = 1 / 16f;
	// The panels and other objects that the scripts show and hide, the texts and the bars.
	static List<GameObject> shown = new List<GameObject> ();
	/// <summary>
	/// Texts and fill bars of the current scene that Print reports; Build empties all three lists
	/// whenever a scene is built.
	/// </summary>
	static List<Text> texts = new List<Text> ();
	static List<Image> bars = new List<Image> ();
	/// <summary>
	/// These are set only by Level and never cleared, so once a menu scene replaces a level they
	/// hold destroyed objects, which compare equal to null; the checks in Input rely on that.
	/// </summary>
	static GameObject car, enemy, zone;
	static Collider parking, road;

	/// <summary>
	/// Reads one command per line until input ends or a script calls Application.Quit.
	/// </summary>
	public static void Main () {
		Open ();
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			Command (line);
		}
	}

	/// <summary>
	/// Starts or restarts the game. Build index 0 is MainMenu and the configuration's levels follow
	/// in their listed order, so loadedLevel indexes this list. LoadLevel only requests the scene;
	/// the frame run here builds it and runs Awake, Start and one Update, and then the first view
	/// is printed.
	/// </summary>
	public static void Open () {
		Engine.scenes = new List<string> { "MainMenu" };
		Engine.scenes.AddRange (MadLevel.activeConfiguration.levels.Select (l => l.name));
		Engine.build = Build;
		Engine.quit = false;
		Application.LoadLevel ("MainMenu");
		Engine.Frame (frameTime);
		Print ();
	}

	public static void Command (string line) {
		var w = line.Split (' ', System.StringSplitOptions.RemoveEmptyEntries);
		// An empty line gives the error "", so it prints a blank line and no frame runs.
		string error = w.Length == 0 ? "" : Input (w, w.Length > 1 ? w [1] : "");
		if (error != null) {
			Console.WriteLine (error);
			return;
		}
		// Only wait runs more than one frame, and Input has already checked that its seconds parse
		// and aren't negative. Example: wait 0.1 gives 1.6, truncated to 1 frame; wait 0 gives 0,
		// raised to 1 by the loop.
		int frames = w [0] == "wait" ? (int) (float.Parse (w [1]) / frameTime) : 1;
		for (int i = 0; i < System.Math.Max (frames, 1); i++) {
			Engine.Frame (frameTime);
		}
		Print ();
	}

	// Hands the command on to the scene; what it can't be is said instead.
	static string Input (string[] w, string arg) {
		var driven = car == null ? null : car.GetComponent<RCCCarControllerV2> ();
		switch (w [0]) {
		case "click":
			// A click calls the public parameterless method named by the argument on the menu
			// script, or on the level's popup script when there is no menu; the name must match in
			// case.
			MonoBehaviour menu = MainMenu.instance != null ? MainMenu.instance : Popwindows.instance;
			var button = menu == null ? null : menu.GetType ().GetMethod (arg, System.Type.EmptyTypes);
			if (button == null) {
				return "no button " + arg + " here";
			}
			button.Invoke (menu, null);
			return null;
		case "key":
			// The key reads as released during the next frame only, since Frame resets it to None
			// at its end.
			return System.Enum.TryParse (arg, out Engine.released) ? null : "no key " + arg;
		case "level":
			var level = MadLevel.activeConfiguration.FindLevelByName (arg);
			// Picking works only from the level select scene and only for entries of type Level;
			// LoadLevelByName records the level as current before requesting the scene.
			if (Engine.scenes [Application.loadedLevel] != "LevelSelect" || level == null || level.type != MadLevel.Type.Level) {
				return "no level " + arg + " to pick here";
			}
			MadLevel.LoadLevelByName (arg);
			return null;
		case "wait":
			return float.TryParse (arg, out float s) && s >= 0 ? null : "wait takes seconds";
		case "crash":
			if (car == null) {
				return "no car here";
			}
			car.SendMessage ("OnCollisionEnter", new Collision { gameObject = enemy });
			return null;
		case "zone":
			// The zone must still be active. Any argument other than player sends the AI car, and
			// the player is refused while the car can't be controlled.
			if (zone == null || !zone.activeSelf || (arg == "player" && !driven.canControl)) {
				return "nothing enters the zone";
			}
			zone.SendMessage ("OnTriggerEnter", (arg == "player" ? car : enemy).GetComponent<Collider> ());
			return null;
		case "wheels":
		case "gear":
		case "checkpoint":
			break;
		default:
			return "unknown command: " + w [0];
		}
		// The player drives the car through its controller, while it lets the player drive.
		if (driven == null || !driven.canControl) {
			return "no car to drive here";
		}
		var game = GameController.ins;
		// A passed checkpoint equals null once it is destroyed, so this is the first one still
		// standing.
		var next = game.checkPoints.FirstOrDefault (c => c != null);
		if (w [0] == "gear") {
			// Any argument other than reverse selects the forward gear.
			driven.reverseGear = arg == "reverse";
		} else if (w [0] == "wheels" && w.Length == 5) {
			for (int i = 0; i < 4; i++) {
				// The four words set the wheels in order: Parking or Road puts that collider under
				// the wheel, and any other word leaves it off the ground.
				game.wheels [i].ground = w [i + 1] == "Parking" ? parking : w [i + 1] == "Road" ? road : null;
			}
		} else if (w [0] == "checkpoint" && next != null) {
			car.SendMessage ("OnTriggerEnter", next.GetComponent<Collider> ());
		} else {
			return "wheels takes four grounds: Parking, Road or none; checkpoint needs one left";
		}
		return null;
	}

	/// <summary>
	/// Engine calls this at each scene load, after the old objects are destroyed and before Awake.
	/// LevelSelect gets only the ad object, since Print lists its levels from the configuration.
	/// Any other scene is a level, and its arguments must hold the car's index as an integer, or
	/// int.Parse throws.
	/// </summary>
	static void Build (string scene) {
		shown.Clear ();
		texts.Clear ();
		bars.Clear ();
		New ("allAds").AddComponent<allAds> ();
		if (scene == "MainMenu") {
			var m = New ("MainMenu").AddComponent<MainMenu> ();
			m.MainPanel = Shown ("MainPanel");
			m.Settings = Shown ("Settings");
			m.Rate = Shown ("Rate");
			m.Exit = Shown ("Exit");
			m.btn1 = Shown ("btn1");
			m.volumeBtn = New ("volumeBtn").AddComponent<Button> ();
			m.volumeBtn.gameObject.AddComponent<Image> ();
			m.Score = TextOf ("Score");
		} else if (scene != "LevelSelect") {
			Level (int.Parse (MadLevel.activeConfiguration.FindLevelByName (scene).arguments));
		}
	}

	/// <summary>
	/// Builds a level around one player car: the popup script with its panels, texts and bars, the
	/// car with its controller and GameController, two checkpoints, the two grounds, and the AI car
	/// with its stop zone.
	/// </summary>
	static void Level (int carIndex) {
		var p = New ("Popwindows").AddComponent<Popwindows> ();
		p.success = Shown ("success");
		p.fail = Shown ("fail");
		p.pause = Shown ("pause");
		p.RccCanvas = Shown ("RccCanvas");
		p.fadeIn = Shown ("fadeIn", false);
		p.Image = Shown ("overlay");
		p.bar = p.Image.AddComponent<Image> ();
		bars.Add (p.bar);
		// Health starts full; Print shows a bar only while it is below 1.
		p.Health = Bar ("Health", 1);
		p.Cash = TextOf ("Cash");
		p.failScore = TextOf ("failScore");
		p.PauseScore = TextOf ("PauseScore");
		p.TotalScore = TextOf ("TotalScore");
		p.pausebtn = New ("pausebtn").AddComponent<Button> ();
		p.clip = new AnimationClip { length = 1 };

		car = New ("Car", "Player");
		car.AddComponent<Rigidbody> ();
		car.AddComponent<Collider> ();
		car.AddComponent<RCCCarControllerV2> ();
		var g = car.AddComponent<GameController> ();
		// The car at index 1 of players is the reverse-parking car.
		g.reverse = carIndex == 1;
		g.wheels = new WheelCollider[4];
		for (int i = 0; i < 4; i++) {
			g.wheels [i] = New ("Wheel" + i).AddComponent<WheelCollider> ();
		}
		// The checkpoints are tagged CheckPoint and named CheckPoint1 and CheckPoint2; each has
		// its own collider for the checkpoint command's trigger.
		g.checkPoints = new GameObject[2];
		for (int i = 0; i < 2; i++) {
			g.checkPoints [i] = New ("CheckPoint" + (i + 1), "CheckPoint");
			g.checkPoints [i].AddComponent<Active> ();
			g.checkPoints [i].AddComponent<MeshRenderer> ();
			g.checkPoints [i].AddComponent<Collider> ();
		}
		g.bar = Bar ("bar", 0);
		g.damage = Bar ("damage", 1);
		g.partical = Shown ("partical", false);
		g.parkguide = TextOf ("parkguide");
		g.parkguide.enabled = false;
		g.health = 200;
		// Only the slot at carIndex is filled: for carIndex 1, players[0] stays null and
		// players[1] is the car.
		p.players = new GameObject[carIndex + 1];
		p.players [carIndex] = car;

		parking = New ("Parking", "Parking").AddComponent<Collider> ();
		road = New ("Road").AddComponent<Collider> ();
		enemy = New ("AiCar", "Enemy");
		enemy.AddComponent<Rigidbody> ();
		enemy.AddComponent<Collider> ();
		enemy.AddComponent<RCCCarControllerV2> ();
		zone = Shown ("AiCarStop");
		zone.AddComponent<Collider> ();
		zone.AddComponent<AiCarStop> ().rb = enemy.GetComponent<Rigidbody> ();
	}

	/// <summary>
	/// The GameObject constructor registers each object with Engine, so the next scene load
	/// destroys everything built here.
	/// </summary>
	static GameObject New (string name, string tag = "Untagged") {
		return new GameObject (name) { tag = tag };
	}

	static GameObject Shown (string name, bool active = true) {
		var o = New (name);
		o.SetActive (active);
		shown.Add (o);
		return o;
	}

	static Text TextOf (string name) {
		var t = New (name).AddComponent<Text> ();
		texts.Add (t);
		return t;
	}

	/// <summary>
	/// Shown only while its fill is below 1, to two decimals: 0.0625 prints as 0.06.
	/// </summary>
	static Image Bar (string name, float fill) {
		var b = New (name).AddComponent<Image> ();
		b.fillAmount = fill;
		bars.Add (b);
		return b;
	}

	/// <summary>
	/// Prints two lines. The first is what is visible: the scene, the active listed objects, the
	/// non-empty texts, the bars below full and, on LevelSelect, the levels with their completion.
	/// The second is the state: time scale, volume, steering, score, and the menu's sprite or the
	/// car's controls, health, checkpoints and frozen cars.
	/// </summary>
	static void Print () {
		string scene = Engine.scenes [Application.loadedLevel];
		var see = new List<string> { "[" + scene + "]" };
		see.AddRange (shown.Where (o => o != null && o.activeSelf).Select (o => o.name));
		see.AddRange (texts.Where (t => t.isActiveAndEnabled && t.text != "").Select (t => t.name + " \"" + t.text + "\""));
		see.AddRange (bars.Where (b => b.gameObject.activeSelf && b.fillAmount < 1).Select (b => b.name + " " + b.fillAmount.ToString ("0.##")));
		if (scene == "LevelSelect") {
			see.AddRange (MadLevel.activeConfiguration.levels.Where (l => l.type == MadLevel.Type.Level).Select (l => l.name + (MadLevelProfile.IsCompleted (l.name) ? " (completed)" : "")));
		}
		Console.WriteLine (string.Join (" | ", see));

		var state = new List<string> { "time " + Time.timeScale, "volume " + AudioListener.volume, "steering " + PlayerPrefs.GetString ("optSteering"), "score " + PlayerPrefs.GetInt ("PlayerScore") };
		if (MainMenu.instance != null) {
			var sprite = MainMenu.instance.volumeBtn.GetComponent<Image> ().sprite;
			state.Add ("sprite " + (sprite == null ? "none" : sprite.name));
		}
		// A live popup script means a level is loaded, so car and enemy belong to it.
		var p = Popwindows.instance;
		if (p != null) {
			var g = GameController.ins;
			var driven = car.GetComponent<RCCCarControllerV2> ();
			state.Add ("pause button " + (p.pausebtn.interactable ? "on" : "off"));
			state.Add ("controls " + (driven.canControl ? "on" : "off") + (driven.reverseGear ? ", reverse gear" : ""));
			state.Add ("health " + g.health);
			state.AddRange (g.checkPoints.Select (c => c == null ? "checkpoint gone" : c.GetComponent<Active> ().active ? c.name + " marked" : c.name));
			// A car counts as frozen while any constraint is set.
			state.AddRange (new[] { car, enemy }.Where (c => c.GetComponent<Rigidbody> ().constraints != RigidbodyConstraints.None).Select (c => c.name + " frozen"));
			if (!enemy.GetComponent<RCCCarControllerV2> ().enabled) {
				state.Add ("AiCar controller off");
			}
		}
		Console.WriteLine ("  " + string.Join (", ", state));
	}
}
