// Stand-in for the Unity engine (headless): objects, components, scripts and coroutines, with only
// the members that the game's scripts, the player and the tests call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {

		public string name { get; set; }
		internal bool destroyed;

		internal virtual bool IsDestroyed { get { return destroyed; } }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator == (Object a, Object b)
		{
			bool aIsNull = (object)a == null || a.IsDestroyed;
			bool bIsNull = (object)b == null || b.IsDestroyed;
			if (aIsNull || bIsNull) {
				return aIsNull && bIsNull;
			}
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Copies the original's object with its children and components. Fields that point into the
		/// original's hierarchy point into the copy's, and Awake runs on the copy's scripts.
		/// </summary>
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var copies = new Dictionary<Object, Object> ();
			GameObject root = Copy (((Component)(Object)original).gameObject, null, copies);
			root.name += "(Clone)";
			foreach (Component copy in copies.Values.OfType<Component> ()) {
				for (System.Type type = copy.GetType (); type != typeof (Component); type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Object value = field.GetValue (copy) as Object;
						if ((object)value != null && copies.TryGetValue (value, out Object inside)) {
							field.SetValue (copy, inside);
						}
					}
				}
			}
			root.transform.position = position;
			foreach (MonoBehaviour script in copies.Values.OfType<MonoBehaviour> ().ToList ()) {
				Player.Awake (script);
			}
			return (T)copies [original];
		}

		static GameObject Copy (GameObject source, Transform parent, Dictionary<Object, Object> copies)
		{
			var copy = new GameObject (source.name);
			copy.active = source.active;
			if (parent != null) {
				copy.transform.SetParent (parent);
			}
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localEulerAngles = source.transform.localEulerAngles;
			copies [source] = copy;
			copies [source.transform] = copy.transform;
			foreach (Component part in source.components.Where (c => !(c is Transform))) {
				var clone = (Component)part.MemberwiseClone ();
				clone.gameObject = copy;
				if (clone is MonoBehaviour script) {
					script.started = false;
				}
				copy.components.Add (clone);
				copies [part] = clone;
			}
			foreach (Transform child in source.transform.children) {
				Copy (child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		/// <summary>
		/// Takes the object and its children out at the end of the frame.
		/// </summary>
		public static void Destroy (Object obj)
		{
			Player.doomed.Add ((GameObject)obj);
		}

		public static T FindObjectOfType<T> () where T : Object
		{
			return Player.objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components).OfType<T> ().FirstOrDefault ();
		}
	}

	public sealed class GameObject : Object {

		internal readonly List<Component> components = new List<Component> ();
		internal bool active = true;

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		internal bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add (transform);
			Player.objects.Add (this);
		}

		/// <summary>
		/// Deactivating stops the coroutines of every script on this object and its children.
		/// </summary>
		public void SetActive (bool value)
		{
			active = value;
			if (!value) {
				List<GameObject> tree = Tree ().ToList ();
				Player.StopCoroutines (c => tree.Contains (c.owner.gameObject));
			}
		}

		public T AddComponent<T> () where T : Component, new ()
		{
			var part = new T { gameObject = this };
			components.Add (part);
			if (part is MonoBehaviour script) {
				Player.Awake (script);
			}
			return part;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public static GameObject Find (string name)
		{
			return Player.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
		}

		// This object, then its children depth first.
		internal IEnumerable<GameObject> Tree ()
		{
			return new [] { this }.Concat (transform.children.SelectMany (child => child.gameObject.Tree ()));
		}
	}

	public class Component : Object {

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		internal override bool IsDestroyed { get { return gameObject.destroyed; } }

		// What the printed screen shows of this component, or null for nothing.
		internal virtual string Drawn { get { return null; } }

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponentsInChildren<T> ()
		{
			return gameObject.Tree ().SelectMany (o => o.components).OfType<T> ().ToArray ();
		}
	}

	/// <summary>
	/// Position without rotation or scale: a child's position is its parent's plus its own local one.
	/// </summary>
	public class Transform : Component {

		internal readonly List<Transform> children = new List<Transform> ();
		internal Transform parent;

		public Vector3 localPosition;
		public Vector3 localEulerAngles;

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void SetParent (Transform newParent)
		{
			Vector3 world = position;
			newParent.children.Add (this);
			parent = newParent;
			position = world;
		}
	}

	public class MonoBehaviour : Component {

		internal bool started;

		/// <summary>
		/// Runs the first step at once. An inactive object starts no coroutine, as in Unity.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy) {
				return null;
			}
			var coroutine = new Coroutine { owner = this, routine = routine };
			Player.coroutines.Add (coroutine);
			coroutine.Step ();
			return coroutine;
		}

		// Stops that running enumerator only, so a new one stops nothing.
		public void StopCoroutine (IEnumerator routine)
		{
			Player.StopCoroutines (c => c.routine == routine);
		}

		public void StopCoroutine (Coroutine coroutine)
		{
			coroutine.done = true;
		}

		public void StopAllCoroutines ()
		{
			Player.StopCoroutines (c => ReferenceEquals (c.owner, this));
		}

		public void Invoke (string methodName, float time)
		{
			Player.invokes.Add ((this, methodName, Player.time + time));
		}
	}

	public class ScriptableObject : Object {
	}

	public sealed class Coroutine {

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		int yieldFrame;
		double wakeTime;
		Coroutine awaited;

		// null waits for the next frame, WaitForSeconds for its game time, a Coroutine for its end.
		internal bool Due { get { return Player.frame > yieldFrame && (awaited != null ? awaited.done : Player.time >= wakeTime - 1e-6); } }

		internal void Step ()
		{
			if (!routine.MoveNext ()) {
				done = true;
			}
			if (done) {
				return;
			}
			yieldFrame = Player.frame;
			awaited = routine.Current as Coroutine;
			wakeTime = routine.Current is WaitForSeconds wait ? Player.time + wait.seconds : 0;
		}
	}

	public sealed class WaitForSeconds {

		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}
}
