/*
 * Calls Controller's rule methods directly on the small battle data loaded by Play.Rules, with no
 * scene running, and checks both their results and what they write into JsonBattleData.json_data.
 * Many of these methods change the data (enemy and team HP, money, card order), so a test reloads
 * with Play.Rules before each figure that must start from fresh values.
 */
using System.Linq;
using LitJson;
using Xunit;

/// <summary>The battle rules, run through Controller on a small battle.</summary>
public class RuleTests
{
	[Fact]
	public void Judgement_wins_on_the_next_card_loses_or_finds_no_card()
	{
		// Card 1 is 5 and card 2 is 9, so HIGH wins and LOW loses; card 2 is still 9 afterwards,
		// so plain judgement reorders nothing.
		Play.Rules();
		Assert.Equal("WIN", Controller.Judgement("HIGH", 1));
		Assert.Equal("LOSE", Controller.Judgement("LOW", 1));
		// At current number 4 the test expects ERR, the no-card result.
		Assert.Equal("ERR", Controller.Judgement("HIGH", 4));
		Assert.Equal(9, Play.Card(2));
	}

	[Theory]
	[InlineData("is_perfect", 1)]
	[InlineData("is_3card_perfect", 1)]
	[InlineData("continue", 1)]
	public void Judgement_swaps_in_a_winning_card_under_perfect_rules(string rule, int current)
	{
		// LOW on card 1 loses under the plain rule; under each perfect rule, and right after a
		// continue, it wins by bringing a 2 into second place and moving the 9 to third.
		JsonData d = Play.Rules(data => { if (rule != "continue") data["battle"][rule] = 1; });
		if (rule == "continue") Controller.isContinueAfter = true;
		Assert.Equal("WIN", Controller.Judgement("LOW", current));
		Assert.Equal(2, Play.Card(2));
		Assert.Equal(9, Play.Card(3));
		// The continue flag is used up by that one judgement.
		Assert.False(Controller.isContinueAfter);
	}

	[Fact]
	public void Judgement_3card_perfect_ends_after_the_third_card()
	{
		Play.Rules(d => d["battle"]["is_3card_perfect"] = 1);
		// At card 6 the three-card perfect no longer applies, so a wrong HIGH loses.
		Assert.Equal("LOSE", Controller.Judgement("HIGH", 6));
	}

	[Fact]
	public void TSearch_applies_colour_combo_rate_and_defence()
	{
		Play.Rules();
		// With no combo, attacker 1 deals 140 to enemy 1 and attacker 2 only 54.
		Assert.Equal(140, Controller.TSearch(new[] { 1 }, 0, 1).atkPt[0]);
		Assert.Equal(54, Controller.TSearch(new[] { 2 }, 0, 1).atkPt[0]);
		Play.Rules();
		// Combo 1 leaves the 140 unchanged, combo 2 raises it to 216, and combo 3 to 366.
		Assert.Equal(140, Controller.TSearch(new[] { 1 }, 1, 1).atkPt[0]);
		Play.Rules();
		Assert.Equal(216, Controller.TSearch(new[] { 1 }, 2, 1).atkPt[0]);
		// 1000 HP lets enemy 1 survive the 366 hit, so the exact loss can be checked.
		Play.Rules(d => d["enemy"]["character"]["1"]["hitpoint"] = 1000);
		Assert.Equal(366, Controller.TSearch(new[] { 1 }, 3, 1).atkPt[0]);
		Assert.Equal(1000 - 366, Play.EnemyHp(1));
		// With 1000 defence the hit floors at 1, and it is 2 at combo 2.
		Play.Rules(d => d["enemy"]["character"]["1"]["defense"] = 1000);
		Assert.Equal(1, Controller.TSearch(new[] { 1 }, 0, 1).atkPt[0]);
		Assert.Equal(2, Controller.TSearch(new[] { 1 }, 2, 1).atkPt[0]);
	}

	[Fact]
	public void TSearch_kill_pays_and_moves_the_lock_on()
	{
		// Enemy 1 at 100 HP dies to attacker 1, so attacker 3 strikes enemy index 1; the kill adds
		// 25 money to the 100, plus 15 exp and a treasure, and the lock-on moves to enemy 2.
		Play.Rules(d => d["enemy"]["character"]["1"]["hitpoint"] = 100);
		AnimationParameter p = Controller.TSearch(new[] { 1, 3 }, 0, 1);
		Assert.Equal(new[] { 0, 1 }, p.target);
		Assert.Equal(1, p.isDead[0]);
		Assert.Equal(0, Play.EnemyHp(1));
		Assert.Equal(125, (int)Play.Data["battle"]["money"]);
		Assert.Equal(15, (int)Play.Data["battle"]["exp"]);
		Assert.Equal(1, (int)Play.Data["battle"]["treasure_count"]);
		Assert.Equal(2, GameController.enemy_lock_on);
	}

	[Fact]
	public void Skill_pattern_and_limits()
	{
		// With character 3's motion_timing at 2, pattern 1 is the only one of the three that
		// passes.
		Play.Rules(d => d["team"]["character"]["3"]["data_default_skill"]["motion_timing"] = 2);
		Assert.True(Controller.SkillPtnChk(1));
		Assert.False(Controller.SkillPtnChk(2));
		Assert.False(Controller.SkillPtnChk(3));
		// With card_select_count -1 on character 3, SkillLevelSub turns the [0,0,0] limits that
		// Play.Rules set into [2,0,0].
		Play.Rules(d => d["team"]["character"]["3"]["data_default_skill"]["card_select_count"] = -1);
		Controller.SkillLevelSub();
		Assert.Equal(new[] { 2, 0, 0 }, Enumerable.Range(0, 3).Select(i => (int)Play.Data["battle"]["skill_limit"][i]));
	}

