/*
 * Runs the colosseum event through App on battles shaped by Colosseum, checking the score board,
 * the magician's charm counter, the perfect-point and new-record images, and when the win is
 * posted. A last test drives the home scene's sound commands and Program's usage check. Digit
 * sprites are read by name, with child 0 holding the ones.
 */
using System.Globalization;
using System.Linq;
using Example;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The colosseum event, and the home scene's sounds.</summary>
public class EventTests
{
	/// <summary>
	/// Every card red and enemy 1 at 100000 HP, so a long run of guesses leaves the battle going.
	/// The first character effect carries value 2 under effect_type 3, whose effect_condition
	/// starts at combo 2, and the point block feeds the score board.
	/// </summary>
	static void Colosseum(JsonData d)
	{
		for (int i = 0; i < 13; i++) d["card"]["card_attribute"][i] = "red";
		d["enemy"]["character"]["1"]["hitpoint"] = 100000;
		d["appendix"]["character_effect"] = JsonMapper.ToObject("[{\"effect\":\"2\",\"effect_type\":\"3\"},{\"effect\":\"1.5\",\"effect_type\":\"1\"}]");
		d["appendix"]["effect_condition"]["3"]["start_combo"] = "2";
		d["appendix"]["ranking_point_result"] = JsonMapper.ToObject("[{\"data_type\":\"3\",\"ranking_point\":\"350\"}]");
		d["appendix"]["point"] = JsonMapper.ToObject("{\"perfect_point\":\"200\",\"battle_enemy_defeat_point_total\":120,\"battle_character_effect_point_total\":30,"
			+ "\"stage_enemy_defeat_point_total\":240,\"stage_character_effect_point_total\":40,\"stage_perfect_point_total\":0}");
	}

	static string Digit(string path) { return Play.Find(path).GetComponent<SpriteRenderer>().sprite.name; }

	[Fact]
	public void Colosseum_shows_the_score_and_the_magician_turns_a_miss_into_a_hit()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a device that writes 1,5
		// The culture is restored in finally, so it cannot leak into other tests.
		try
		{
			App app = Play.Start(Play.Battle(Colosseum));
			// Read ones first, the board shows 280 and its fourth digit is hidden; the charm
			// counter starts at the effect's value of 2.
			Assert.Equal(new[] { "times_number0", "times_number8", "times_number2" },
				new[] { "0", "1", "2" }.Select(n => Digit("ColosseumScoreBoard/" + n)));
			Assert.False(Play.Find("ColosseumScoreBoard/3").GetComponent<SpriteRenderer>().enabled);
			Assert.Equal("times_number2", Digit("MagicianSkill/MagicianSkillIcon/0"));
			app.Gesture(Play.Winning());
			app.Gesture(Play.Winning());
			app.Gesture(Play.Winning());
			// The fourth guess is wrong, yet the team keeps 500 HP and the combo reaches 4: one
			// charm is spent, so the effect value drops from 2 to 1 and the icon follows.
			app.Gesture(Play.Losing());
			app.Run(8);
			Assert.Equal(500, Play.TeamHp);
			Assert.Equal(4, (int)Play.Data["battle"]["combo"]);
			Assert.Equal(5, Play.Current);
			Assert.Equal(99060, Play.EnemyHp(1));
			Assert.Equal("1", Play.Data["appendix"]["character_effect"][0]["effect"].ToString());
			Assert.Equal("times_number1", Digit("MagicianSkill/MagicianSkillIcon/0"));
			Assert.True(Constants.touch_ok_flg);
			// The hit texts must come to rest at full scale, fully opaque and unrotated.
			Assert.Equal(Vector3.one, Play.Find("MagicianSkill/HitText2").transform.localScale);
			Assert.Equal(1f, Play.Find("MagicianSkill/HitText2").renderer.material.color.a);
			Assert.Equal(Vector3.zero, Play.Find("MagicianSkill/HitText").transform.eulerAngles);
			Assert.Empty(Host.errors);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void Colosseum_perfect_shows_its_points_then_the_new_record_on_the_last_battle()
	{
		// battle_count 2 makes this the last battle, where the new record appears.
		App app = Play.Start(Play.Battle(d => { Colosseum(d); d["battle"]["battle_count"] = 2; }));
		for (int card = 1; card <= 12; card++) app.Gesture(Play.Winning());
		app.Run(10);
		EventPerfectImage image = Play.Find("EventPerfectImage").GetComponent<EventPerfectImage>();
		Assert.True(image.IsDoneAnimation);
		// Read ones first, the perfect image shows 200, the data's perfect_point.
		Assert.Equal(new[] { "blank0", "blank0", "blank2" }, new[] { "0", "1", "2" }.Select(n => Digit("EventPerfectImage/" + n)));
		Assert.NotNull(Play.Find("TouchText"));
		// Nothing is posted until both images are touched away; the second touch posts the win.
		Assert.Empty(app.posts);
		app.Gesture("touch");
		app.Run(6);
		Assert.True(Play.Find("EventNewRecordImage").GetComponent<EventNewRecordImage>().IsDoneAnimation);
		Assert.Empty(app.posts);
		app.Gesture("touch");
		app.Run(4);
		Assert.Equal("win", (string)JsonMapper.ToObject(app.posts.Last())["battle"]["action_type"]);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void Home_plays_the_sounds_the_web_page_asks_for()
	{
		App app = new App();
		app.output = s => { };
		app.Home();
		app.Run(1);
		// Of these two ids, only the first yields a clip, and se_id reads 0 once it has been
		// handled.
		app.Gesture("se 37");
		app.Gesture("se 99");
		AudioSource audio = Play.Find("WebView").audio;
		Assert.Equal(new[] { "se2" }, audio.oneShots.Select(c => c.name));
		Assert.Equal(0, NativePlugin.instance.se_id);
		app.Gesture("bgm 3");
		Assert.Equal("bgm3", audio.clip.name);
		Assert.True(audio.loop && audio.isPlaying);
		// fadeout stops the track; bgm 0 then clears both the clip and its loop flag.
		app.Gesture("fadeout");
		Assert.False(audio.isPlaying);
		app.Gesture("bgm 0");
		Assert.Null(audio.clip);
		Assert.False(audio.loop);
		// A bgm_id set before entering home picks the starting track.
		NativePlugin.instance.bgm_id = 4;
		app.Home();
		app.Run(1);
		audio = Play.Find("WebView").audio;
		Assert.Equal("bgm4", audio.clip.name);
		audio.Stop();
		app.Gesture("bgm 4");
		Assert.False(audio.isPlaying); // the track asked for again goes on, it is not played anew
		// A misspelled command fails the argument check and returns exit code 2.
		Assert.Equal(2, Program.Main(new[] { "hoem", "example/data/battle.json" }));
	}
}
