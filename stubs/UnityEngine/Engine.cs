// Stand-in for the Unity 4.6 engine: time, input, screen, camera, 2D physics, log, application, prefs, assets, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
		public Touch(Vector2 position, TouchPhase phase, int fingerId = 0) { this.position = position; this.phase = phase; this.fingerId = fingerId; }
	}

	public static class Input
	{
		internal static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 640 by 960 here, whereas Unity reports the real window or display size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
	}

	/// <summary>Orthographic, 100 pixels a world unit, the screen centre at the camera's x and y.</summary>
	public class Camera : Behaviour
	{
		public const float PIXELS_PER_UNIT = 100f;
		public bool orthographic = true;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				// Unity picks the first enabled camera tagged MainCamera; here any enabled camera
				// on an active scene object counts, the first in creation order.
				foreach (GameObject go in Scene.objects)
				{
					if (go.destroyed || !go.activeInHierarchy) continue;
					Camera c = go.Find_component(typeof(Camera)) as Camera;
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / PIXELS_PER_UNIT, c.y + (p.y - Screen.height / 2f) / PIXELS_PER_UNIT, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * PIXELS_PER_UNIT + Screen.width / 2f, (p.y - c.y) * PIXELS_PER_UNIT + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public static class Physics2D
	{
		/// <summary>The enabled box under the point; where several overlap, the one nearest the camera.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			BoxCollider2D best = null;
			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					BoxCollider2D box = c as BoxCollider2D;
					if (box == null || box.destroyed || !box.enabled) continue;
					Vector3 pos = go.transform.position;
					Vector3 s = go.transform.lossyScale;
					// Only BoxCollider2D boxes are tested, with rotation and any offset ignored,
					// unlike Unity, which tests every 2D collider shape.
					float hw = Math.Abs(box.size.x * s.x) / 2, hh = Math.Abs(box.size.y * s.y) / 2;
					if (Math.Abs(point.x - pos.x) > hw || Math.Abs(point.y - pos.y) > hh) continue;
					if (best == null || pos.z < best.transform.position.z) best = box;
				}
			}
			return best;
		}
	}

	public static class Debug
	{
		static void Write(string line)
		{
			Host.log.Add(line);
			if (Host.echo) Console.WriteLine(line);
		}

		public static void Log(object message) { Write(message + string.Empty); }
		public static void LogWarning(object message) { Write(message + string.Empty); }
		public static void LogError(object message) { Write("ERROR " + message); }
	}

	public static class Application
	{
		public static int loadedLevel { get { return Scene.loaded_level; } }

		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadLevel(int index) { Scene.pending_level = index; }

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetTempPath(), "unity-cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	/// <summary>Kept in memory.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static void SetString(string key, string value) { values[key] = value; }
		public static string GetString(string key, string default_value = "") { return values.TryGetValue(key, out string v) ? v : default_value; }
		public static void DeleteAll() { values.Clear(); }
	}

	/// <summary>The prefab the host registered for a path, else a blank one named after the path's last part.</summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			if (Scene.prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
			// Unity returns null when no asset exists at the path; here a blank prefab is made
			// instead.
			return Host.RegisterPrefab(path, null);
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	/// <summary>file:// (absolute, or relative to the working directory) and http(s)://.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<byte[]> download;
		string failure;
		byte[] data;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				try { data = File.ReadAllBytes(url.Substring("file://".Length)); }
				catch (Exception ex) { failure = "Couldn't open file " + url + ": " + ex.Message; }
			}
			else if (url.StartsWith("http://") || url.StartsWith("https://"))
				download = client.GetByteArrayAsync(url);
			else failure = "unsupported URL " + url;
		}

		public string url { get; private set; }

		public bool isDone { get { return download == null || download.IsCompleted; } }

		public string error
		{
			get
			{
				if (download != null && download.IsCompleted && download.Exception != null) return download.Exception.InnerException.Message;
				return failure;
			}
		}

		public byte[] bytes { get { return data ?? (download != null && download.IsCompletedSuccessfully ? download.Result : null); } }
		public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }

		/// <summary>A blank placeholder: nothing is decoded.</summary>
		public Texture2D texture { get { return new Texture2D(640, 960); } }
	}
}
