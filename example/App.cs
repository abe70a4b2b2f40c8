// The host's part: the native app and game-server stand-in, touch gestures, and the frame loop that drives the game.
// The app store stand-in never pays: continue_billing stays false unless a test sets it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Example
{
	public class App
	{
		public const float FRAME = 1f / 30f;
		public const float SETTLE = 4f;

		/// <summary>Battles the server sends after a "win" post.</summary>
		readonly Queue<string> next_battles = new Queue<string>();
		/// <summary>Every request to the native app: (method, value).</summary>
		public readonly List<KeyValuePair<string, string>> requests = new List<KeyValuePair<string, string>>();
		public readonly List<string> posts = new List<string>();
		string answer;
		bool answer_ready;
		int printed;
		public Action<string> output = Console.WriteLine;

		/// <summary>A fresh process: the world, NativePlugin and the scripts' static state.</summary>
		public App()
		{
			Host.Reset();
			Host.echo = false;
			JsonBattleData.background = null;
			JsonBattleData.json_data = null;
			Constants.touch_ok_flg = false;
			GameController.currentNumber = 0;
			Controller.isContinueAfter = false;
			WebViewController.game_start_init = false;
			typeof(WebViewSEController).GetField("init_flag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			Scenes.Register();
			new GameObject("NativePlugin").AddComponent<NativePlugin>();
			NativePlugin.instance.tutorial_num = 0;
			NativePlugin.on_call_native -= OnCallNative;
			NativePlugin.on_call_native += OnCallNative;
		}

		public void Battle(string json, params string[] next)
		{
			foreach (string n in next) next_battles.Enqueue(n);
			NativePlugin.instance.battle_json = json;
			Host.LoadLevel(2);
		}

		public void Tutorial(int number, string json)
		{
			NativePlugin.instance.tutorial_num = number;
			NativePlugin.instance.battle_json = json;
			Host.LoadLevel(1);
		}

		public void Home() { Host.LoadLevel(0); }

		void OnCallNative(string method, string value)
		{
			requests.Add(new KeyValuePair<string, string>(method, value));
			if (method != "SetJsonData")
			{
				output("[native] " + method + " " + value);
				return;
			}
			posts.Add(value);
			string action = (string)JsonMapper.ToObject(value)["battle"]["action_type"];
			answer = action == "win" && next_battles.Count > 0 ? next_battles.Dequeue() : value;
			answer_ready = false;
		}

		/// <summary>One frame; the server's answer to a post reaches the game one frame later.</summary>
		public void Step()
		{
			Host.Step(FRAME);
			if (answer != null)
			{
				if (answer_ready)
				{
					NativePlugin.instance.battle_json = answer;
					NativePlugin.instance.json_flag = true;
					answer = null;
				}
				else answer_ready = true;
			}
		}

		public void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += FRAME) Step();
		}

		void Touch(Vector2 position, TouchPhase phase)
		{
			Host.SetTouches(new UnityEngine.Touch(position, phase, 0));
			Step();
			Host.SetTouches();
		}

		void Hold(Vector2 position, float seconds)
		{
			Touch(position, TouchPhase.Began);
			for (float t = 0; t < seconds; t += FRAME) Touch(position, TouchPhase.Stationary);
		}

		/// <summary>Where a named object is on the screen: EnemyN is its EnemyBody, SabaoN its CharaBubble.</summary>
		public static Vector2 ScreenOf(string name)
		{
			GameObject go = name.StartsWith("Enemy") ? GameObject.Find(name + "/EnemyBody")
				: name.StartsWith("Sabao") ? GameObject.Find(name + "/CharaBubble")
				: GameObject.Find(name);
			if (go == null) throw new ArgumentException("no " + name + " on the screen");
			return Camera.main.WorldToScreenPoint(go.transform.position);
		}

		/// <summary>The top card: the tutorial keeps it in TutrialController.currentNumber only.</summary>
		static int Current()
		{
			return Application.loadedLevel == 1 ? TutrialController.currentNumber : (int)JsonBattleData.json_data["battle"]["current_number"];
		}

		static Vector2 TopCard()
		{
			if (JsonBattleData.json_data == null) throw new ArgumentException("no card on the screen");
			return ScreenOf("Card" + Current() + "/CardFront");
		}

		/// <summary>One gesture line: up, down, right, hold, tap NAME, press NAME, touch, wait SECONDS; home: se N, bgm N, fadeout.
		/// A line that names nothing on the screen, or is not a gesture, throws ArgumentException.</summary>
		public void Gesture(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return;
			float number = 0;
			bool numeric = words.Length > 1 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number);
			if ((words[0] == "wait" || words[0] == "se" || words[0] == "bgm") && !numeric) throw new ArgumentException(words[0] + " needs a number");
			if ((words[0] == "tap" || words[0] == "press") && words.Length < 2) throw new ArgumentException(words[0] + " needs a name");
			switch (words[0])
			{
				case "up":
				case "down":
				case "right":
					Vector2 start = TopCard();
					Vector2 end = start + (words[0] == "up" ? new Vector2(0, 150) : words[0] == "down" ? new Vector2(0, -150) : new Vector2(150, 0));
					Touch(start, TouchPhase.Began);
					Touch(start, TouchPhase.Moved);
					Touch(end, TouchPhase.Ended);
					break;
				case "hold":
					Vector2 card = TopCard();
					Hold(card, 1f);
					Touch(card, TouchPhase.Ended);
					break;
				case "tap":
					Vector2 at = ScreenOf(words[1]);
					Touch(at, TouchPhase.Began);
					Touch(at, TouchPhase.Ended);
					break;
				case "press":
					Vector2 pressed = ScreenOf(words[1]);
					Hold(pressed, 1f);
					output("[skill card] " + SkillCardText());
					Touch(pressed, TouchPhase.Ended);
					break;
				case "touch":
					Touch(new Vector2(10, 950), TouchPhase.Began);
					Touch(new Vector2(10, 950), TouchPhase.Ended);
					break;
				case "wait":
					Run(number);
					return;
				case "se": NativePlugin.instance.se_id = (int)number; break;
				case "bgm":
					NativePlugin.instance.bgm_id = (int)number;
					NativePlugin.instance.bgm_init = true;
					break;
				case "fadeout": NativePlugin.instance.se_fadeout = true; break;
				default: throw new ArgumentException("unknown gesture: " + line);
			}
			Run(SETTLE);
		}

		/// <summary>The skill card's text while the finger is down.</summary>
		public static string SkillCardText()
		{
			GameObject card = GameObject.Find("ModalSkill");
			if (card == null) return "(closed)";
			return string.Join(" ", new[] { "MemberNameText", "SkillNameText", "SkillDetailText", "HowManyText" }
				.Select(n => card.transform.Find(n).GetComponent<GUIText>().text.Replace("\n", " ")));
		}

		/// <summary>The game's log since the last call.</summary>
		public IEnumerable<string> NewLog()
		{
			List<string> lines = Host.log.Skip(printed).ToList();
			printed = Host.log.Count;
			return lines;
		}

		/// <summary>The number shown by the digit sprites path/0 (ones), path/1, …, put after label; empty when none shows.</summary>
		static string Shown(string label, string path)
		{
			string number = "";
			for (int i = 0; i < 5; i++)
			{
				GameObject digit = GameObject.Find(path + "/" + i);
				SpriteRenderer r = digit == null ? null : digit.GetComponent<SpriteRenderer>();
				if (r != null && r.enabled && r.sprite != null) number = r.sprite.name.Substring(r.sprite.name.Length - 1) + number;
			}
			return number.Length == 0 ? "" : label + number;
		}

		static string Text(GameObject modal, string name)
		{
			return string.Join(" ", modal.transform.Find(name).GetComponent<GUIText>().text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>One line read from JsonBattleData.json_data (battle levels) or the AudioSource (home),
		/// with the colosseum's numbers and the open modal as the screen shows them.</summary>
		public static string StateLine()
		{
			if (Application.loadedLevel == 0)
			{
				GameObject home = GameObject.Find("WebView");
				if (home == null) return "[state] home";
				AudioSource a = home.GetComponent<AudioSource>();
				return "[state] home bgm " + (a.clip == null ? "none" : a.clip.name) + (a.loop ? " loop" : "") + (a.isPlaying ? " playing" : " stopped")
					+ " volume " + a.volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
					+ " se " + string.Join(",", a.oneShots.Select(c => c.name));
			}
			JsonData d = JsonBattleData.json_data;
			if (d == null || GameObject.Find("Loading") != null) return "[state] loading";
			int current = Current();
			GameObject record = GameObject.Find("EventNewRecordImage"), modal = GameObject.Find("ModalParent/ModalSmall");
			string enemies = string.Join(" ", Enumerable.Range(1, JsonBattleData.enemyLength)
				.Select(i => (int)d["enemy"]["character"]["" + i]["hitpoint"] + "/" + (int)d["enemy"]["character"]["" + i]["max_hitpoint"]));
			return "[state] card " + current + "/13 (" + (int)d["card"]["card_number"][current - 1] + " " + (string)d["card"]["card_attribute"][current - 1] + ")"
				+ " combo " + (int)d["battle"]["combo"]
				+ " team " + (int)d["team"]["status"]["total_hitpoint"] + "/" + (int)d["team"]["status"]["max_total_hitpoint"]
				+ " enemies " + enemies
				+ " money " + (int)d["battle"]["money"] + " treasure " + (int)d["battle"]["treasure_count"]
				+ (Application.loadedLevel == 1 && GameObject.Find("GameController/TutrialPopUp").renderer.enabled
					? " pop-up " + GameObject.Find("GameController/TutrialPopUp").GetComponent<SpriteRenderer>().sprite.name : "")
				+ Shown(" score ", "ColosseumScoreBoard") + Shown(" charm ", "MagicianSkill/MagicianSkillIcon") + Shown(" perfect point ", "EventPerfectImage")
				+ (record != null && record.renderer.enabled ? " NEW RECORD" : "")
				+ (modal == null ? "" : " modal " + Text(modal, "TitleText") + " " + Text(modal, "MainText"));
		}

		public void Print()
		{
			foreach (string l in NewLog()) output(l);
			output(StateLine());
		}
	}
}
