// A plain stand-in for the Unity engine, which can't run here: not Unity, only the types and members that
// the scripts in src/ use, and what the host program (example/) needs to build the scenes and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The host's side: the scenes it can load, by name and build index, the objects of the loaded
	/// scene, and the frames it runs.
	/// </summary>
	public static class Engine {
		public static List<string> scenes = new List<string> ();
		public static Action<string> build;
		public static List<GameObject> objects = new List<GameObject> ();
		public static KeyCode released;
		public static bool quit;
		internal static string pending;
		internal static int loaded;
		static List<Routine> routines = new List<Routine> ();

		/// <summary>
		/// One frame of dt seconds: a requested scene replaces the old one (Awake on each of its
		/// scripts), then Start, Update and the coroutines run.
		/// </summary>
		public static void Frame (float dt) {
			if (pending != null) {
				Load ();
			}
			var live = Live ().OfType<MonoBehaviour> ().ToList ();
			foreach (var b in live) {
				if (!b.started && b.isActiveAndEnabled) {
					b.started = true;
					b.Call ("Start");
				}
			}
			foreach (var b in live) {
				if (b.isActiveAndEnabled) {
					b.Call ("Update");
				}
			}
			foreach (var r in routines.ToList ()) {
				if (r.owner == null || !r.owner.gameObject.activeSelf) {
					routines.Remove (r);
					continue;
				}
				r.wait -= dt * Time.timeScale;
				if (r.wait <= 0 && !r.Step ()) {
					routines.Remove (r);
				}
			}
			released = KeyCode.None;
		}

		static void Load () {
			foreach (var g in objects) {
				Object.Destroy (g);
			}
			objects.Clear ();
			routines.Clear ();
			loaded = scenes.IndexOf (pending);
			pending = null;
			build (scenes [loaded]);
			foreach (var b in objects.SelectMany (g => g.components).OfType<MonoBehaviour> ().ToList ()) {
				b.Call ("Awake");
			}
		}

		// The components of the loaded scene's live, active objects.
		internal static IEnumerable<Component> Live () {
			return objects.Where (g => g.activeSelf && g != null).SelectMany (g => g.components);
		}

		internal static void Start (MonoBehaviour owner, IEnumerator body) {
			var r = new Routine { owner = owner, body = body };
			if (r.Step ()) {
				routines.Add (r);
			}
		}

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public float wait;

			// Runs the body to its next yield; false once it has ended.
			public bool Step () {
				if (!body.MoveNext ()) {
					return false;
				}
				wait = body.Current is WaitForSeconds w ? w.seconds : 0;
				return true;
			}
		}
	}

	public class Object {
		public string name;
		internal bool destroyed;

		static bool Alive (Object o) {
			return !ReferenceEquals (o, null) && !o.destroyed;
		}
		// A destroyed object, like every object of a replaced scene, equals null.
		public static bool operator == (Object a, Object b) {
			return Alive (a) || Alive (b) ? ReferenceEquals (a, b) : true;
		}
		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}
		public override bool Equals (object o) {
			return this == o as Object;
		}
		public override int GetHashCode () {
			return base.GetHashCode ();
		}
		public static void Destroy (Object obj) {
			obj.destroyed = true;
			if (obj is GameObject g) {
				g.components.ForEach (c => c.destroyed = true);
			}
		}
		public static Object FindObjectOfType (Type type) {
			return Engine.Live ().FirstOrDefault (type.IsInstanceOfType);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			Engine.objects.Add (this);
		}
		public void SetActive (bool value) {
			activeSelf = value;
		}
		public T GetComponent<T> () where T : Component {
			return components.OfType<T> ().FirstOrDefault ();
		}
		public T AddComponent<T> () where T : Component, new () {
			var c = new T { name = name, gameObject = this };
			components.Add (c);
			return c;
		}
		/// <summary>
		/// Calls the method of that name on each script of this object while it is active: the host
		/// delivers the physics messages (OnTriggerEnter, OnCollisionEnter) this way.
		/// </summary>
		public void SendMessage (string method, object value) {
			if (activeSelf && this != null) {
				components.OfType<MonoBehaviour> ().ToList ().ForEach (b => b.Call (method, value));
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
		public bool isActiveAndEnabled {
			get { return enabled && gameObject.activeSelf && this != null; }
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		internal void Call (string method, params object[] args) {
			var m = GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null && m.GetParameters ().Length == args.Length) {
				m.Invoke (this, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
		public void StartCoroutine (IEnumerator routine) {
			Engine.Start (this, routine);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePosition = 1, FreezeRotation = 2 }

	public class Rigidbody : Component {
		public RigidbodyConstraints constraints;
	}

	public class Collider : Component {
	}

	public struct WheelHit {
		public Collider collider;
	}

	public class WheelCollider : Collider {
		// What the wheel stands on; the host sets it, null when the wheel is off the ground.
		public Collider ground;

		public bool GetGroundHit (out WheelHit hit) {
			hit = new WheelHit { collider = ground };
			return ground != null;
		}
	}

	public class Collision {
		public GameObject gameObject;
	}

	public class MeshRenderer : Component {
		public bool enabled = true;
	}

	public class Sprite : Object {
	}

	public class AnimationClip : Object {
		public float length;
	}

	public class HideInInspectorAttribute : Attribute {
	}

	public static class Time {
		public static float timeScale = 1;
	}

	public enum ScreenOrientation { Unknown, LandscapeLeft }

	public static class Screen {
		public static ScreenOrientation orientation;
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		// True in the frame after the host releases the key.
		public static bool GetKeyUp (KeyCode key) {
			return Engine.released == key;
		}
	}

	public static class Debug {
		public static void LogError (object message) {
			Console.WriteLine ("error: " + message);
		}
	}

	public static class Resources {
		// Loads name.png from the Resources folder beside the game; null when there is none.
		public static T Load<T> (string name) where T : Object, new () {
			return File.Exists (Path.Combine (AppContext.BaseDirectory, "Resources", name + ".png")) ? new T { name = name } : null;
		}
	}

	// Kept in memory for the run.
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object> ();

		public static int GetInt (string key) {
			return prefs.GetValueOrDefault (key) is int i ? i : 0;
		}
		public static void SetInt (string key, int value) {
			prefs [key] = value;
		}
		public static string GetString (string key) {
			return prefs.GetValueOrDefault (key) as string ?? "";
		}
		public static void SetString (string key, string value) {
			prefs [key] = value;
		}
		public static void DeleteAll () {
			prefs.Clear ();
		}
	}

	public static class Application {
		// The scene is replaced at the start of the next frame.
		public static void LoadLevel (string name) {
			Engine.pending = name;
		}
		public static void LoadLevel (int index) {
			Engine.pending = Engine.scenes [index];
		}
		public static int loadedLevel {
			get { return Engine.loaded; }
		}
		// There is no browser here: the address is printed.
		public static void OpenURL (string url) {
			Console.WriteLine ("open: " + url);
		}
		public static void Quit () {
			Console.WriteLine ("quit");
			Engine.quit = true;
		}
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		float fill = 1;
		public Sprite sprite;

		public float fillAmount {
			get { return fill; }
			set { fill = Math.Clamp (value, 0f, 1f); }
		}
	}

	public class Text : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour {
		public bool interactable = true;
	}

	public class Toggle : Behaviour {
	}
}
