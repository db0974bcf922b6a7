// Stand-in for the Unity engine, not the engine: just the members that the game's scripts call,
// plus the few that the console host in example/ needs to play the engine's part. Vector and
// rotation maths are handed on to System.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		bool destroyed;

		public static implicit operator bool (Object o) => o != null && !o.destroyed;

		public static void Destroy (Object o)
		{
			// Takes effect at once here, unlike Unity, which destroys objects only after the
			// current frame's update loop.
			o.destroyed = true;
			if (o is Component c)
				c.gameObject.components.Remove (c);
			if (o is GameObject g) {
				GameObject.all.Remove (g);
				g.transform.parent = null;
				foreach (var child in g.transform.children.ToList ())
					Destroy (child.gameObject);
			}
		}

		public static void DestroyImmediate (Object o) => Destroy (o);

		public static T[] FindObjectsOfType<T> (bool includeInactive = false) where T : Object =>
			GameObject.all.Where (g => includeInactive || g.activeInHierarchy)
				.SelectMany (g => g.components.Cast<Object> ().Prepend (g)).OfType<T> ().ToArray ();
	}

	public class GameObject : Object
	{
		public static List<GameObject> all = new List<GameObject> ();
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;
		public List<Component> components = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			all.Add (this);
			AddComponent<Transform> ();
		}

		public GameObject gameObject => this;
		public bool activeInHierarchy => this && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only sets the flag, unlike Unity, which also runs OnEnable or OnDisable and, on first
		/// activation, Awake.
		/// </summary>
		public void SetActive (bool value) => activeSelf = value;

		public T AddComponent<T> () where T : Component, new ()
		{
			// No Awake runs here, unlike Unity, which calls Awake at once on an active object.
			var c = new T { gameObject = this };
			if (c is Transform t) {
				components.Remove (transform);
				transform = t;
			}
			components.Add (c);
			return c;
		}

		public T GetComponent<T> () where T : Component => components.OfType<T> ().FirstOrDefault ();

		public T GetComponentInChildren<T> () where T : Component =>
			GetComponent<T> () ?? transform.children.Select (c => c.gameObject.GetComponentInChildren<T> ()).FirstOrDefault (c => c != null);

		public static GameObject FindGameObjectWithTag (string tag) => FindObjectsOfType<GameObject> ().FirstOrDefault (g => g.tag == tag);

		// Calls the method of that name, private too, on each behaviour of this object; a script's
		// exception is printed and the rest go on, as in the engine.
		public void SendMessage (string methodName, object value = null)
		{
			foreach (var b in components.OfType<MonoBehaviour> ().ToList ()) {
				// A behaviour without the method is skipped silently, unlike Unity's default
				// option, which logs an error when no behaviour receives the message.
				var method = b.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				try {
					method?.Invoke (b, method.GetParameters ().Length == 0 ? null : new [] { value });
				} catch (TargetInvocationException e) {
					Console.WriteLine (e.InnerException);
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
		public T GetComponentInChildren<T> () where T : Component => gameObject.GetComponentInChildren<T> ();
	}

	public class MonoBehaviour : Component { }

	public enum Space { World, Self }

	public class Transform : Component
	{
		Transform parentTransform;
		public List<Transform> children = new List<Transform> ();
		/// <summary>
		/// A world position that does not follow the parent, unlike Unity, where moving a parent
		/// moves its children.
		/// </summary>
		public Vector3 position;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value;
		}

		public Vector3 eulerAngles => rotation.eulerAngles;

		public void Rotate (float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			var turn = Quaternion.Euler (xAngle, yAngle, zAngle);
			rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;
		}

		public Vector3 TransformDirection (Vector3 direction) => rotation * direction;
		public Transform FindChild (string name) => children.FirstOrDefault (c => c.name == name);
	}

	public class RectTransform : Transform { }

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public float magnitude => MathF.Sqrt (x * x + y * y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static implicit operator N.Vector3 (Vector3 v) => new N.Vector3 (v.x, v.y, v.z);
		public static implicit operator Vector3 (N.Vector3 v) => new Vector3 (v.X, v.Y, v.Z);
		public static Vector3 zero => default;
		public static Vector3 up => N.Vector3.UnitY;
		public static Vector3 forward => N.Vector3.UnitZ;
		public static Vector3 right => N.Vector3.UnitX;
		public float magnitude => ((N.Vector3)this).Length ();
		public Vector3 normalized => N.Vector3.Normalize (this);
		public static Vector3 operator + (Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
		public static Vector3 operator - (Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
		public static Vector3 operator * (Vector3 a, float d) => (N.Vector3)a * d;
		public static Vector3 operator * (float d, Vector3 a) => (N.Vector3)a * d;
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => N.Vector3.Lerp (a, b, Math.Clamp (t, 0, 1));
		public static float Distance (Vector3 a, Vector3 b) => N.Vector3.Distance (a, b);
		public override string ToString () => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		N.Quaternion q;
		Quaternion (N.Quaternion q) { this.q = q; }
		const float Rad = MathF.PI / 180;
		public static Quaternion identity => new Quaternion (N.Quaternion.Identity);
		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (a.q * b.q);
		public static Vector3 operator * (Quaternion r, Vector3 v) => N.Vector3.Transform (v, r.q);
		public static Quaternion Inverse (Quaternion r) => new Quaternion (N.Quaternion.Inverse (r.q));

		// The engine's order: Z, then X, then Y.
		public static Quaternion Euler (float x, float y, float z) => new Quaternion (N.Quaternion.CreateFromYawPitchRoll (y * Rad, x * Rad, z * Rad));
		public static Quaternion Euler (Vector3 euler) => Euler (euler.x, euler.y, euler.z);

		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards)
		{
			N.Vector3 z = N.Vector3.Normalize (forward), x = N.Vector3.Cross (upwards, z);
			x = x.LengthSquared () < 1e-10f ? N.Vector3.UnitX : N.Vector3.Normalize (x);
			var y = N.Vector3.Cross (z, x);
			return new Quaternion (N.Quaternion.CreateFromRotationMatrix (new N.Matrix4x4 (x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1)));
		}

		// Each angle from 0 to 360; looking straight up or down, the roll is taken as 0.
		public Vector3 eulerAngles {
			get {
				Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * Vector3.right;
				bool straight = MathF.Abs (f.y) > 0.9999f;
				return new Vector3 (Degrees (MathF.Atan2 (-f.y, MathF.Sqrt (f.x * f.x + f.z * f.z))),
					Degrees (straight ? MathF.Atan2 (-r.z, r.x) : MathF.Atan2 (f.x, f.z)),
					Degrees (straight ? 0 : MathF.Atan2 (r.y, u.y)));
			}
		}

		static float Degrees (float radians) => (radians / Rad % 360 + 360) % 360;
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color black => new Color (0, 0, 0);
		public static Color white => new Color (1, 1, 1);
		public static Color green => new Color (0, 1, 0);

		public static Color Lerp (Color a, Color b, float t)
		{
			t = Math.Clamp (t, 0, 1);
			return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString () => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
	}

	public static class Mathf
	{
		public static float Round (float f) => MathF.Round (f);
		public static int RoundToInt (float f) => (int)MathF.Round (f);

		public static float MoveTowards (float current, float target, float maxDelta) =>
			MathF.Abs (target - current) <= maxDelta ? target : current + MathF.Sign (target - current) * maxDelta;

		public static float MoveTowardsAngle (float current, float target, float maxDelta) =>
			MoveTowards (current, current + ((target - current) % 360 + 540) % 360 - 180, maxDelta);
	}

	public static class Time
	{
		/// <summary>
		/// timeScale does not scale deltaTime here, unlike Unity, where a timeScale of 0 makes
		/// deltaTime 0.
		/// </summary>
		public static float deltaTime, realtimeSinceStartup, timeScale = 1;
	}

	public static class Application
	{
		public static string persistentDataPath;
		public static string[] levels;
		public static int loadedLevel;
		public static string requestedLevel;
		public static void LoadLevel (string name) => requestedLevel = name;
		public static void LoadLevel (int index) => requestedLevel = levels [index];
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public static class Physics
	{
		public static Collider[] OverlapSphere (Vector3 position, float radius) =>
			Object.FindObjectsOfType<Collider> ().Where (c => c.enabled && Vector3.Distance (c.transform.position, position) <= radius)
				.OrderBy (c => Vector3.Distance (c.transform.position, position)).ToArray ();
	}

	public static class Social
	{
		public static LocalUser localUser = new LocalUser ();
		// No sign-in service here: nothing is reported.
		public static void ReportScore (long score, string board, Action<bool> callback) => callback (false);
	}

	public class LocalUser
	{
		public bool authenticated;
	}

	public struct LayerMask { }

	public class Texture : Object { }
	public class Sprite : Object { }
	public class Camera : Component { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Dictionary<string, float> floats = new Dictionary<string, float> ();

		public void SetColor (string name, Color value)
		{
			// Keeps only _Color and ignores other names, unlike Unity, which sets any colour
			// property the shader has.
			if (name == "_Color")
				color = value;
		}

		public void SetFloat (string name, float value) => floats [name] = value;
	}

	public class MeshRenderer : Component
	{
		public Material[] materials;
		public Material material => materials [0];
	}

	public class Animator : Component
	{
		public Dictionary<string, bool> parameters = new Dictionary<string, bool> ();
		/// <summary>
		/// Stays true until set otherwise, unlike Unity, where the transition that uses a trigger
		/// resets it.
		/// </summary>
		public void SetTrigger (string name) => parameters [name] = true;
		public void SetBool (string name, bool value) => parameters [name] = value;
		public bool GetBool (string name) => parameters.GetValueOrDefault (name);
	}

	public class AudioSource : Component
	{
		public bool isPlaying;
		public float pitch = 1;
		public void Play () => isPlaying = true;
		public void Pause () => isPlaying = false;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
	}

	public class FixedJoint : Component
	{
		public Rigidbody connectedBody;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class SphereCollider : Collider { }

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
		public Transform transform => gameObject.transform;
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Text : Component
	{
		public string text = "";
	}

	public class Button : Component
	{
		public bool interactable = true;
		public Action onClick;
	}

	public class Slider : Component
	{
		float current;
		public Action<float> onValueChanged;

		// A new value raises onValueChanged.
		public float value {
			get => current;
			// No clamp to a range, unlike Unity's Slider, which keeps value between minValue and
			// maxValue.
			set {
				if (value == current)
					return;
				current = value;
				onValueChanged?.Invoke (value);
			}
		}
	}
}
