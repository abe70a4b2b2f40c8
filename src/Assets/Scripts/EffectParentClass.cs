/*
 * Plays the battle's effects: the fold, win and lose banners, the damage scratch, two alternating
 * combo counters, BurnEffect and firework prefabs, and the game clear and game over letter
 * sequences. Init must run first, because it finds every child object, clones the combo text into
 * a second copy and fetches sprites from the GameController's SpriteHolder. Most sequences are
 * chains of iTween tweens whose oncomplete callbacks name methods on this object. Those private
 * methods are therefore entered by message rather than by direct call. Both end sequences finish
 * by sending EndGameAnimeMessage to GameController.
 */
using UnityEngine;
using System.Collections;

public class EffectParentClass : MonoBehaviour {
	/// <summary>
	/// Ids passed through iTween's oncompleteparams so OnComplete can tell which banner finished;
	/// the switch there only acts on the win and lose ids.
	/// </summary>
	const int WIN_TEXT_TWEEN   = 0;
	const int LOSE_TEXT_TWEEN  = 1;
	const int COMBO_TWEEN      = 2;
	const int SCRATCH_TWEEN    = 3;

	GameObject fold;
	GameObject win;
	GameObject lose;
	GameObject scratch;
	Vector3 [] combo_home_pos;
	/// <summary>
	/// Start positions captured in Init, so each Move method can put its object back before
	/// replaying the tween.
	/// </summary>
	Vector3 fold_pos;
	Vector3 win_pos;
	Vector3 lose_pos;
	Vector3 scratch_pos;
	SpriteRenderer [] combo_num_sprite;
	Sprite [] combo_num_holder;
	Sprite [] game_end_alphabet;
	/// <summary>
	/// Indexed [copy, part]: two copies of the combo text, each with six parts (the number sprite
	/// plus five more), in the order they appear.
	/// </summary>
	GameObject [,] combo_objs;
	GameObject [] combo_electro;
	GameObject game_ctrl;
	/// <summary>
	/// Index of the combo copy used last; ComboAnimationStart flips it between 0 and 1 on every
	/// call, so back-to-back combos use different copies.
	/// </summary>
	int combo_text_num;

	public void Init () {
		//各エフェクトのゲームオブジェクトを取得
		fold     = transform.Find("FoldText").gameObject;
		win      = transform.Find("WinText").gameObject;
		lose     = transform.Find("LoseText").gameObject;
		scratch  = transform.Find("Scratch").gameObject;

		fold_pos    = fold.transform.position;
		win_pos     = win.transform.position;
		lose_pos    = lose.transform.position;
		scratch_pos = scratch.transform.position;

		//コンボ用（2つ表示なので 2 × 6文字列）
		GameObject combo2 = Instantiate(transform.Find("ComboText").gameObject) as GameObject;
		combo2.name   = "ComboText2";
		combo2.transform.parent = transform;
		string [] combo_prop_list = {"ComboNumber", "Combo1", "Combo2", "Combo3", "Combo4", "Combo5"};
		combo_home_pos = new Vector3[combo_prop_list.Length];
		combo_objs     = new GameObject[2, combo_home_pos.Length];
		for(int i = 0; i < combo_prop_list.Length; i++){
			// Home positions are read from the first copy only.
			combo_home_pos[i] = transform.Find("ComboText/" + combo_prop_list[i]).gameObject.transform.position;
			combo_objs[0, i]  = transform.Find  ("ComboText/" + combo_prop_list[i]).gameObject;
			combo_objs[1, i]  = transform.Find  ("ComboText2/" + combo_prop_list[i]).gameObject;
		}

		combo_electro = new GameObject[2];
		combo_electro[0] = transform.Find("ComboText/ComboElectroEffect").gameObject;
		combo_electro[1] = transform.Find("ComboText2/ComboElectroEffect").gameObject;

		//コンボ数用（スプライト）
		combo_num_sprite    = new SpriteRenderer[2];
		combo_num_sprite[0] = transform.Find("ComboText/ComboNumber").gameObject.GetComponent<SpriteRenderer>();
		combo_num_sprite[1] = transform.Find("ComboText2/ComboNumber").gameObject.GetComponent<SpriteRenderer>();
		// GameController must carry a SpriteHolder; its combo_num_holder is indexed by combo count
		// and game_end by the letter indices in the text patterns.
		SpriteHolder sprite_holder = GameObject.Find("GameController").GetComponent<SpriteHolder>();
		combo_num_holder    = sprite_holder.combo_num_holder;
		//ゲームクリア通知スプライト
		game_end_alphabet = sprite_holder.game_end;

		//扱うゲームオブジェクトの保存
		game_ctrl        = sprite_holder.gameObject;

		//初期化
		for(int i = 0; i < 6; i++)
		{
			// Every combo part starts hidden; ComboAnimationStart turns them on one by one.
			combo_objs[0, i].renderer.enabled=false;
			combo_objs[1, i].renderer.enabled=false;
		}
		combo_electro[0].renderer.enabled = false;
		combo_electro[1].renderer.enabled = false;
		combo_text_num = 0;
	}

