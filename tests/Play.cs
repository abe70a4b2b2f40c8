using System;
using System.IO;
using System.Linq;
using Example;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test data made here, and the game started the way the example starts it.</summary>
public static class Play
{
	/// <summary>
	/// Walks up from the build output to the folder holding Game.sln, so relative paths such as
	/// tests/data/small.json resolve. If no parent has it, dir becomes null and the loop throws a
	/// NullReferenceException.
	/// </summary>
	static Play()
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.sln"))) dir = dir.Parent;
		Directory.SetCurrentDirectory(dir.FullName);
	}

	/// <summary>tests/data/small.json, changed by edit.</summary>
	public static string Battle(Action<JsonData> edit = null)
	{
		JsonData d = JsonMapper.ToObject(File.ReadAllText("tests/data/small.json"));
		edit?.Invoke(d);
		return JsonMapper.ToJson(d);
	}

	/// <summary>The battle loaded into JsonBattleData as the game holds it, for the rule tests.</summary>
	public static JsonData Rules(Action<JsonData> edit = null)
	{
		// JsonBattleData and Controller state is static and outlives a test, so each call reloads
		// it all.
		JsonBattleData.json_data = JsonMapper.ToObject(Battle(edit));
		JsonBattleData.teamLength = (int)JsonBattleData.json_data["team"]["length"];
		JsonBattleData.enemyLength = (int)JsonBattleData.json_data["enemy"]["length"];
		// Skill limits start at zero, whatever the file holds.
		JsonBattleData.json_data["battle"]["skill_limit"] = JsonMapper.ToObject("[0,0,0]");
		Controller.isContinueAfter = false;
		return JsonBattleData.json_data;
	}

	/// <summary>A battle (level 2) started from the example and played until the first card is up.</summary>
	public static App Start(string json, params string[] next)
	{
		App app = new App();
		app.output = s => { };
		// A fixed seed makes every run produce the same random sequence.
		UnityEngine.Random.seed = 7;
		app.Battle(json, next);
		app.Run(8);
		return app;
	}

	/// <summary>Tutorial 1 or 2 (level 1) started from the example with its data.</summary>
	public static App Tutorial(int number)
	{
		App app = new App();
		app.output = s => { };
		app.Tutorial(number, File.ReadAllText("example/data/tutorial.json"));
		app.Run(App.SETTLE);
		return app;
	}

	public static JsonData Data { get { return JsonBattleData.json_data; } }
	public static int Current { get { return (int)Data["battle"]["current_number"]; } }
	/// <summary>
	/// Card numbers are 1-based; the array behind them is 0-based.
	/// </summary>
	public static int Card(int number) { return (int)Data["card"]["card_number"][number - 1]; }
	/// <summary>
	/// Enemy keys are the strings "1", "2" and so on.
	/// </summary>
	public static int EnemyHp(int n) { return (int)Data["enemy"]["character"]["" + n]["hitpoint"]; }
	public static int TeamHp { get { return (int)Data["team"]["status"]["total_hitpoint"]; } }

	/// <summary>The guess that wins on the current card, or null when none can.</summary>
	public static string Winning()
	{
		// Equal numbers give "down".
		int now = Card(Current), next = Card(Current + 1);
		return next > now ? "up" : "down";
	}

	public static string Losing() { return Winning() == "up" ? "down" : "up"; }

	public static bool Logged(string text) { return Host.log.Any(l => l.Contains(text)); }

	public static GameObject Find(string name) { return GameObject.Find(name); }
}