	[Fact]
	public void Skill_attack_hits_the_target_or_every_live_enemy()
	{
		// Character 1 holds 2 selected cards; its skill deals 215 to enemy 1 (300 down to 85),
		// spares enemy 2, and sets the count back to 0.
		Play.Rules(d => d["team"]["character"]["1"]["card_select_count"] = 2);
		AnimationParameter single = Controller.SklTSearch(1, 2, 1);
		Assert.Equal(215, single.atkPt[0]);
		Assert.Equal(85, Play.EnemyHp(1));
		Assert.Equal(200, Play.EnemyHp(2));
		Assert.Equal(0, (int)Play.Data["team"]["character"]["1"]["card_select_count"]);
		// Target 5 hits every live enemy for 215 and 145, enemy 2 falling from 200 to 55, and the
		// combo comes back as -1.
		Play.Rules(d => d["team"]["character"]["1"]["data_default_skill"]["target"] = 5);
		AnimationParameter all = Controller.SklTSearch(1, 2, 1);
		Assert.Equal(new[] { 215, 145 }, all.atkPt);
		Assert.Equal(55, Play.EnemyHp(2));
		Assert.Equal(-1, all.combo);
	}

	[Fact]
	public void Team_heals_are_capped_at_max_hp()
	{
		// Team max is 500: from 400 the heal is cut to the 100 that fills it, while from 200 the
		// full 200 lands.
		Play.Rules(d => d["team"]["status"]["total_hitpoint"] = 400);
		Assert.Equal(100, Controller.SkillHealPt(3).healHp[0]);
		Assert.Equal(500, Play.TeamHp);
		Play.Rules(d => d["team"]["status"]["total_hitpoint"] = 200);
		Assert.Equal(200, Controller.SkillHealPt(3).healHp[0]);
		Play.Rules(d => d["team"]["status"]["total_hitpoint"] = 200);
		// From 200, heals of 150 and then 100 reach 450, and the last heal is cut to 50.
		Assert.Equal(150, Controller.MyHealPt(2).healHp[0]);
		Assert.Equal(100, Controller.MyHealPt(0).healHp[0]);
		Assert.Equal(50, Controller.MyHealPt(0).healHp[0]);
		Assert.Equal(500, Play.TeamHp);
	}

	[Fact]
	public void Enemy_strike_multiplies_by_combo_and_floors_hp()
	{
		Play.Rules();
		// 50 damage at combo 0 and 150 at combo 3, taking team HP from 500 to 300.
		Assert.Equal(50, Controller.ESearch(1, 0).atkPt[0]);
		Assert.Equal(150, Controller.ESearch(1, 3).atkPt[0]);
		Assert.Equal(300, Play.TeamHp);
		// From 100 HP with enemy 2 dead, the strike is 90 and leaves 10; the next strike stops HP
		// at 0, not below.
		Play.Rules(d => { d["team"]["status"]["total_hitpoint"] = 100; d["enemy"]["character"]["2"]["hitpoint"] = 0; });
		Assert.Equal(90, Controller.ESearch(1, 3).atkPt[0]);
		Assert.Equal(10, Play.TeamHp);
		Controller.ESearch(1, 3);
		Assert.Equal(0, Play.TeamHp);
	}

	[Fact]
	public void Enemy_heal_splits_over_live_enemies_capped()
	{
		// Enemy 1 needs only 20 to reach its 300 cap, while enemy 2 gets 50 and ends at 150.
		Play.Rules(d => { d["enemy"]["character"]["1"]["hitpoint"] = 280; d["enemy"]["character"]["2"]["hitpoint"] = 100; });
		AnimationParameter p = Controller.EHealPt(0);
		Assert.Equal(new[] { 0, 1 }, p.target);
		Assert.Equal(new[] { 20, 50 }, p.healHp);
		Assert.Equal(300, Play.EnemyHp(1));
		Assert.Equal(150, Play.EnemyHp(2));
	}

	[Fact]
	public void Attackers_are_the_card_colour_and_purple()
	{
		Play.Rules();
		// Character 3 attacks on both red and blue; a colour no character has gives an empty
		// array.
		Assert.Equal(new[] { 1, 3 }, Controller.ASearch("red"));
		Assert.Equal(new[] { 2, 3 }, Controller.ASearch("blue"));
		Assert.Empty(Controller.ASearch("pink"));
	}

	[Fact]
	public void Shuffle_keeps_the_same_13_cards()
	{
		JsonData d = Play.Rules();
		int[] before = Enumerable.Range(1, 13).Select(Play.Card).OrderBy(n => n).ToArray();
		string[] colours = Enumerable.Range(0, 13).Select(i => (string)d["card"]["card_attribute"][i]).OrderBy(c => c).ToArray();
		// The fixed seed keeps the shuffle repeatable, and comparing the sorted numbers and
		// colours shows it only reorders.
		UnityEngine.Random.seed = 3;
		Assert.True(Controller.CardShuffle());
		Assert.Equal(before, Enumerable.Range(1, 13).Select(Play.Card).OrderBy(n => n));
		Assert.Equal(colours, Enumerable.Range(0, 13).Select(i => (string)d["card"]["card_attribute"][i]).OrderBy(c => c));
	}

	[Fact]
	public void Colosseum_new_record_counts_the_perfect_point()
	{
		// The same points fall short of 360 on their own but set a record once the 50 perfect
		// points are counted.
		ColosseumScore score = new ColosseumScore { HighScore = 360, PerfectPoint = 50 };
		score.SetCurrentPointData(100, 20, 200, 30, 0);
		Assert.False(score.IsNewRecord(false));
		Assert.True(score.IsNewRecord(true));
	}
}