	//ゲームクリア
	public void GameClearMove () {
		//進行度とイベントは、バトル終了時に操作するが、文字を表示するタイミングはバトル演出後。
		//なのでここで進行度とイベントの情報は見ていい！！
		int [] text_format;

		// Both counts come from JsonBattleData. When equal, the first pattern is used with 40
		// fireworks; otherwise the second is used with 15.
		if((int)JsonBattleData.json_data["battle"]["battle_count"] == (int)JsonBattleData.json_data["battle"]["max_battle_count"]){
			//ダンジョン最終バトル時
			int [] text_pattern = { 9, 10, 0, 4, 3, -1, 2, 5, 3, 0, 8};
			// The leading 9 is what GameClearMoveTween tests to show the telop prefab instead of
			// letters, so changing it changes which branch runs.
			text_format = text_pattern;

			//クリアエフェクト:花火エフェクトを作成（基準位置から、ランダムの角度・値でエフェクトの作成）
			StartCoroutine(MakeFireWorksEffect(40));
		}else{
			//ダンジョンクリア時
			int [] text_pattern = { 1, 0, 10, 10, 5, 3, -1, 2, 5, 3, 0, 8};
			text_format = text_pattern;

			//クリアエフェクト:花火エフェクトを作成（基準位置から、ランダムの角度・値でエフェクトの作成）
			StartCoroutine(MakeFireWorksEffect(15));
		}

		GameClearMoveTween(text_format);
	}

	void GameClearMoveTween (int [] num) {
		GameObject clear_parent_obj = GameObject.Find("GameEndText");

		// Only the pattern that begins with 9 takes this branch; the letter loop below is used for
		// the other pattern.
		if(num[0] == 9){
			//ミッション完了表示
			GameObject end_telop = Instantiate(Resources.Load<GameObject> ("Prefab/AnimationPrefab/GameClearTexts")) as GameObject;
			// A MoveBy of 0 moves nothing; it serves as a one-second timer whose completion hands
			// the telop to OnCompleteClear.
			iTween.MoveBy(end_telop, iTween.Hash("x",0f, "time", 1.0f, 
			                                     "oncomplete", "OnCompleteClear",
			                                     "oncompleteparams", end_telop,
			                                     "oncompletetarget", gameObject));
		}else{
			// The parent is placed at a fixed spot, and each letter then slides 10 units left from
			// there.
			clear_parent_obj.transform.position = new Vector3(9f, 3f, 3.5f);

			//決められた順番で文字を出現させる
			float delay = 0;
			for(int i = 0; i < num.Length; i++){
				// The delay is set before the -1 check, so a gap still uses up a 0.1 s slot. For
				// example, slot 6 starts 0.6 s in even though slot 5 is empty.
				delay = i * 0.1f;
				if(num[i] == -1)continue;

				// Slot i drives child EndText(i+1); a -1 slot leaves that child's sprite and
				// position unchanged.
				SpriteRenderer text = transform.Find("GameEndText/EndText" + (i + 1)).GetComponent<SpriteRenderer>(); 
				text.sprite = game_end_alphabet[num[i]];
				// Only the final slot gets the callback, so OnCompleteClear runs once, after the
				// last letter lands. If the last entry were -1, no callback would be set.
				if(i + 1 == num.Length){
					iTween.MoveBy(text.gameObject, iTween.Hash("x",-10, "time", 0.3f, "delay", delay, 
					                                           "easetype", iTween.EaseType.easeOutBack,
					                                           "oncomplete", "OnCompleteClear",
					                                           "oncompleteparams", clear_parent_obj,
					                                           "oncompletetarget", gameObject));
				}else{
					iTween.MoveBy(text.gameObject, iTween.Hash("x",-10, "time", 0.3f, "delay", delay, 
					                                           "easetype", iTween.EaseType.easeOutBack));
				}
			}
		}
	}

