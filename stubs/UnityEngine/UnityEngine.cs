// A plain stand-in for the Unity engine: only the members that the game's scripts call. No rendering,
// physics or sound; Engine.cs beside this file runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) {
			return (object) o != null && !o.destroyed;
		}

		/// <summary>
		/// A new root object with copies of the original's components and fields, awake on return.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.tag = original.tag;
			// Unlike Unity, children of the original are not copied, and every instance field,
			// private ones too, is copied as it stands with references shared, not only serialized
			// fields.
			foreach(Component c in original.components.Skip(1)) {
				Component clone = copy.add(c.GetType());
				for(Type t = c.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						f.SetValue(clone, f.GetValue(c));
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = original.transform.localScale;
			Engine.wake(copy);
			return copy;
		}

		public static void Destroy(Object obj, float delay = 0) {
			Engine.destroys.Add(Tuple.Create(obj, Engine.time + delay));
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awake;

		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public void Invoke(string method, float delay) {
			InvokeRepeating(method, delay, -1);
		}

		public void InvokeRepeating(string method, float delay, float interval) {
			Engine.invokes.Add(new Engine.Call { owner = this, method = method, due = Engine.time + delay, interval = interval });
		}

		public void CancelInvoke(string method) {
			Engine.invokes.RemoveAll(i => i.owner == this && i.method == method);
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = (Transform) add(typeof(Transform));
			Engine.objects.Add(this);
		}

		internal bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal Component add(Type type) {
			Component c = (Component) Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>
		/// Awake runs at once on an active object, as a scene load would, and on activation otherwise.
		/// </summary>
		public T AddComponent<T>() where T : Component {
			T c = (T) add(typeof(T));
			Engine.wake(this);
			return c;
		}

		public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() {
			T found = GetComponent<T>();
			foreach(Transform child in transform) {
				if(found == null) found = child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public void SetActive(bool value) {
			activeSelf = value;
			Engine.wake(this);
		}

		/// <summary>
		/// Calls the method, private too, on every component that has it; throws when none has.
		/// </summary>
		public void SendMessage(string method, object argument = null) {
			// Unity logs an error when no component has the method, rather than throwing.
			if(!message(method, argument)) throw new MissingMethodException(name + " has no " + method);
		}

		/// <summary>
		/// Calls the method on each component that has it, or on the one named; an exception it throws is
		/// logged, as Unity's console shows it.
		/// </summary>
		internal bool message(string method, object argument, Component only = null) {
			bool received = false;
			foreach(Component c in components.ToArray()) {
				MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(m == null || (only != null && c != only)) continue;
				received = true;
				try {
					m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { argument });
				}
				catch(TargetInvocationException e) {
					Debug.Log(e.InnerException);
				}
			}
			return received;
		}

		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Transform : Component, IEnumerable {
		Transform _parent;
		List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 eulerAngles;

		public Transform parent { get { return _parent; } }
		public Vector3 position {
			// Unlike Unity, world position is just the parent's position plus localPosition,
			// ignoring the parent's rotation and scale.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		public Quaternion rotation { get { return new Quaternion { euler = eulerAngles }; } set { eulerAngles = value.euler; } }

		public void SetParent(Transform parent) {
			Vector3 world = position;
			if(_parent != null) _parent.children.Remove(this);
			_parent = parent;
			if(parent != null) parent.children.Add(this);
			position = world;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	/// <summary>
	/// Only what a rotation is copied through: it keeps Euler angles.
	/// </summary>
	public struct Quaternion {
		internal Vector3 euler;
	}

	public static class Time {
		public static float timeScale = 1;
		/// <summary>
		/// A fixed 1/30 s times timeScale, not the measured frame time that Unity gives.
		/// </summary>
		public static float deltaTime { get { return timeScale / Engine.framesPerSecond; } }
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static float value { get { return (float) random.NextDouble(); } }
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class Application {
		public static int targetFrameRate;

		/// <summary>
		/// The folder that PERSISTENT_DATA_PATH names, else save/ in the working directory.
		/// </summary>
		public static string persistentDataPath {
			get { return Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "save").FullName; }
		}

		public static void LoadLevel(string name) { Engine.nextScene = name; }
	}

	public class Camera : Behaviour {
		public bool isOrthoGraphic;
		/// <summary>
		/// Fixed at 1920×1080, whereas Unity reports the real screen's size; Engine's view test
		/// uses their ratio.
		/// </summary>
		public int pixelWidth = 1920;
		public int pixelHeight = 1080;
		public float orthographicSize = 5;
	}

	public class Animator : Behaviour {
		Dictionary<string, int> integers = new Dictionary<string, int>();
		public void SetInteger(string name, int value) { integers[name] = value; }
		public int GetInteger(string name) { int value; integers.TryGetValue(name, out value); return value; }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public class AudioSource : Behaviour {
		public float volume = 1;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}

	public class ScriptableObject : Object { }
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Transform rectTransform { get { return transform; } }
	}

	public class Text : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour { }

	public class Slider : Behaviour {
		public float value;
	}
}
