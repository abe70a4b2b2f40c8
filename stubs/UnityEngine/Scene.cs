// Stand-in for the Unity 4.6 engine: the scene, the frame loop, messages, coroutines, cloning and level loading.
// The host (example/, tests/) drives it through Host. Written from the game's scripts, not from Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>What the host program calls: levels, prefabs, touches and the frame loop.</summary>
	public static class Host
	{
		/// <summary>Each line the game logged (Debug.Log / LogError), in order.</summary>
		public static readonly List<string> log = new List<string>();
		/// <summary>Echo log lines to standard output.</summary>
		public static bool echo = true;
		/// <summary>Exceptions thrown by scripts (Unity logs them and goes on).</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		/// <summary>A fresh world, as a new process would have it.</summary>
		public static void Reset()
		{
			Scene.objects.Clear();
			Scene.destroy_queue.Clear();
			Scene.coroutines.Clear();
			Scene.levels.Clear();
			Scene.prefabs.Clear();
			Scene.pending_level = -1;
			Scene.loaded_level = -1;
			Time.deltaTime = 0;
			Time.time = 0;
			Time.frameCount = 0;
			Input.touches = new Touch[0];
			PlayerPrefs.DeleteAll();
			// The seed is fixed at 0 here, so every reset gives the same random sequence, whereas
			// Unity seeds its generator differently each time the player starts.
			Random.seed = 0;
			log.Clear();
			errors.Clear();
		}

		public static void RegisterLevel(int index, Action build) { Scene.levels[index] = build; }

		/// <summary>A prefab the asset folder would hold at that Resources path, made by build outside the scene.</summary>
		public static GameObject RegisterPrefab(string path, Action<GameObject> build)
		{
			bool building = Scene.building_prefab;
			Scene.building_prefab = true;
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			build?.Invoke(go);
			Scene.building_prefab = building;
			Scene.prefabs[path] = go;
			return go;
		}

		/// <summary>Builds level n now (before the first frame).</summary>
		public static void LoadLevel(int index) { Scene.LoadLevel(index); }

		/// <summary>The touches for the coming frame.</summary>
		public static void SetTouches(params Touch[] touches) { Input.touches = touches; }

		/// <summary>One frame of dt seconds.</summary>
		public static void Step(float dt) { Scene.Step(dt); }

		public static IEnumerable<GameObject> Objects { get { return Scene.objects.Where(o => !o.destroyed); } }
	}

	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroy_queue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static bool building_prefab;
		internal static int pending_level = -1, loaded_level = -1;
		static int defer_awake;
		static readonly List<Component> deferred = new List<Component>();

		const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static IEnumerable<MethodInfo> FindMethods(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(ALL | BindingFlags.DeclaredOnly))
					if (m.Name == name) yield return m;
		}

		static bool Live(Component c)
		{
			return !c.destroyed && c.game_object.in_scene && c.game_object.activeInHierarchy;
		}

		internal static void AwakeIfLive(Component c)
		{
			if (defer_awake > 0) { deferred.Add(c); return; }
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || !Live(c)) return;
			mb.awoken = true;
			Call(mb, "Awake");
		}

		internal static void AwakeHierarchy(GameObject go)
		{
			foreach (Transform t in go.transform.Self_and_descendants())
				foreach (Component c in t.gameObject.components.ToArray()) AwakeIfLive(c);
		}

		static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethods(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, null);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex) { Report(ex.InnerException); }
		}

		internal static void Report(Exception ex)
		{
			Host.errors.Add(ex);
			Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
		}

		/// <summary>SendMessage: every MonoBehaviour of the object that has the method.</summary>
		internal static void Send(GameObject go, string name, object value, bool has_value, bool require)
		{
			if (go == null || !go.in_scene || !go.activeInHierarchy) return;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				List<MethodInfo> methods = FindMethods(c.GetType(), name).ToList();
				MethodInfo m = null;
				if (has_value)
					m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && Accepts(x.GetParameters()[0].ParameterType, value));
				if (m == null) m = methods.FirstOrDefault(x => x.GetParameters().Length == 0);
				if (m == null) continue;
				received = true;
				try
				{
					object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
					if (r is IEnumerator e) StartCoroutine((MonoBehaviour)c, e);
				}
				catch (TargetInvocationException ex) { Report(ex.InnerException); }
			}
			if (!received && require) Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		static bool Accepts(Type type, object value)
		{
			if (value == null) return !type.IsValueType;
			return type.IsInstanceOfType(value);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		/// <summary>Runs the coroutine up to its next yield.</summary>
		static void Advance(Coroutine co)
		{
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Report(ex); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waiting = y;
				if (y is WaitForSeconds w) co.resume_time = Time.time + w.seconds;
				return;
			}
			co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			object y = co.waiting;
			if (y is WaitForSeconds) return Time.time >= co.resume_time - 1e-5f;
			if (y is WWW www) return www.isDone;
			if (y is Coroutine other) return other.done;
			return true;
		}

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			defer_awake++;
			GameObject copy;
			try
			{
				copy = Copy(original, null, map);
				copy.name = original.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Value is Component c && !(c is Transform)) Copy_fields(pair.Key, c, map);
			}
			finally { defer_awake--; }
			if (defer_awake == 0) Flush_awake();
			return copy;
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			map[src] = go;
			go.active_self = src.active_self;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			t.Attach(parent);
			map[src.transform] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.game_object = go;
				go.components.Add(n);
				map[c] = n;
				deferred.Add(n);
			}
			foreach (Transform child in src.transform.children.ToArray())
				if (!child.destroyed) Copy(child.gameObject, t, map);
			return go;
		}

		static void Copy_fields(Object src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type type = src.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(ALL | BindingFlags.DeclaredOnly))
				{
					// All instance fields down to Component are copied, private ones included,
					// unless they are NonSerialized or readonly. Unity's Instantiate copies only
					// serialized fields (public ones, or those marked SerializeField), so a
					// private unmarked field in a Unity clone keeps its initial value instead.
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
					object v = f.GetValue(src);
					if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
					f.SetValue(dst, v);
				}
		}

		static void Flush_awake()
		{
			Component[] list = deferred.ToArray();
			deferred.Clear();
			foreach (Component c in list) AwakeIfLive(c);
		}

		internal static void LoadLevel(int index)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.transform.root.gameObject.dont_destroy) Kill(go);
			objects.RemoveAll(o => o.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			loaded_level = index;
			defer_awake++;
			try { if (levels.TryGetValue(index, out Action build)) build(); }
			finally { defer_awake--; }
			Flush_awake();
		}

		static void Kill(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.Self_and_descendants().Reverse())
				{
					t.gameObject.destroyed = true;
					foreach (Component c in t.gameObject.components) c.destroyed = true;
				}
				Transform p = go.transform.parent;
				if (p != null) p.children.Remove(go.transform);
			}
			else if (obj is Transform tf) Kill(tf.gameObject);
			else if (obj is Component c)
			{
				c.destroyed = true;
				c.game_object.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) list.Add(mb);
			}
			return list;
		}

		internal static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && Live(mb) && mb.enabled)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			// FixedUpdate runs exactly once per Step, with the frame's dt. Unity runs it on its
			// own fixed timestep, which can be zero or several times per rendered frame.
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb) && mb.enabled) Call(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb) && mb.enabled) Call(mb, "Update");
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (!(c is Behaviour b) || b.enabled) c.Tick();
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed) { co.done = true; continue; }
				// A coroutine whose object is inactive is only skipped here, and it resumes when
				// the object becomes active again. In Unity, deactivating the GameObject stops its
				// coroutines for good.
				if (!co.owner.game_object.activeInHierarchy || !Ready(co)) continue;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
			while (destroy_queue.Count > 0)
			{
				Object[] list = destroy_queue.ToArray();
				destroy_queue.Clear();
				foreach (Object o in list) Kill(o);
			}
			objects.RemoveAll(o => o.destroyed);
			if (pending_level >= 0)
			{
				int level = pending_level;
				pending_level = -1;
				LoadLevel(level);
			}
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
