// Stand-in for the Unity engine (UnityEngine), not the engine itself: only the types and members that src/ and
// example/ call. Nothing is drawn, simulated or heard: contacts come from example/, AudioSource.Play only marks the
// source as playing, Rigidbody.AddForce only adds to its velocity, and PlayerPrefs keep their ints in a text file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2 (0, 0);
		public static Vector2 one => new Vector2 (1, 1);
		public static Vector2 right => new Vector2 (1, 0);
		public static Vector2 up => new Vector2 (0, 1);

		public override string ToString () => $"({x:F2}, {y:F2})";
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		internal Vector3 (N.Vector3 v) : this (v.X, v.Y, v.Z)
		{
		}

		internal N.Vector3 n => new N.Vector3 (x, y, z);

		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 right => new Vector3 (1, 0, 0);
		public static Vector3 up => new Vector3 (0, 1, 0);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.n + b.n);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.n - b.n);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.n * d);
		// as Unity's: equal when closer than 1e-5
		public static bool operator == (Vector3 a, Vector3 b) => (a - b).n.LengthSquared () < 1e-10f;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals (object other) => other is Vector3 v && this == v;
		public override int GetHashCode () => n.GetHashCode ();

		public static float Distance (Vector3 a, Vector3 b) => N.Vector3.Distance (a.n, b.n);
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.n * b.n);

		public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		internal N.Quaternion q;

		internal Quaternion (N.Quaternion q)
		{
			this.q = q;
		}

		public static Quaternion identity => new Quaternion (N.Quaternion.Identity);

		// degrees, applied Z, then X, then Y
		public static Quaternion Euler (Vector3 euler) => new Quaternion (N.Quaternion.CreateFromYawPitchRoll (euler.y * Deg2Rad, euler.x * Deg2Rad, euler.z * Deg2Rad));

		public static Quaternion AngleAxis (float angle, Vector3 axis) => new Quaternion (N.Quaternion.CreateFromAxisAngle (N.Vector3.Normalize (axis.n), angle * Deg2Rad));

		public static Quaternion Inverse (Quaternion rotation) => new Quaternion (N.Quaternion.Inverse (rotation.q));

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (a.q * b.q);

		public static Vector3 operator * (Quaternion rotation, Vector3 point) => new Vector3 (N.Vector3.Transform (point.n, rotation.q));

		// read back in 0..360
		public Vector3 eulerAngles {
			get {
				N.Matrix4x4 m = N.Matrix4x4.CreateFromQuaternion (q);
				return new Vector3 (Degrees (Math.Asin (Math.Clamp (-m.M32, -1f, 1f))), Degrees (Math.Atan2 (m.M31, m.M33)), Degrees (Math.Atan2 (m.M12, m.M22)));
			}
		}

		const float Deg2Rad = MathF.PI / 180;

		static float Degrees (double radians)
		{
			return ((float) (radians / Deg2Rad) + 360) % 360;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf
	{
		public static float Abs (float f) => Math.Abs (f);
		public static int RoundToInt (float f) => (int) Math.Round (f);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();

		// the upper bound is left out
		public static int Range (int min, int max) => random.Next (min, max);

		// both bounds are included
		public static float Range (float min, float max) => min + (max - min) * random.Next (0x1000001) / 0x1000000;
	}

	public static class Time
	{
		public static float timeScale = 1;
		/// <summary>
		/// Every frame is a fixed 0.02 s scaled by timeScale, unlike Unity, where deltaTime is the
		/// measured length of the last frame.
		/// </summary>
		public static float deltaTime => 0.02f * timeScale;
	}

	public static class Application
	{
		public static event Action quitting;

		public static void Quit ()
		{
			// Only raises quitting, unlike Unity, which closes the application; here the process
			// continues until Main's loop checks Example.quit.
			quitting?.Invoke ();
		}
	}

	// "key value" lines in a text file in the working directory, read at first use and written by Save
	public static class PlayerPrefs
	{
		public const string file = "PlayerPrefs.txt";
		static SortedDictionary<string, int> prefs;

		static SortedDictionary<string, int> Prefs {
			get {
				if (prefs == null) {
					prefs = new SortedDictionary<string, int> ();
					foreach (string line in File.Exists (file) ? File.ReadAllLines (file) : new string[0]) {
						string[] pair = line.Split (' ');
						prefs [pair [0]] = int.Parse (pair [1]);
					}
				}
				return prefs;
			}
		}

		public static int GetInt (string key, int defaultValue = 0) => Prefs.TryGetValue (key, out int value) ? value : defaultValue;

		public static void SetInt (string key, int value)
		{
			Prefs [key] = value;
		}

		public static void DeleteAll ()
		{
			Prefs.Clear ();
		}

		public static void Save ()
		{
			File.WriteAllLines (file, Prefs.Select (p => p.Key + " " + p.Value));
		}
	}

	public class Object
	{
		public string name;

		// a copy of the prefab, with its tag and components, in the scene
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
		{
			// Only the components are copied, and the copy keeps the original's name. Unity also
			// copies child objects and appends "(Clone)" to the name.
			GameObject copy = new GameObject (original.name) { tag = original.tag };
			foreach (Component c in original.components) {
				Component component = c.Clone ();
				component.gameObject = copy;
				copy.components.Add (component);
			}
			if (parent != null) {
				copy.transform.SetParent (parent);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}

	public class GameObject : Object
	{
		// the objects of the loaded scene, in the order they were made
		internal static readonly List<GameObject> scene = new List<GameObject> ();

		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			// The Transform is not added to components, so GetComponents<Component> leaves it out,
			// unlike Unity, which lists it.
			transform = new Transform { gameObject = this };
			scene.Add (this);
		}

		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new()
		{
			// No Awake or OnEnable is called here, unlike Unity.
			T component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T[] GetComponents<T> () => components.OfType<T> ().ToArray ();

		public static GameObject Find (string name) => scene.Find (g => g.activeInHierarchy && g.name == name);
		public static GameObject FindGameObjectWithTag (string tag) => scene.Find (g => g.activeInHierarchy && g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag (string tag) => scene.FindAll (g => g.activeInHierarchy && g.tag == tag).ToArray ();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T[] GetComponents<T> () => gameObject.GetComponents<T> ();

		internal Component Clone () => (Component) MemberwiseClone ();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		public Transform parent { get; private set; }
		readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		// follows the parent's position, rotation and scale
		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale (parent.localScale, localPosition);
			set => localPosition = parent == null ? value : new Vector3 ((Quaternion.Inverse (parent.rotation) * (value - parent.position)).n / parent.localScale.n);
		}

		public Vector3 eulerAngles {
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler (value);
		}

		public int childCount => children.Count;

		public Transform GetChild (int index) => children [index];

		public void SetParent (Transform p)
		{
			// The local position is kept, so the world position changes, unlike Unity's
			// SetParent(p), which keeps the world position by default. The old parent's child list
			// is not updated.
			parent = p;
			p.children.Add (this);
		}

		public void LookAt (Transform target)
		{
			LookAt (target.position);
		}

		// turns the forward axis to the point, with the world's up kept up
		public void LookAt (Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			rotation = new Quaternion (N.Quaternion.CreateFromYawPitchRoll (MathF.Atan2 (d.x, d.z), -MathF.Asin (d.y / d.n.Length ()), 0));
		}

		// along the object's own axes
		public void Translate (Vector3 translation)
		{
			localPosition += rotation * translation;
		}

		public void Rotate (Vector3 axis, float angle)
		{
			rotation = rotation * Quaternion.AngleAxis (angle, axis);
		}
	}

	public class RectTransform : Component
	{
		public Vector2 anchorMin, anchorMax, pivot, anchoredPosition;
	}

	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public float panStereo;
		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;

		public void AddForce (Vector3 force)
		{
			velocity += force;
		}
	}

	public struct ContactPoint
	{
		public Vector3 normal;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}
}
