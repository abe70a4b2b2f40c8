// Replacement for the iTween tween library, written from the game's calls to it (not from iTween's source).
// Each tween is a component on its target, advanced in Update by Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic,
		easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, Scale, Rotate, Color, Shake }

	Kind kind;
	Hashtable args;
	float delay, duration, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	bool local, children = true, begun, finished, reverse;
	public string tween_name;
	Vector3[] points;
	Vector3 shake_start;
	Color[] colors_from, colors_to;
	Renderer[] renderers;
	/// <summary>
	/// Shake offsets come from a generator seeded with 1, so each shake tween repeats the same
	/// sequence of offsets, whereas iTween draws them from Unity's Random.
	/// </summary>
	readonly System.Random shake_random = new System.Random(1);

	public static Hashtable Hash(params object[] pairs)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2) table[pairs[i]] = pairs[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, "to", args); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.Move, "by", args); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, Kind.Move, "from", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, "to", args); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Kind.Scale, "from", args); }
	public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, Kind.Scale, "by", args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, "to", args); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, "to", args); }
	public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, Kind.Color, "from", args); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, "to", args); }
	public static void FadeFrom(GameObject target, Hashtable args) { Launch(target, Kind.Color, "from", args); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.Shake, "by", args); }

	/// <summary>Starts nothing.</summary>
	public static void Init(GameObject target) { }

	/// <summary>Running tweens on the object.</summary>
	public static int Count(GameObject target)
	{
		return target == null ? 0 : target.GetComponents<iTween>().Count(t => !t.finished);
	}

	public static void Stop()
	{
		foreach (GameObject go in Host.Objects.ToArray()) Stop(go);
	}

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	public static void Stop(GameObject target, bool include_children)
	{
		if (target == null) return;
		if (!include_children) { Stop(target); return; }
		foreach (iTween t in target.GetComponentsInChildren<iTween>(true)) t.Dispose();
	}

	void Dispose()
	{
		finished = true;
		Destroy(this);
	}

	static float Number(object value)
	{
		return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	static void Launch(GameObject target, Kind kind, string method, Hashtable args)
	{
		if (target == null) return;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.args["method"] = method;
		if (args.Contains("delay")) t.delay = Number(args["delay"]);
		// Only time sets the duration. The speed key, which iTween accepts in place of time, is
		// ignored in this stub, so such a tween keeps the default of one second.
		if (args.Contains("time")) t.duration = Number(args["time"]);
		else t.duration = 1f;
		if (args.Contains("easetype")) t.ease = args["easetype"] is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString());
		if (args.Contains("looptype"))
			t.loop = args["looptype"] is LoopType l ? l : (LoopType)Enum.Parse(typeof(LoopType), args["looptype"].ToString(), true);
		if (args.Contains("islocal")) t.local = (bool)args["islocal"];
		if (args.Contains("includechildren")) t.children = (bool)args["includechildren"];
		if (args.Contains("name")) t.tween_name = (string)args["name"];
		if (method == "from") t.Begin();
		if (t.delay <= 0 && t.duration <= 0) t.Run(0);
	}

	void Update()
	{
		if (finished) return;
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			if (delay > 0) return;
		}
		Run(Time.deltaTime);
	}

	void Run(float dt)
	{
		if (!begun) Begin();
		elapsed += dt;
		if (duration <= 0 || elapsed >= duration)
		{
			if (loop == LoopType.none) { Apply(1); Complete(); return; }
			elapsed = duration <= 0 ? 0 : elapsed % duration;
			if (loop == LoopType.pingPong) reverse = !reverse;
		}
		float p = duration <= 0 ? 1 : elapsed / duration;
		Apply(reverse ? 1 - p : p);
	}

	Vector3 Current
	{
		get
		{
			if (kind == Kind.Scale) return transform.localScale;
			if (kind == Kind.Rotate) return local ? transform.localEulerAngles : transform.eulerAngles;
			return local ? transform.localPosition : transform.position;
		}
		set
		{
			if (kind == Kind.Scale) transform.localScale = value;
			else if (kind == Kind.Rotate)
			{
				if (local) transform.localEulerAngles = value;
				else transform.eulerAngles = value;
			}
			else if (local) transform.localPosition = value;
			else transform.position = value;
		}
	}

	Vector3 Target(Vector3 start, string method)
	{
		string whole = kind == Kind.Scale ? "scale" : kind == Kind.Rotate ? "rotation" : "position";
		Vector3 v = method == "by" ? Vector3.zero : start;
		if (args.Contains(whole) && args[whole] is Vector3 given) v = given;
		if (args.Contains("x")) v.x = Number(args["x"]);
		if (args.Contains("y")) v.y = Number(args["y"]);
		if (args.Contains("z")) v.z = Number(args["z"]);
		if (method == "by" && kind != Kind.Shake) v = start + v;
		if (kind == Kind.Rotate)
			for (int i = 0; i < 3; i++) v = Set(v, i, Get(start, i) + Mathf_DeltaAngle(Get(start, i), Get(v, i)));
		return v;
	}

	static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
	static Vector3 Set(Vector3 v, int i, float f) { if (i == 0) v.x = f; else if (i == 1) v.y = f; else v.z = f; return v; }
	static float Mathf_DeltaAngle(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	void Begin()
	{
		if (begun) return;
		begun = true;
		string method = (string)args["method"];
		if (kind == Kind.Color)
		{
			renderers = (children ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>());
			colors_from = renderers.Select(r => r.material.color).ToArray();
			colors_to = colors_from.Select(c => Target_color(c)).ToArray();
			if (method == "from")
			{
				Color[] swap = colors_from; colors_from = colors_to; colors_to = swap;
				Apply(0);
			}
		}
		else
		{
			Vector3 start = Current;
			if (kind == Kind.Shake) { shake_start = start; points = new[] { Target(start, "by") }; }
			else if (kind == Kind.Move && args.Contains("path"))
			{
				List<Vector3> path = new List<Vector3> { start };
				path.AddRange((Vector3[])args["path"]);
				points = path.ToArray();
			}
			else
			{
				points = new[] { start, Target(start, method) };
				if (method == "from")
				{
					Array.Reverse(points);
					Current = points[0];
				}
			}
		}
		Callback("onstart");
	}

	Color Target_color(Color c)
	{
		if (args.Contains("color")) c = (Color)args["color"];
		if (args.Contains("r")) c.r = Number(args["r"]);
		if (args.Contains("g")) c.g = Number(args["g"]);
		if (args.Contains("b")) c.b = Number(args["b"]);
		if (args.Contains("a")) c.a = Number(args["a"]);
		if (args.Contains("alpha")) c.a = Number(args["alpha"]);
		return c;
	}

	void Apply(float p)
	{
		float e = Ease(ease, p);
		if (kind == Kind.Color)
		{
			for (int i = 0; i < renderers.Length; i++)
			{
				Color a = colors_from[i], b = colors_to[i];
				if (renderers[i] != null)
					renderers[i].material.color = new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
			}
		}
		else if (kind == Kind.Shake)
		{
			Vector3 amount = points[0] * (1 - p);
			Current = p >= 1 ? shake_start : shake_start + new Vector3(
				amount.x * (float)(shake_random.NextDouble() * 2 - 1),
				amount.y * (float)(shake_random.NextDouble() * 2 - 1),
				amount.z * (float)(shake_random.NextDouble() * 2 - 1));
		}
		else
		{
			// A path tween moves along straight segments between its points, with each segment
			// getting an equal share of the eased progress. iTween instead moves along a smooth
			// curve through the points.
			float along = e * (points.Length - 1);
			int i = Math.Min((int)along, points.Length - 2);
			Current = p >= 1 && !reverse ? points[points.Length - 1] : Vector3.Lerp(points[i], points[i + 1], along - i);
		}
	}

	void Complete()
	{
		finished = true;
		Destroy(this);
		Callback("oncomplete");
	}

	void Callback(string key)
	{
		if (!args.Contains(key)) return;
		GameObject target = args.Contains(key + "target") ? (GameObject)args[key + "target"] : gameObject;
		if (target == null) return;
		if (args.Contains(key + "params")) target.SendMessage((string)args[key], args[key + "params"], SendMessageOptions.DontRequireReceiver);
		else target.SendMessage((string)args[key], null, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1 - (1 - t) * (1 - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1 - (float)Math.Pow(1 - t, 3);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: return 1 - (float)Math.Pow(1 - t, 4);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: return 1 - (float)Math.Pow(1 - t, 5);
			case EaseType.easeInOutQuint: return t < 0.5f ? 16 * (float)Math.Pow(t, 5) : 1 - (float)Math.Pow(-2 * t + 2, 5) / 2;
			case EaseType.easeInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
			case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.easeInOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
			case EaseType.easeInExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
			case EaseType.easeOutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
			case EaseType.easeInCirc: return 1 - (float)Math.Sqrt(1 - t * t);
			case EaseType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
			case EaseType.easeInOutCirc: return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - (-2 * t + 2) * (-2 * t + 2)) + 1) / 2;
			case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
			case EaseType.easeOutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (t - 1) * (t - 1);
			case EaseType.easeInOutBack: return t < 0.5f ? Ease(EaseType.easeInBack, 2 * t) / 2 : 0.5f + Ease(EaseType.easeOutBack, 2 * t - 1) / 2;
			case EaseType.easeOutBounce:
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case EaseType.easeInBounce: return 1 - Ease(EaseType.easeOutBounce, 1 - t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1 - Ease(EaseType.easeOutBounce, 1 - 2 * t)) / 2 : (1 + Ease(EaseType.easeOutBounce, 2 * t - 1)) / 2;
			case EaseType.easeInElastic: return t <= 0 || t >= 1 ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * 2 * Math.PI / 3));
			case EaseType.easeOutElastic: return t <= 0 || t >= 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			case EaseType.easeInOutElastic: return t < 0.5f ? Ease(EaseType.easeInElastic, 2 * t) / 2 : 0.5f + Ease(EaseType.easeOutElastic, 2 * t - 1) / 2;
			case EaseType.spring: return (float)((Math.Sin(t * Math.PI * (0.2 + 2.5 * t * t * t)) * Math.Pow(1 - t, 2.2) + t) * (1 + 1.2 * (1 - t)));
			case EaseType.punch: return t >= 1 ? 0 : (float)(Math.Pow(2, -10 * t) * Math.Sin(t * 2 * Math.PI / 0.3));
		}
		return t;
	}
}
