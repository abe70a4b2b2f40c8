// Stand-in for the Unity 4.6 engine: the built-in components and assets, holding the state they would show or play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100;

		public Sprite() { }
		public Sprite(string name) { this.name = name; }

		/// <summary>
		/// Bounds here are always centred on the origin, whatever the pivot, whereas Unity shifts
		/// the centre by the sprite's pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixels_per_unit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixels_per_unit };
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		Material own_material;

		public Material material
		{
			get { return own_material ?? (own_material = new Material()); }
			set { own_material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>Keeps what it plays: the looping clip, its volume, and every one-shot.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		bool playing;
		[NonSerialized] List<AudioClip> shots;

		/// <summary>
		/// Stays true from Play until Stop, whereas Unity's turns false by itself when a
		/// non-looping clip finishes.
		/// </summary>
		public bool isPlaying { get { return playing && clip != null; } }
		public List<AudioClip> oneShots { get { return shots ?? (shots = new List<AudioClip>()); } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip one_shot) { oneShots.Add(one_shot); }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		/// <summary>
		/// with_children is ignored here; Unity also plays the child systems.
		/// </summary>
		public void Play(bool with_children) { Play(); }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// with_children is ignored here; Unity also stops the child systems.
		/// </summary>
		public void Stop(bool with_children) { Stop(); }
	}

	/// <summary>Legacy animation: keeps whether it was played.</summary>
	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state != null && (name == state || name == "Base Layer." + state); }
	}

	/// <summary>
	/// The controller asset is missing, so the host may give an entry state (a played state returns to it
	/// after state_time, the clip's length) and clip events (when a bool turns true, a message is sent to the object 0.5 s later).
	/// </summary>
	public class Animator : Behaviour
	{
		public const float STATE_TIME = 0.5f;
		public float state_time = STATE_TIME;
		public string entry_state;
		public Dictionary<string, string> bool_events = new Dictionary<string, string>();
		string state;
		float state_timer;
		[NonSerialized] Dictionary<string, bool> bools;
		[NonSerialized] List<KeyValuePair<float, string>> pending;

		Dictionary<string, bool> Bools { get { return bools ?? (bools = new Dictionary<string, bool>()); } }
		List<KeyValuePair<float, string>> Pending { get { return pending ?? (pending = new List<KeyValuePair<float, string>>()); } }

		public void Play(string state_name)
		{
			state = state_name;
			state_timer = state_time;
		}

		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			Bools[name] = value;
			if (value && !was && bool_events.TryGetValue(name, out string message))
				Pending.Add(new KeyValuePair<float, string>(STATE_TIME, message));
		}

		public bool GetBool(string name) { return Bools.TryGetValue(name, out bool v) && v; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { state = state ?? entry_state };
		}

		internal override void Tick()
		{
			if (state != null && state != entry_state && entry_state != null)
			{
				state_timer -= Time.deltaTime;
				if (state_timer <= 0) state = entry_state;
			}
			for (int i = Pending.Count - 1; i >= 0; i--)
			{
				float left = Pending[i].Key - Time.deltaTime;
				string message = Pending[i].Value;
				if (left > 0) { Pending[i] = new KeyValuePair<float, string>(left, message); continue; }
				Pending.RemoveAt(i);
				gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
