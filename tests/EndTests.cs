/*
 * Plays whole battles through App and checks how each one ends: a perfect run, a clear leading to
 * the next queued battle or home, game over with its continue, shop and quit choices, a paid
 * continue, retiring, and resuming a saved battle. Each test reads what the game posted to the
 * server from app.posts, what it asked of the native app from app.requests, and the screen through
 * GameObject lookups.
 */
using System.Linq;
using Example;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Perfect, clear and next battle, game over and continue, retire, resume.</summary>
public class EndTests
{
	/// <summary>
	/// Action type of the latest post; Last throws on an empty list, so call it only after a post
	/// is expected.
	/// </summary>
	static string Action(App app) { return (string)JsonMapper.ToObject(app.posts.Last())["battle"]["action_type"]; }
	static string Text(string name) { return Play.Find("ModalSmall/" + name).GetComponent<GUIText>().text; }

	/// <summary>
	/// Every card red and both enemies at 10 HP, so here one winning guess clears the battle.
	/// </summary>
	static void Weak(JsonData d)
	{
		for (int i = 0; i < 13; i++) d["card"]["card_attribute"][i] = "red";
		d["enemy"]["character"]["1"]["hitpoint"] = 10;
		d["enemy"]["character"]["2"]["hitpoint"] = 10;
	}

	[Fact]
	public void Twelve_right_guesses_make_a_perfect_that_destroys_every_enemy()
	{
		App app = Play.Start(Play.Battle(d =>
		{
			for (int i = 0; i < 13; i++) d["card"]["card_attribute"][i] = "red";
			d["enemy"]["character"]["1"]["hitpoint"] = 100000;
		}));
		// 13 cards give 12 guesses; enemy 1's 100000 HP means only the perfect can bring it to 0.
		for (int card = 1; card <= 12; card++) app.Gesture(Play.Winning());
		app.Run(10);
		Assert.Equal(1, (int)Play.Data["battle"]["perfect_count"]);
		Assert.Equal(0, Play.EnemyHp(1));
		Assert.Equal(0, Play.EnemyHp(2));
		// Money starts at 100 in the small battle, so the perfect run earns 45.
		Assert.Equal(145, (int)Play.Data["battle"]["money"]);
		Assert.Equal(1, (int)Play.Data["battle"]["treasure_count"]);
		Assert.Null(Play.Find("PerFectPrefab(Clone)"));
		Assert.Equal("win", Action(app));
		Assert.Equal(1, (int)JsonMapper.ToObject(app.posts.Last())["battle"]["perfect_count"]);
	}

