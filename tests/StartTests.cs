/*
 * Starts battles through Play.Start and checks the opening screen against the small battle data:
 * cards, team, medals, music and the first state line. It then checks the boss opening of a last
 * battle and a background image that cannot load.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>Starting a battle from the server's data, and network trouble.</summary>
public class StartTests
{
	[Fact]
	public void Battle_starts_with_team_enemies_and_the_first_card_up()
	{
		App app = Play.Start(Play.Battle());
		Assert.True(Play.Logged("CardTurnUpAnimeEnd"));
		Assert.Equal(2, (int)Play.Data["battle"]["local_version"]);
		Assert.Equal("[state] card 1/13 (5 red) combo 0 team 500/500 enemies 300/300 200/200 money 100 treasure 0", App.StateLine());
		Assert.True(Constants.touch_ok_flg);
		Assert.All(Enumerable.Range(1, 13), n => Assert.NotNull(Play.Find("Card" + n)));
		Assert.Equal(new Vector3(0, 180, 180), Play.Find("Card1").transform.localEulerAngles);
		Assert.Equal(3, Play.Find("SabaoParent").GetComponentsInChildren<SabaoParameter>().Length);
		Assert.Equal(new[] { "times_number1", "times_number0", "times_number0" },
			Enumerable.Range(0, 3).Select(i => Play.Find("Medal/Medal" + i).GetComponent<SpriteRenderer>().sprite.name));
		Assert.Equal("bgm2", Play.Find("AudioController").audio.clip.name);
		Assert.Null(Play.Find("BossAnimeObject"));
		Assert.Empty(Host.errors);
		Transform sabao = Play.Find("Sabao1").transform;
		// Steps one frame at a time up to frame 3500, so the check covers a long battle.
		for (Vector3 before = sabao.position; Time.frameCount < 3500; before = sabao.position)
		{
			app.Step();
			Assert.True((before - sabao.position).magnitude < 0.01f); // floats on smoothly however long the battle lasts
		}
	}

	[Fact]
	public void Last_battle_plays_the_boss_warning_and_bgm_6()
	{
		// battle_count 2 marks the last battle, which opens with the boss object and bgm6.
		Play.Start(Play.Battle(d => d["battle"]["battle_count"] = 2));
		Assert.NotNull(Play.Find("BossAnimeObject"));
		Assert.Equal("bgm6", Play.Find("AudioController").audio.clip.name);
		Assert.True(Play.Logged("CardTurnUpAnimeEnd"));
	}

	[Fact]
	public void Missing_image_reports_the_network_error_and_the_battle_waits()
	{
		// The missing file makes the load fail: one IsWwwError at the start, a second after ten
		// more seconds, and no card is ever dealt.
		App app = Play.Start(Play.Battle(d => d["battle"]["quest_background_path"] = "file://tests/data/missing.png"));
		Assert.Single(app.requests, r => r.Key == "IsWwwError");
		app.Run(10);
		Assert.Equal(2, app.requests.Count(r => r.Key == "IsWwwError"));
		Assert.False(JsonBattleData.wwwFlag);
		Assert.Null(Play.Find("Card1"));
	}
}