	//花火エフェクトの生成
	IEnumerator MakeFireWorksEffect (int fire_num) {
		//待ち
		yield return new WaitForSeconds(1);

		// The prefab is loaded after the one-second wait, so the first firework appears at about
		// 1.15 s.
		GameObject rsc_obj = Resources.Load<GameObject> ("Prefab/EffectPrefab/FireWorksPrefab");

		//一応、フレーム数を基にランダムな値を生成
		int seed = Time.frameCount;

		//生成位置の中心点までの距離,が小さい程画面の中央に生成
		Vector3 yardstick_pos = new Vector3(0f, 3.0f, 0f);
		// Seeding from Time.frameCount gives a different sequence on runs that start on different
		// frames.
		System.Random rand = new System.Random(seed);

		//ランダムで決定した角度(deg)を、rad変換
		float random_deg = rand.Next(0,360);
		// The start angle is a whole degree from 0 to 359, turned into radians.
		float random_rad = random_deg * Mathf.PI / 180;

		// Bursts come 0.15 s apart, so 40 bursts take 6 s after the first wait and 15 take 2.25 s.
		for(int i=0; i<fire_num; i++){
			yield return new WaitForSeconds(0.15f);

			//適度にランダムな位置に花火を表示（(-1,1)~(1,1)の(0.00,0.85)範囲内）
			//回転方向固定(公転にしたい)
			random_rad += 2.4f;

			//距離
			float random_dis = (rand.Next(0,20)-10) * 0.2f;

			//座標変換(x=rcosθ,y=rsinθ)
			float random_x = random_dis * Mathf.Cos(random_rad);
			float random_y = random_dis * Mathf.Sin(random_rad);

			//花火のサイズ変更
			float random_size = rand.Next(0,2);

			Vector3 random_pos  = new Vector3(random_x,random_y, 0f);
			// Bursts are centred on (0, 3, 0).
			Vector3 explode_pos = yardstick_pos + random_pos;

			GameObject firework = Instantiate(rsc_obj) as GameObject;
			firework.transform.position = explode_pos;
			firework.transform.localScale += new Vector3(random_size, random_size , 0f);
		}
	}
	
	public void GameOverMove (float time, AudioController audio_ctrl) {
		int [] text_pattern = { 4, 0, 6, 3, -1, 7, 11, 3, 8};
		StartCoroutine(GameOverMoveTween(text_pattern, time, audio_ctrl));
	}