	[Fact]
	public void Clear_saves_a_win_then_a_touch_plays_the_next_battle_and_the_last_goes_home()
	{
		string next = Play.Battle(d =>
		{
			Weak(d);
			d["battle"]["battle_count"] = 2;
			d["battle"]["skill_limit"] = JsonMapper.ToObject("[0,0,0]");
		});
		// App answers the first win post with the queued battle; once the queue is empty, it
		// echoes a win post back instead.
		App app = Play.Start(Play.Battle(Weak), next);
		app.Gesture(Play.Winning());
		Assert.Equal("win", Action(app));
		app.Run(6);
		Assert.NotNull(Play.Find("TouchText"));
		Assert.Equal("treasure_box0", Play.Find("Header/Tresure").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("times_number1", Play.Find("Header/Tresure/Tresure0").GetComponent<SpriteRenderer>().sprite.name);
		// The touch loads the queued battle, which is the last one (battle_count 2) and so plays
		// bgm6.
		app.Gesture("touch");
		app.Run(6);
		Assert.Equal(2, (int)Play.Data["battle"]["battle_count"]);
		Assert.Equal("bgm6", Play.Find("AudioController").audio.clip.name);
		Assert.True(Constants.touch_ok_flg);
		app.Gesture(Play.Winning());
		app.Run(6);
		// With nothing left in the queue, the touch after the second clear goes home and tells the
		// native app which page to load.
		app.Gesture("touch");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains(new System.Collections.Generic.KeyValuePair<string, string>("WebViewOnLoadNextPageURL", "win"), app.requests);
	}

	[Fact]
	public void Game_over_offers_continue_the_shop_or_quitting()
	{
		// 10 team HP, so one losing guess ends the game.
		App app = Play.Start(Play.Battle(d => d["team"]["status"]["total_hitpoint"] = 10));
		app.Gesture(Play.Losing());
		app.Run(4);
		// Game over saves before any choice is made.
		Assert.Equal("save", Action(app));
		Assert.Equal("コンティニュー確認", Text("TitleText"));
		// continue_billing stays false, so Yes opens the shop instead of paying.
		app.Gesture("tap ButtonYes");
		Assert.Contains(app.requests, r => r.Key == "WindowShopLoad");
		// No asks to confirm quitting; No there returns to the continue question, and No followed
		// by Yes quits with a lose post.
		app.Gesture("tap ButtonNo");
		Assert.StartsWith("これまでドロップしたものは", Text("MainText"));
		app.Gesture("tap ButtonNo");
		Assert.Equal("コンティニュー確認", Text("TitleText"));
		app.Gesture("tap ButtonNo");
		app.Gesture("tap ButtonYes");
		Assert.Equal("lose", Action(app));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void Continue_revives_the_team_and_the_next_guess_wins()
	{
		App app = Play.Start(Play.Battle(d => { d["team"]["status"]["total_hitpoint"] = 10; d["battle"]["money_item_count"] = 0; }));
		app.Gesture(Play.Losing());
		app.Run(4);
		// Setting continue_billing and ruby by hand plays the app store's part; a second later the
		// game has asked for the billing view and copied the 9 into money_item_count.
		NativePlugin.instance.continue_billing = true;
		NativePlugin.instance.ruby = 9;
		app.Run(1);
		Assert.Contains(app.requests, r => r.Key == "ContinueBillingViewInit");
		Assert.Equal(9, (int)Play.Data["battle"]["money_item_count"]);
		SabaoParentClass team = Play.Find("SabaoParent").GetComponent<SabaoParentClass>();
		// Damage before Yes shows that the continue refills the team to its 500 maximum.
		team.Damage(50);
		app.Gesture("tap ButtonYes");
		Assert.Equal("continue", Action(app));
		Assert.Equal(500, Play.TeamHp);
		Assert.Equal(500, team.hp);
		Assert.True(Constants.touch_ok_flg);
		// Right after a continue, even the losing guess is judged a win.
		app.Gesture(Play.Losing());
		Assert.True(Play.Logged("Result:WIN"));
	}

	[Fact]
	public void Retire_asks_then_saves_a_cancel_and_goes_home()
	{
		App app = Play.Start(Play.Battle());
		// Next is the retire button; No closes the dialog without posting anything.
		app.Gesture("tap Next");
		Assert.Equal("リタイア確認", Text("TitleText"));
		app.Gesture("tap ButtonNo");
		Assert.Null(Play.Find("ModalSmall"));
		Assert.Empty(app.posts);
		app.Gesture("tap Next");
		app.Gesture("tap ButtonYes");
		Assert.Equal("cancel", Action(app));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void A_saved_battle_resumes_where_it_stood()
	{
		// Built by hand instead of with Play.Start, so the fold save flag is set before the battle
		// loads.
		App app = new App();
		app.output = s => { };
		NativePlugin.FoldSaveLocalData("true");
		app.Battle(Play.Battle(d =>
		{
			d["battle"]["is_start_battle"] = 0;
			d["battle"]["current_number"] = 5;
			d["battle"]["action_type"] = "save";
			d["battle"]["treasure_count"] = 2;
			d["team"]["status"]["total_hitpoint"] = 321;
			d["enemy"]["character"]["1"]["hitpoint"] = 0;
			d["enemy"]["character"]["2"]["hitpoint"] = 77;
		}));
		app.Run(8);
		Assert.Equal("[state] card 5/13 (1 red) combo 0 team 321/500 enemies 0/300 77/200 money 100 treasure 2", App.StateLine());
		// Cards 1 to 4 are gone and 5 to 13 remain, and the dead enemy 1 shows its drop.
		Assert.Null(Play.Find("Card4"));
		Assert.All(Enumerable.Range(5, 9), n => Assert.NotNull(Play.Find("Card" + n)));
		Assert.NotNull(Play.Find("Enemy1/EnemyDrop1"));
		Assert.Equal("times_number1", Play.Find("Header/Tresure/Tresure0").GetComponent<SpriteRenderer>().sprite.name);
		// On a resumed battle, hold is refused with the fold message.
		app.Gesture("hold");
		Assert.StartsWith("FOLDできません", Text("MainText"));
	}
}
