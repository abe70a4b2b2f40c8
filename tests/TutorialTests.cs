/*
 * Plays the two level-1 tutorials through gesture scripts and checks the visible pop-up sprite,
 * the tutorial step number, the combo and enemy HP at each stage. Gestures feeds gesture lines to
 * the App in order, PopUp reports the shown pop-up sprite, and EndsAtHome checks that a final
 * touch requests the next web page and returns to level 0 with no errors.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>The tutorials (level 1), played as example/data/tutorial1.txt and tutorial2.txt play them.</summary>
public class TutorialTests
{
	static void Gestures(App app, params string[] lines)
	{
		foreach (string line in lines) app.Gesture(line);
	}

	static string PopUp()
	{
		SpriteRenderer pop = GameObject.Find("GameController/TutrialPopUp").GetComponent<SpriteRenderer>();
		// A hidden pop-up reports "(none)" rather than the name of a sprite its disabled renderer
		// still holds.
		return pop.enabled ? pop.sprite.name : "(none)";
	}

	static void EndsAtHome(App app)
	{
		Assert.NotNull(GameObject.Find("TouchText"));
		app.Gesture("touch");
		// The last request must be the next-page call, with level 0 loaded and a WebView present.
		Assert.Equal("WebViewOnLoadNextPageURL", app.requests.Last().Key);
		Assert.Equal(0, Application.loadedLevel);
		Assert.NotNull(GameObject.Find("WebView"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void Tutorial1_pop_ups_wait_for_touches_and_flicks_then_the_team_attacks_and_it_goes_home()
	{
		Assert.Equal(2, Program.Main(new[] { "tutorial", "1" }));
		App app = Play.Tutorial(1);
		Assert.Equal("tutrial_pop_up0", PopUp());
		Assert.Null(GameObject.Find("Card2"));
		// A touch after the first pop-up moves to pop-up 1 and deals Card2, with Sabao1's select
		// count at 1.
		Gestures(app, "wait 1", "touch", "wait 1");
		Assert.Equal("tutrial_pop_up1", PopUp());
		Assert.Equal(1, (int)JsonBattleData.json_data["team"]["character"]["1"]["card_select_count"]);
		Assert.NotNull(GameObject.Find("Card2"));
		Gestures(app, "touch", "touch", "touch", "touch", "touch", "touch");
		Assert.Equal("tutrial_pop_up7", PopUp());
		// On pop-up 7 a down flick is ignored: pop-up and step stay put until the up flick.
		Gestures(app, "down", "touch");
		Assert.Equal("tutrial_pop_up7", PopUp());
		Assert.Equal(1, TutrialController.currentNumber);
		Gestures(app, "up", "wait 1");
		Assert.Equal(2, TutrialController.currentNumber);
		Assert.Equal(1, (int)JsonBattleData.json_data["battle"]["combo"]);
		Gestures(app, "touch", "touch");
		// The attack brings enemy 1 to 132, matching the log entry.
		Assert.True(Play.Logged("攻撃後132"));
		Assert.Equal(132, Play.EnemyHp(1));
		Gestures(app, "wait 2", "touch", "touch", "up");
		Assert.Equal(2, TutrialController.currentNumber);
		// Step 4 is reached with enemy 1 at 0 before the end check.
		Gestures(app, "down", "wait 1", "touch", "touch", "wait 1", "down", "wait 3");
		Assert.Equal(4, TutrialController.currentNumber);
		Assert.Equal(0, Play.EnemyHp(1));
		EndsAtHome(app);
	}

	[Fact]
	public void Tutorial2_folds_by_long_press_fires_the_skill_from_the_modal_and_the_drop_reaches_the_box()
	{
		App app = Play.Tutorial(2);
		// In tutorial 2 a hold folds, reaching step 2 with the combo at 0.
		Gestures(app, "wait 4", "hold");
		Assert.Equal(2, TutrialController.currentNumber);
		Assert.Equal(0, (int)JsonBattleData.json_data["battle"]["combo"]);
		Gestures(app, "tap Sabao1");
		Assert.Equal("スキル発動", GameObject.Find("ModalSmall/TitleText").GetComponent<GUIText>().text);
		// The tutorial skill modal offers no No button.
		Assert.Null(GameObject.Find("ButtonNo"));
		Gestures(app, "tap ButtonYes");
		Assert.Equal(0, Play.EnemyHp(1));
		Assert.Null(GameObject.Find("ModalSmall/TitleText"));
		Gestures(app, "wait 2", "touch", "touch", "wait 1");
		// The drop shows in the header treasure box as times_number1.
		Assert.Equal("times_number1", GameObject.Find("Header/Tresure/Tresure0").GetComponent<SpriteRenderer>().sprite.name);
		Gestures(app, "touch");
		EndsAtHome(app);
	}
}