	IEnumerator GameOverMoveTween (int [] num, float anime_delay, AudioController audio_ctrl) {
		// anime_delay lets the caller hold the sequence back before the music changes.
		yield return new WaitForSeconds(anime_delay);
		
		audio_ctrl.StopBGM();
		audio_ctrl.PlaySE(AudioController.SE_GAME_OVER);
		GameObject game_end_parent_obj = GameObject.Find("GameEndText"); 
		// The parent starts 9 units up, and each letter drops 8 units with a bounce.
		game_end_parent_obj.transform.position = new Vector3(0f, 9f, 3f);
		
		//決められた順番で文字を出現させる
		float delay = 0;
		// Maps each slot to its delay in 0.1 s steps, so letters fall out of left-to-right order.
		// For example, slot 1 waits 0.3 s and slot 2 waits 0.1 s. It must be at least as long as
		// num.
		int []appear_order = {0, 3, 1, 2, 0, 5, 7, 6, 8};
		for(int i = 0; i < num.Length; i++){
			delay = appear_order[i] * 0.1f;
			if(num[i] == -1)continue;
			
			SpriteRenderer text = transform.Find("GameEndText/EndText" + (i + 1)).GetComponent<SpriteRenderer>(); 
			text.sprite = game_end_alphabet[num[i]];
			// As in the clear sequence, only the last slot carries the callback that ends the
			// sequence.
			if(i + 1 == num.Length){
				iTween.MoveBy(text.gameObject, iTween.Hash("y",-8, "time", 1.5f, "delay", delay, 
				                                           "easetype", iTween.EaseType.easeOutBounce,
				                                           "oncomplete", "OnCompleteGameOver",
				                                           "oncompleteparams", game_end_parent_obj,
				                                           "oncompletetarget", gameObject));
			}else{
				iTween.MoveBy(text.gameObject, iTween.Hash("y",-8, "time", 1.5f, "delay", delay, 
				                                           "easetype", iTween.EaseType.easeOutBounce));
			}
		}
	}

	/// <summary>
	/// Entered from the clear tweens with either the telop or the GameEndText parent. It stops that
	/// object's tweens, adds a prompt object named TouchText, and then notifies GameController.
	/// </summary>
	void OnCompleteClear (GameObject telop) {
		iTween.Stop(telop);
		
		GameObject tap_touch = Instantiate (Resources.Load ("Prefab/AnimationPrefab/TouchTextPrefab")) as GameObject;
		tap_touch.name = "TouchText";

		GameObject.Find("GameController").SendMessage("EndGameAnimeMessage");
	}
		
	/// <summary>
	/// Same ending as the clear path but without the TouchText prompt.
	/// </summary>
	void OnCompleteGameOver (GameObject telop) {
		iTween.Stop(telop);
		GameObject.Find("GameController").SendMessage("EndGameAnimeMessage");
	}

	//main.csからfadeoutのコールバックでコールされる
	public void FoldTextMove () {
		//位置戻し
		fold.transform.position = fold_pos;
		//アルファ値戻し
		fold.renderer.material.color = new Color(1f, 1f, 1f, 1f);
		// FoldTextMoveNext runs when this completes and pushes the text right while fading it.
		// That is why position and alpha are restored first.
		iTween.MoveTo(fold, iTween.Hash("x", 0, "time", 0.75f, "easetype", iTween.EaseType.easeOutBack,
		                                "oncomplete", "FoldTextMoveNext", "oncompleteparams", 0, 
		                                "oncompletetarget", gameObject));
	}

	//並行処理の妨げになるので、PREFABから削除。
	void DestroyEffect (GameObject effect) {
		// Destroys whatever object is passed in.
		Destroy(effect);
	}

	//main.csからアニメーション終了タイミングで呼ばれる
	public void StopiTweenAfterDestroy () {
		//アニメーションしているオブジェクトを停止・その後削除
		iTween.Stop(win);
		// Tweens are stopped before each object is destroyed. Afterwards the banner and scratch
		// methods have no objects to act on, so this must come last.
		iTween.Stop(lose);
		iTween.Stop(fold);
		iTween.Stop(scratch);

		Destroy(win);
		Destroy(lose);
		Destroy(fold);
		Destroy(scratch);
	}
	//演出なので、値を操作しない
	void FoldTextMoveNext () {
		// Both tweens start together, so the text fades as it slides out.
		iTween.MoveTo(fold, iTween.Hash("x", 6, "time", 0.2f, "easetype", iTween.EaseType.easeInExpo));
		iTween.FadeTo(fold, iTween.Hash("alpha", 0, "time", 0.25f, "easetype", iTween.EaseType.linear));
	}
	
