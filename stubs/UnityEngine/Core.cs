// Stand-in for the Unity 4.6 engine (UnityEngine): objects, components and the scene they live in.
// It draws nothing; it keeps the state a renderer would show. Written from the game's scripts, not from Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string object_name = string.Empty;

		public virtual string name { get { return object_name; } set { object_name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool a_null = ReferenceEquals(a, null) || a.destroyed;
			bool b_null = ReferenceEquals(b, null) || b.destroyed;
			if (a_null || b_null) return a_null && b_null;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other == null) return destroyed;
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !obj.destroyed) Scene.destroy_queue.Add(obj);
		}

		/// <summary>
		/// The delay t is ignored, so the object goes at the end of this frame, whereas Unity waits
		/// t seconds.
		/// </summary>
		public static void Destroy(Object obj, float t) { Destroy(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dont_destroy = true;
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			// Unity can clone any Object, including a lone component or asset; here anything other
			// than a GameObject throws.
			if (go == null) throw new ArgumentException("Instantiate: only GameObjects are cloned here");
			return Scene.Clone(go);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = (GameObject)Instantiate(original);
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active_self = true;
		internal bool in_scene;
		internal bool dont_destroy;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			in_scene = !Scene.building_prefab;
			if (in_scene) Scene.objects.Add(this);
			AddComponent(typeof(Transform));
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active_self; } }
		public bool activeInHierarchy
		{
			get { return active_self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active_self = value;
			if (value) Scene.AwakeHierarchy(this);
		}

		public void SetActiveRecursively(bool value)
		{
			foreach (Transform t in transform.Self_and_descendants()) t.gameObject.active_self = value;
			if (value) Scene.AwakeHierarchy(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in req.types)
					if (needed != null && Find_component(needed) == null) AddComponent(needed);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.game_object = this;
			components.Add(c);
			Scene.AwakeIfLive(c);
			return c;
		}

		internal Component Find_component(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>The component of that type; a missing concrete one is added, as the asset would have had it.</summary>
		public Component GetComponent(Type type)
		{
			Component c = Find_component(type);
			if (c != null || destroyed) return c;
			// Unity returns null for any component the object lacks; here a Renderer request adds
			// a SpriteRenderer, and the types below are the only ones left null.
			if (type == typeof(Renderer)) return AddComponent(typeof(SpriteRenderer));
			if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
				|| type == typeof(Collider2D)) return null;
			return AddComponent(type);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return transform.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool include_inactive) where T : Component { return transform.GetComponentsInChildren<T>(include_inactive); }

		public void SendMessage(string method_name) { Scene.Send(this, method_name, null, false, true); }
		public void SendMessage(string method_name, object value) { Scene.Send(this, method_name, value, true, true); }
		public void SendMessage(string method_name, object value, SendMessageOptions options)
		{
			Scene.Send(this, method_name, value, true, options == SendMessageOptions.RequireReceiver);
		}

		/// <summary>An active object of that name (or path "A/B") in the scene.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.gameObject.name == parts[i];
				}
				if (match) return go;
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider2D collider2D { get { return Find_component(typeof(Collider2D)) as Collider2D; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject game_object;

		public GameObject gameObject { get { return game_object; } }
		public Transform transform { get { return game_object.transform; } }
		public override string name { get { return game_object.name; } set { game_object.name = value; } }

		public Component GetComponent(Type type) { return game_object.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return game_object.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return game_object.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return transform.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool include_inactive) where T : Component { return transform.GetComponentsInChildren<T>(include_inactive); }

		public void SendMessage(string method_name) { game_object.SendMessage(method_name); }
		public void SendMessage(string method_name, object value) { game_object.SendMessage(method_name, value); }

		public Renderer renderer { get { return game_object.renderer; } }
		public ParticleSystem particleSystem { get { return game_object.particleSystem; } }
		public AudioSource audio { get { return game_object.audio; } }
		public Camera camera { get { return game_object.camera; } }
		public Collider2D collider2D { get { return game_object.collider2D; } }
		public Animation animation { get { return game_object.animation; } }

		/// <summary>Engine components (Animator) advance here once a frame.</summary>
		internal virtual void Tick() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Scene.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string method_name) { return StartCoroutine(method_name, null); }

		public Coroutine StartCoroutine(string method_name, object value)
		{
			MethodInfo m = Scene.FindMethods(GetType(), method_name).FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1))
				?? Scene.FindMethods(GetType(), method_name).First();
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return Scene.StartCoroutine(this, (IEnumerator)m.Invoke(this, args));
		}

		public void StopAllCoroutines() { Scene.coroutines.RemoveAll(c => c.owner == this); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal float resume_time;
		internal bool done;
	}

	public class Transform : Component, IEnumerable
	{
		Transform parent_tf;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parent_tf; }
			set
			{
				Vector3 world = position;
				Quaternion world_rotation = rotation;
				if (parent_tf != null) parent_tf.children.Remove(this);
				parent_tf = value;
				if (value != null) value.children.Add(this);
				position = world;
				rotation = world_rotation;
			}
		}

		internal void Attach(Transform new_parent)
		{
			parent_tf = new_parent;
			if (new_parent != null) new_parent.children.Add(this);
		}

		public Transform root { get { return parent_tf == null ? this : parent_tf.root; } }

		public Vector3 lossyScale
		{
			get { return parent_tf == null ? localScale : Vector3.Scale(parent_tf.lossyScale, localScale); }
		}

		public Quaternion rotation
		{
			get { return parent_tf == null ? localRotation : parent_tf.rotation * localRotation; }
			set { localRotation = parent_tf == null ? value : Quaternion.Inverse(parent_tf.rotation) * value; }
		}

		public Vector3 position
		{
			get { return parent_tf == null ? localPosition : parent_tf.TransformPoint(localPosition); }
			set { localPosition = parent_tf == null ? value : parent_tf.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 local) { return position + rotation * Vector3.Scale(lossyScale, local); }

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (world - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 euler) { Rotate(euler.x, euler.y, euler.z); }

		public int childCount { get { return children.Count(c => !c.destroyed); } }
		public Transform GetChild(int index) { return children.Where(c => !c.destroyed).ElementAt(index); }

		/// <summary>The child at that path; a missing one is made blank, as the prefab would have held it.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => !c.destroyed && c.gameObject.name == part);
				// Unity returns null for a missing child; here a blank one is made, with
				// building_prefab set from its parent's in_scene, so the blank joins the scene
				// list only when the parent is in the scene, and the old flag is then restored.
				if (next == null)
				{
					bool building = Scene.building_prefab;
					Scene.building_prefab = !t.gameObject.in_scene;
					GameObject blank = new GameObject(part);
					Scene.building_prefab = building;
					blank.transform.Attach(t);
					next = blank.transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		public IEnumerator GetEnumerator() { return children.Where(c => !c.destroyed).ToList().GetEnumerator(); }

		internal IEnumerable<Transform> Self_and_descendants()
		{
			yield return this;
			foreach (Transform c in children.ToArray())
				foreach (Transform d in c.Self_and_descendants()) yield return d;
		}

		public new T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public new T[] GetComponentsInChildren<T>(bool include_inactive) where T : Component
		{
			List<T> found = new List<T>();
			foreach (Transform t in Self_and_descendants())
			{
				if (t.destroyed || (!include_inactive && !t.gameObject.activeInHierarchy && t.gameObject.in_scene)) continue;
				found.AddRange(t.gameObject.GetComponents<T>());
			}
			return found.ToArray();
		}

		public new T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type[] types;
		public RequireComponent(Type type) { types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
