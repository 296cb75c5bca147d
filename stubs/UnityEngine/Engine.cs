// Not Unity's API: the stand-in engine's own loop, which a host calls. It loads the scenes that the host
// registers and runs frames of 1/30 s, paced to the wall clock: updates, invokes, destroys, the camera's
// view (OnBecameVisible / OnBecameInvisible) and trigger overlaps of box colliders (OnTriggerEnter2D).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine {
	public static class Engine {
		public const int framesPerSecond = 30;
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static List<GameObject> objects = new List<GameObject>();
		internal static List<Call> invokes = new List<Call>();
		internal static List<Tuple<Object, float>> destroys = new List<Tuple<Object, float>>();
		internal static float time;
		internal static string nextScene;
		static bool building;
		static HashSet<GameObject> visible = new HashSet<GameObject>();
		static HashSet<Tuple<BoxCollider2D, BoxCollider2D>> touching = new HashSet<Tuple<BoxCollider2D, BoxCollider2D>>();

		internal class Call {
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float interval;
		}

		/// <summary>
		/// Replaces every object by the named scene; Awake runs once the scene is built.
		/// </summary>
		public static void load(string scene) {
			foreach(GameObject o in objects) o.destroyed = true;
			objects.Clear();
			invokes.Clear();
			destroys.Clear();
			visible.Clear();
			touching.Clear();
			nextScene = null;
			building = true;
			try {
				scenes[scene]();
			}
			finally {
				building = false;
			}
			foreach(GameObject o in objects.ToArray()) wake(o);
		}

		public static void run(float seconds) {
			Stopwatch clock = Stopwatch.StartNew();
			for(int frame = 1; frame <= Math.Round(seconds * framesPerSecond); frame++) {
				step();
				int wait = frame * 1000 / framesPerSecond - (int) clock.ElapsedMilliseconds;
				if(wait > 0) Thread.Sleep(wait);
			}
		}

		internal static void wake(GameObject o) {
			if(building || !o.activeInHierarchy) return;
			foreach(Component c in o.components.ToArray()) {
				if(c.awake) continue;
				c.awake = true;
				o.message("Awake", null, c);
			}
			foreach(Transform child in o.transform) wake(child.gameObject);
		}

		static void step() {
			GameObject[] active = objects.Where(o => o.activeInHierarchy).ToArray();
			foreach(GameObject o in active) {
				foreach(Behaviour b in o.GetComponents<Behaviour>()) {
					if(b.enabled && !b.destroyed) o.message("Update", null, b);
				}
			}
			time += Time.deltaTime;
			foreach(Call call in invokes.Where(i => i.due <= time).ToArray()) {
				if(!invokes.Contains(call)) continue;
				if(call.interval < 0) invokes.Remove(call);
				else call.due = time + call.interval;
				if(!call.owner.destroyed) call.owner.gameObject.message(call.method, null, call.owner);
			}
			foreach(var d in destroys.Where(d => d.Item2 <= time).ToArray()) {
				destroys.Remove(d);
				destroy(d.Item1);
			}
			active = objects.Where(o => o.activeInHierarchy).ToArray();
			see(active);
			touch(active);
			if(nextScene != null) load(nextScene);
		}

		static void destroy(Object obj) {
			obj.destroyed = true;
			Component c = obj as Component;
			if(c != null) c.gameObject.components.Remove(c);
			GameObject o = obj as GameObject;
			if(o == null) return;
			foreach(Transform child in o.transform) destroy(child.gameObject);
			o.transform.SetParent(null);
			objects.Remove(o);
		}

		/// <summary>
		/// Unlike Unity, which tests renderers against the view, here an object counts as seen when
		/// its position alone lies within the camera's orthographic rectangle, and it needs no
		/// renderer.
		/// </summary>
		static void see(GameObject[] active) {
			Camera camera = active.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
			if(camera == null) return;
			Vector3 centre = camera.transform.position;
			float halfHeight = camera.orthographicSize;
			float halfWidth = halfHeight * camera.pixelWidth / camera.pixelHeight;
			foreach(GameObject o in active) {
				Vector3 p = o.transform.position;
				bool inView = Math.Abs(p.x - centre.x) <= halfWidth && Math.Abs(p.y - centre.y) <= halfHeight;
				if(inView && visible.Add(o)) o.message("OnBecameVisible", null);
				else if(!inView && visible.Remove(o)) o.message("OnBecameInvisible", null);
			}
		}

		/// <summary>
		/// Unity sends OnTriggerEnter2D only when a Rigidbody2D and a trigger collider are
		/// involved; here any two enabled box colliders on different objects that begin to overlap
		/// send it to both, and rotation is ignored.
		/// </summary>
		static void touch(GameObject[] active) {
			BoxCollider2D[] boxes = active.SelectMany(o => o.GetComponents<BoxCollider2D>()).Where(b => b.enabled).ToArray();
			var now = new HashSet<Tuple<BoxCollider2D, BoxCollider2D>>();
			for(int i = 0; i < boxes.Length; i++) {
				for(int j = i + 1; j < boxes.Length; j++) {
					if(boxes[i].gameObject != boxes[j].gameObject && overlap(boxes[i], boxes[j])) now.Add(Tuple.Create(boxes[i], boxes[j]));
				}
			}
			foreach(var pair in now.Except(touching).ToArray()) {
				pair.Item1.gameObject.message("OnTriggerEnter2D", pair.Item2);
				pair.Item2.gameObject.message("OnTriggerEnter2D", pair.Item1);
			}
			touching = now;
		}

		static bool overlap(BoxCollider2D a, BoxCollider2D b) {
			Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.localScale, sb = b.transform.localScale;
			return Math.Abs(pa.x - pb.x) * 2 < Math.Abs(a.size.x * sa.x) + Math.Abs(b.size.x * sb.x)
				&& Math.Abs(pa.y - pb.y) * 2 < Math.Abs(a.size.y * sa.y) + Math.Abs(b.size.y * sb.y);
		}
	}
}