	public void WinTextMove () {
		// A replay stops the previous win tween first, so two MoveTo tweens do not fight over the
		// same object.
		if(iTween.Count(win) > 0){
			iTween.Stop(win);
		}
		//位置戻し
		win.transform.position = win_pos;
		// Waits Constants.turn_up_time, then moves to z -1. OnComplete then sends it to z -11
		// after a further 0.6 s.
		iTween.MoveTo(win, iTween.Hash("z", -1, "time", 0.35f, "easetype", iTween.EaseType.easeInExpo,
		                               "oncomplete", "OnComplete", "oncompleteparams", WIN_TEXT_TWEEN, 
		                               "oncompletetarget", gameObject,
		                               "delay", Constants.turn_up_time,
		                               "name", "win_anime"));
	}

	//コンボアニメーション
	public void ComboAnimation (float delay, int combo) {
		//コンボ数の演出
		StartCoroutine(ComboAnimationStart(delay, combo));
		//燃えるエフェクトを作る
		StartCoroutine(MakeBurnEffect(delay));
	}
	
	//演出なので、値を操作しない
	public IEnumerator ComboAnimationStart (float delay, int combo_num) {
		//コンボ数文字
		yield return new WaitForSeconds(delay);
		// The voice is played once the delay has passed, in step with the first combo part.
		game_ctrl.SendMessage("PlayWinVoiceSE");

		//SPRITE表示
		if(combo_text_num == 1){
			combo_text_num = 0;
		}else{
			combo_text_num = 1;
		}
		// A local copy is kept because combo_text_num can flip if another combo starts during the
		// waits below.
		int text_num = combo_text_num;
		// combo_num indexes combo_num_holder directly, so it must lie inside that array.
		combo_num_sprite[text_num].sprite = combo_num_holder[combo_num];
		
		//非表示
		for(int i = 0; i < 6; i++){
			combo_objs[text_num, i].renderer.enabled=false;
		}

		//電撃は上に重なっている表示スクリーンから透過度を変更しながら、操作する
		//操作する対象(電撃のアルファ値を上げ、上に重なっている表示スクリーンを透過度を0%にする）
		iTween.FadeTo(combo_electro[text_num].transform.parent.gameObject, iTween.Hash("alpha", 1, "time", 0));
		combo_electro[text_num].renderer.enabled = true;

		//StartCoroutineにすることで、並行処理になる
		for(int i = 0; i < 6; i++){
			// Parts appear 0.1 s apart, each shrinking from 4.5 times its size to 1 over 0.2 s.
			yield return new WaitForSeconds(0.1f);
			//自身の描画をオン
			combo_objs[text_num, i].renderer.enabled=true;

			//最後のみ文字を移動させない
			if(i == 5){
				//スケールの初期化
				combo_objs[text_num, i].transform.localScale = Vector3.one;
				//サイズの操作
				iTween.ScaleFrom(combo_objs[text_num, i], iTween.Hash("x", 4.5f, "y", 4.5f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
				//透過度のみ操作するので、PARENT直下のSprite画像に限り透過度を０にする
				iTween.FadeTo (combo_objs[text_num, i].transform.parent.gameObject, iTween.Hash ("alpha", 0, "time", 0.15f, "delay", 0.5f, 
				                                           "easetype",  iTween.EaseType.linear,
				                                           "oncomplete", "OnCompleteComboTween", "oncompleteparams", text_num,
				                                           "oncompletetarget", gameObject));
			}else{
				//スケールの初期化
				combo_objs[text_num, i].transform.localScale = Vector3.one;
				//サイズの操作
				iTween.ScaleFrom(combo_objs[text_num, i], iTween.Hash("x", 4.5f, "y", 4.5f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
			}
		}
	}

	/// <summary>
	/// The prefab is loaded before the wait so the first burst appears right after the delay.
	/// </summary>
	IEnumerator MakeBurnEffect (float delay) {
		GameObject rsc_obj = Resources.Load<GameObject> ("Prefab/EffectPrefab/BurnEffect");

		//待ち
		yield return new WaitForSeconds(delay);

		GameObject burn1 = Instantiate(rsc_obj) as GameObject;
		// Three bursts at x -1, 0 and 1 along y -2.7, each 0.2 s after the one before.
		burn1.transform.position = new Vector3(-1f, -2.7f, 0f);

		//待ち
		yield return new WaitForSeconds(0.2f);

		GameObject burn2 = Instantiate(rsc_obj) as GameObject;
		burn2.transform.position = new Vector3(0f, -2.7f, 0f);

		//待ち
		yield return new WaitForSeconds(0.2f);

		GameObject burn3 = Instantiate(rsc_obj) as GameObject;
		burn3.transform.position = new Vector3(1f, -2.7f, 0f);
	}

	public void LoseTextMove () {
		if(iTween.Count(lose) > 0){
			iTween.Stop(lose);
		}
		//位置戻し
		lose.transform.position = lose_pos;
		// Restores full alpha, because LoseTextMovePart2 fades the text to 0.
		iTween.FadeTo(lose, iTween.Hash("alpha", 1f, "time", 0.01f));
		// Waits Constants.turn_up_time, drops to y 0, and then hands off to LoseTextMovePart2.
		iTween.MoveTo(lose, iTween.Hash("y", 0, "time", 0.7f, "easetype", iTween.EaseType.easeOutQuad,
		                                "oncomplete", "LoseTextMovePart2",
		                                "oncompletetarget", gameObject,
		                                "delay", Constants.turn_up_time,
		                                "name", "lose_anime"));
	}

	void LoseTextMovePart2 () {
		// Rises to y 6 while fading out; on completion OnComplete moves it to z -8 at once.
		iTween.MoveTo(lose, iTween.Hash("y", 6, "time", 0.3f, "easetype", iTween.EaseType.easeInExpo,
		                                "oncomplete", "OnComplete", "oncompleteparams", LOSE_TEXT_TWEEN, 
		                                "oncompletetarget", gameObject,
		                                "name", "lose_anime"));
		iTween.FadeTo(lose, iTween.Hash("alpha", 0f, "time", 0.3f));
	}

	//main.csからダメージ演出用
	public void ScratchAnimationFromGcObj (GameObject caller, float turn_up_time) {
		// The scratch is hidden and reset until ReadyForScratch shows it.
		scratch.renderer.enabled = false;
		scratch.transform.position = scratch_pos;
		// The move starts after turn_up_time + 0.2 s and runs 0.2 s.
		iTween.MoveTo(scratch, iTween.Hash("x", -7, "y", -6, "time", 0.2f, 
		                                   "delay", turn_up_time + 0.2f, "easetype", iTween.EaseType.linear));
		// Its duration equals the move's delay, so it acts as a timer: ReadyForScratch fires just
		// as the scratch starts moving.
		iTween.ColorTo(scratch, iTween.Hash("a", 1f, "time", turn_up_time + 0.2f, 
		                                    "oncomplete", "ReadyForScratch", "oncompletetarget", gameObject));
	}

	void ReadyForScratch () {
		game_ctrl.SendMessage("PlaySE", AudioController.SE_DAMAGE);
		game_ctrl.SendMessage("PlayLoseVoiceSE");
		scratch.renderer.enabled = true;
	}

	//演出なので、値を操作しない
	void OnComplete (int iTween_id) {
		// Ids other than the win and lose ids fall through and do nothing.
		switch(iTween_id){
		case WIN_TEXT_TWEEN:
			iTween.MoveTo(win, iTween.Hash("z", -11, "time", 0f, "delay", 0.6f));
			break;
		case LOSE_TEXT_TWEEN:
			iTween.MoveTo(lose, iTween.Hash("z", -8, "time", 0));
			break;
		}
	}

	/// <summary>
	/// The parameter hides the field of the same name; it holds the copy index passed through
	/// oncompleteparams.
	/// </summary>
	void OnCompleteComboTween (int combo_text_num) {
		combo_electro[combo_text_num].renderer.enabled = false;
	}
}
