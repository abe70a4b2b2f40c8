/*
 * Drives a battle through scripted gestures and checks log lines, hit points, the combo count,
 * modal texts and flags after each step. Each test builds battle data with Play.Battle, optionally
 * edited by a callback, starts it with Play.Start, then feeds gestures through the returned App.
 * Helpers read state back: Colour forces one attribute onto the deck, Dealt sums the damage in the
 * latest attack entry, Text reads a small-modal label, and PressText captures skill-card output
 * during a press.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>HIGH/LOW, FOLD, targeting, skills and the shuffle, played from the example.</summary>
public class TurnTests
{
	/// <summary>
	/// Sets indices 0 to 12 of card_attribute to one colour, so the cards a test plays all resolve
	/// with that attribute.
	/// </summary>
	static void Colour(JsonData d, string colour)
	{
		for (int i = 0; i < 13; i++) d["card"]["card_attribute"][i] = colour;
	}

	static int Dealt()
	{
		// Takes only the most recent ATTACK! entry, so earlier attacks are not counted; Last
		// throws if no such entry was logged.
		string attack = Host.log.Last(l => l.StartsWith("ATTACK!_ATTR:"));
		// Adds every AttackP number in that entry; an entry holding AttackP:40 and AttackP:25
		// gives 65.
		return Regex.Matches(attack, @"AttackP:(\d+)").Sum(m => int.Parse(m.Groups[1].Value));
	}

	/// <summary>
	/// Play.Find returns null once ModalSmall is closed, so calling this without an open modal
	/// throws.
	/// </summary>
	static string Text(string name) { return Play.Find("ModalSmall/" + name).GetComponent<GUIText>().text; }

	[Fact]
	public void High_low_attacks_on_a_right_guess_and_enemies_strike_on_a_wrong_one()
	{
		App app = Play.Start(Play.Battle(d => Colour(d, "red")));
		app.Gesture(Play.Winning());
		Assert.True(Play.Logged("/Result:WIN"));
		Assert.True(Play.Logged("ATTACK!_ATTR:red_S1/AttackP:"));
		// Enemy 1 is expected to start at 300, so its HP must drop by exactly the summed damage.
		Assert.Equal(300 - Dealt(), Play.EnemyHp(1));
		Assert.Equal(1, (int)Play.Data["battle"]["combo"]);
		Assert.True(Play.Find("GameController").GetComponent<AnimationController>().IsAllAnimationEnd());
		Assert.True(Play.Find("Sabao1/CharaBubble").GetComponent<SpriteRenderer>().enabled);
		Assert.True(Constants.touch_ok_flg);
		app.Gesture(Play.Losing());
		// A wrong guess costs the team 50, taking it from 500 to 450.
		Assert.True(Play.Logged("Damage!_50/HP:450"));
		Assert.Equal(450, Play.TeamHp);
		Assert.Equal(0, (int)Play.Data["battle"]["combo"]);
		Assert.Empty(Host.errors);
		EffectParentClass effects = Play.Find("EffectParent").GetComponent<EffectParentClass>();
		// Two combo animations are started 0.2 seconds apart, then the app runs long enough for
		// both to finish, after which neither electro effect renderer may still be on.
		effects.ComboAnimation(0f, 1);
		app.Run(0.2f);
		effects.ComboAnimation(0f, 2);
		app.Run(2);
		Assert.False(Play.Find("EffectParent/ComboText/ComboElectroEffect").renderer.enabled);
		Assert.False(Play.Find("EffectParent/ComboText2/ComboElectroEffect").renderer.enabled);
	}

	[Fact]
	public void Pink_heals_the_team_on_a_right_guess_and_the_enemies_on_a_wrong_one()
	{
		App app = Play.Start(Play.Battle(d =>
		{
			Colour(d, "pink");
			// Team and enemy 1 HP start below their maxima so the heals have room to show.
			d["team"]["status"]["total_hitpoint"] = 300;
			d["enemy"]["character"]["1"]["hitpoint"] = 200;
		}));
		app.Gesture(Play.Winning());
		Assert.True(Play.Logged("Heal!_150"));
		// The heal of 150 takes the team from 300 to 450.
		Assert.Equal(450, Play.TeamHp);
		app.Gesture(Play.Losing());
		Assert.True(Play.Logged("EnemyHeal!"));
		// The enemy heal raises enemy 1 from 200 to 275 while enemy 2 stays at 200 and team HP is
		// unchanged.
		Assert.Equal(275, Play.EnemyHp(1));
		Assert.Equal(200, Play.EnemyHp(2));
		Assert.Equal(450, Play.TeamHp);
	}

	[Fact]
	public void Impossible_guess_leaves_card_and_combo_and_shows_the_arrow()
	{
		// The first card is 13, so guessing up cannot succeed.
		App app = Play.Start(Play.Battle(d => { d["card"]["card_number"][0] = 13; d["card"]["card_number"][3] = 5; }));
		app.Gesture("up");
		Assert.True(Play.Logged("HIGH/Result:ERR"));
		// The error result leaves the current card at 1 and the combo at 0.
		Assert.Equal(1, Play.Current);
		Assert.Equal(0, (int)Play.Data["battle"]["combo"]);
		Assert.True(Play.Find("Footer/ArrowDown").GetComponent<SpriteRenderer>().enabled);
		Assert.Contains(Play.Find("AudioController").audio.oneShots, c => c.name == "se6");
		Assert.True(Constants.touch_ok_flg);
	}

	[Fact]
	public void Fold_asks_then_skips_the_card_once_a_shuffle()
	{
		App app = Play.Start(Play.Battle());
		app.Gesture("hold");
		Assert.Equal("FOLD確認", Text("TitleText"));
		Assert.NotNull(Play.Find("ButtonYes"));
		app.Gesture("tap ButtonNo");
		Assert.Null(Play.Find("ModalSmall"));
		Assert.Equal(1, Play.Current);
		app.Gesture("right");
		app.Gesture("tap ButtonYes");
		Assert.True(Play.Logged("FOLD"));
		Assert.Equal(2, Play.Current);
		// After one fold the flag is set, so a second hold shows the refusal text with only a Back
		// button and the card stays at 2.
		Assert.True(NativePlugin.instance.fold_flag);
		app.Gesture("hold");
		Assert.StartsWith("FOLDできません", Text("MainText"));
		Assert.Null(Play.Find("ButtonYes"));
		app.Gesture("tap ButtonBack");
		Assert.Null(Play.Find("ModalSmall"));
		Assert.Equal(2, Play.Current);
	}

	[Fact]
	public void Tapping_an_enemy_targets_it_and_tapping_again_clears_it()
	{
		App app = Play.Start(Play.Battle(d => Colour(d, "red")));
		// The target marker on enemy 2 sends the next attack there, leaving enemy 1 at 300.
		app.Gesture("tap Enemy2");
		Assert.True(Play.Find("EnemyParent/Target").GetComponent<SpriteRenderer>().enabled);
		app.Gesture(Play.Winning());
		Assert.Equal(300, Play.EnemyHp(1));
		Assert.Equal(200 - Dealt(), Play.EnemyHp(2));
		app.Gesture("tap Enemy2");
		Assert.False(Play.Find("EnemyParent/Target").GetComponent<SpriteRenderer>().enabled);
		app.Gesture(Play.Winning());
		// With the target cleared, attacks go back to enemy 1.
		Assert.True(Play.EnemyHp(1) < 300);
	}

	[Fact]
	public void Charged_skills_fire_from_the_modal_and_the_card_shows_what_is_left()
	{
		App app = Play.Start(Play.Battle(d =>
		{
			Colour(d, "blue");
			// Low team HP and high enemy HP keep the battle going over several turns.
			d["team"]["status"]["total_hitpoint"] = 100;
			d["enemy"]["character"]["1"]["hitpoint"] = 1000;
		}));
		Assert.EndsWith("スキルがないメンバーです", PressText(app, "Sabao2"));
		Assert.Contains("あと<color=#d54430>2回</color>で発動可能", PressText(app, "Sabao1"));
		// Tapping a member whose skill is not yet charged opens no modal.
		app.Gesture("tap Sabao1");
		Assert.Null(Play.Find("ModalSmall"));
		// A fold followed by a winning guess charges Sabao1's skill, so its card then reads as
		// ready.
		app.Gesture("hold");
		app.Gesture("tap ButtonYes");
		app.Gesture(Play.Winning());
		Assert.Contains("タッチでスキル発動！！", PressText(app, "Sabao1"));
		app.Gesture("tap Sabao1");
		Assert.Equal("スキル発動確認", Text("TitleText"));
		int hp = Play.EnemyHp(1);
		app.Gesture("tap ButtonYes");
		Assert.True(Play.Logged("SKILL_ON!"));
		// The skill takes 215 from enemy 1 and resets Sabao1's select count to 0.
		Assert.Equal(hp - 215, Play.EnemyHp(1));
		Assert.Equal(0, (int)Play.Data["team"]["character"]["1"]["card_select_count"]);
		app.Gesture(Play.Winning());
		app.Gesture("tap Sabao3");
		int team = Play.TeamHp;
		app.Gesture("tap ButtonYes");
		// Sabao3's skill heals 200, capped at 500.
		Assert.Equal(System.Math.Min(500, team + 200), Play.TeamHp);
		Assert.Empty(Host.errors);
	}

	/// <summary>
	/// Swaps the output sink to keep the last line starting with the skill-card tag during the
	/// press, then restores a sink that ignores output; returns null if no such line appears.
	/// </summary>
	static string PressText(App app, string sabao)
	{
		string text = null;
		app.output = s => { if (s.StartsWith("[skill card]")) text = s; };
		app.Gesture("press " + sabao);
		app.output = s => { };
		return text;
	}

	[Fact]
	public void Thirteenth_card_without_perfect_shuffles_and_saves()
	{
		App app = Play.Start(Play.Battle(d =>
		{
			Colour(d, "red");
			// Huge HP on both sides keeps anyone from dying before the deck runs out.
			d["team"]["status"]["total_hitpoint"] = 100000;
			d["enemy"]["character"]["1"]["hitpoint"] = 100000;
			d["enemy"]["character"]["1"]["max_hitpoint"] = 100000;
		}));
		// One loss then eleven wins plays cards 1 to 12 without a perfect run.
		app.Gesture(Play.Losing());
		for (int card = 2; card <= 12; card++) app.Gesture(Play.Winning());
		// Runs four seconds so the shuffle can finish before its log, post and reset are checked.
		app.Run(4);
		Assert.True(Play.Logged("SHUFFLE_END: shuffle_end"));
		Assert.Equal("shuffle", (string)JsonMapper.ToObject(app.posts.Last())["battle"]["action_type"]);
		Assert.Equal(1, Play.Current);
		Assert.NotNull(Play.Find("Card13"));
		Assert.True(Constants.touch_ok_flg);
		// After the shuffle, a hold warns that the combo will be lost.
		app.Gesture("hold");
		Assert.Equal("COMBOが消滅します…", Text("MainText").Split('\n')[0]);
	}
}
