/*
 * Drives the battle header: the quest background, a medal counter, a treasure counter with its box
 * sprite, a medal particle burst and the intro animations for normal, tutorial and boss battles.
 * InitChildren must run first, because it finds the scene objects, records their home positions
 * and allocates the digit renderer arrays that every other method uses. Animations are chained
 * through iTween oncomplete callbacks aimed back at this GameObject: OnCompleteTween dispatches on
 * the integer ids declared below, and StartBossBattleTextAnimation2 re-enters itself with the next
 * step number. The end of each intro is reported by sending EndStartAnimeMessage to the object
 * named GameController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeaderParentClass : MonoBehaviour{

	// アニメーションの番号
	const int START_BATTLE_TEXT_TWEEN = 0,
	          QUEST_STAGE_MOVE = 1,
	          START_BOSS_BATTLE_TEXT_TWEEN = 2,
	          MAKE_BOSS_BATTLE_TWEEN = 3,
	          START_BATTLE_QUEST_FADE_IN_TWEEN = 4,
	          START_BATTLE_QUEST_FADE_OUT_TWEEN = 5,
	          MEDAL_PARTICLE_TWEEN = 6,
	          START_BOSS_BATTLE_TEXT_TWEEN2 = 7;
	// 子オブジェクト
	public GameObject medal;
	public GameObject tresure;
	public GameObject quest_stage;
	GameObject quest_mask;
	GameObject warn_text;
	// 子オブジェクトコンポーネント
	ParticleSystem medal_particle;
	// FrameSprite
	Sprite[] times_numbers;
	// 数字FrameSprite
	SpriteRenderer[] medal_number,
	                 tresure_number;

	// ポジションの保存
	Vector3 stage_home_pos,
	        medal_p_home_pos;
	/// <summary>
	/// Static, so one value is shared by every instance of this class; it is overwritten by each
	/// InitChildren call.
	/// </summary>
	public static Vector3 tresure_home_pos;

	//================================================
	// 
	// 子オブジェクトの初期化関数
	//
	//================================================
	public void InitChildren(){
		// These are scene-wide name lookups rather than child lookups, so each name has to be
		// unique in the scene.
		medal = GameObject.Find("Medal").gameObject;
		tresure = GameObject.Find("Tresure").gameObject;
		quest_stage = GameObject.Find("QuestStage").gameObject;
		quest_mask = GameObject.Find("QuestBackgroundMask").gameObject;
		warn_text = GameObject.Find("WarningImage").gameObject;

		// 子オブジェクトコンポーネント初期化
		medal_particle = transform.Find("MedalParticle").particleSystem;
		// Draws the medal particles in BackGroundLayer at order 2, rather than on the default
		// layer.
		medal_particle.renderer.sortingLayerName = "BackGroundLayer";
		medal_particle.renderer.sortingOrder = 2;
		// Home座標設定
		medal_p_home_pos = medal_particle.transform.position;
		// Home positions are captured before any tween moves these objects, so later resets return
		// them to their starting spots.
		stage_home_pos = quest_stage.transform.position;
		tresure_home_pos = tresure.transform.position;

		// スプライトの初期化
		times_numbers = GameObject.Find("GameController").GetComponent<SpriteHolder>().times_number;

		// Objの初期化
		medal_number = new SpriteRenderer[5];
		// ResetMedal and ResetTresure fill these arrays by index, so they must be called after the
		// arrays are allocated.
		tresure_number = new SpriteRenderer[3];
		ResetMedal();
		ResetTresure();

		// クエストの背景画像を設定
		SetStageImage(JsonBattleData.background);
	}

	//================================================
	// 
	// ステージの背景設定
	//
	//================================================
	void SetStageImage(Sprite image){
		quest_stage.GetComponent<SpriteRenderer>().sprite = image;
	}

	//================================================
	// 
	// 背景の配置設定
	//
	//================================================
	public void SetStagePositionAndScale(){
		// クエスト背景の位置初期化
		quest_stage.transform.position = stage_home_pos;
		quest_stage.transform.localScale = Vector3.one;
	}

	//================================================
	// 
	// 背景の演出開始
	//
	//================================================
	public void StartQuestStageAnime(){
		// Zooms the background to 1.6x over 2 seconds; when it finishes, OnCompleteTween receives
		// QUEST_STAGE_MOVE.
		iTween.ScaleTo(quest_stage,iTween.Hash("x",1.6f, "y",1.6f, "time",2f,"easetype",iTween.EaseType.easeInQuad, "oncomplete","OnCompleteTween","oncompleteparams",QUEST_STAGE_MOVE,"oncompletetarget",gameObject));
		// Brings alpha to 1 over 0.4s, then calls PieceOfQuestStageAnime with the stage object as
		// its parameter.
		iTween.ColorTo(quest_stage,iTween.Hash("a",1f,"time",0.4f, "oncomplete", "PieceOfQuestStageAnime", "oncompleteparams", quest_stage, "oncompletetarget", gameObject));
	}

	//================================================
	// 
	// バトル開始演出
	//
	//================================================
	public void PieceOfQuestStageAnime(GameObject stage){
		// Bobs 0.1 units down and back every 0.18s forever with pingpong; only iTween.Stop on the
		// stage or SetStagePositionAndScale's reset ends or undoes it.
		iTween.MoveBy(stage,iTween.Hash("y",-0.1f,"time",0.18f,"looptype","pingpong","easetype",iTween.EaseType.easeInOutQuad, "name", "BackGroundWalkAnime"));
	}

	// 通常のバトルテキスト開始関数
	public void StartBattleTextAnimation(){
		StartQuestStageAnime();
		
		// バトルスタートテキストのロード（プレハブ化したゲームオブジェクト）
		GameObject battle_text_obj = Instantiate(Resources.Load("Prefab/AnimationPrefab/BattleStartText")) as GameObject;
		// フェードインフェードアウトアニメーション開始
		battle_text_obj.GetComponent<BattleStartTextClass>().StartStandardBattleText(gameObject, (int)JsonBattleData.json_data["battle"]["battle_count"], (int)JsonBattleData.json_data["battle"]["max_battle_count"]);
	}
	
	//================================================
	// 
	// 2段画面に対してのメソッド
	//
	//================================================
	
	// 演出開始前に2段目画面を暗く
	void FadeQuestMask1Of2(){
		// Starts the mask fully transparent so the 0.1s fade that follows goes from 0 to 1.
		quest_mask.renderer.material.color = new Color(1f,1f,1f,0f);
		quest_mask.renderer.enabled = true;
		iTween.FadeTo(quest_mask, iTween.Hash("alpha", 1f, "time", 0.1f, "oncomplete", "FadeQuestMask2Of2", "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
	}
	
	// 演出が終わったときに2段目画面を元に戻す
	void FadeQuestMask2Of2(){
		// The game is told the intro has ended at the moment the mask is fully opaque, before the
		// 0.3s fade back out.
		OnCompleteTween(START_BATTLE_QUEST_FADE_IN_TWEEN);
		iTween.FadeTo(quest_mask, iTween.Hash("alpha", 0f, "time", 0.3f, "oncomplete", "BackGroundWalkAnimePiece", "oncompleteparams", START_BATTLE_QUEST_FADE_OUT_TWEEN, "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
	}

	//================================================
	// 
	// ボスバトルテキスト開始関数
	//
	//================================================
	public void StartBossBattleTextAnimation(){
		StartQuestStageAnime();
		
		// Duration of the warning text fade-out, which begins after a 2.4s delay.
		float time = 0.25f;

		warn_text.renderer.enabled = true;
		quest_mask.renderer.enabled = true;
		// Both the sprite colour and the material colour get the same reddish tint at 0.55 alpha,
		// so the pulsing FadeFrom below works from that tint.
		quest_mask.GetComponent<SpriteRenderer>().color = new Color(0.835f, 0.266f, 0.188f, 0.55f);
		quest_mask.GetComponent<SpriteRenderer>().material.color = new Color(0.835f, 0.266f, 0.188f, 0.55f);
		
		// Pulses from alpha 0 up to the set alpha every 0.8s and keeps looping until
		// OnCompleteTween(MAKE_BOSS_BATTLE_TWEEN) stops it.
		iTween.FadeFrom(quest_mask, iTween.Hash("alpha", 0.0f, "time", 0.8f, "looptype", "pingpong", "easetype", iTween.EaseType.linear));
		iTween.FadeFrom(warn_text, iTween.Hash("alpha", 0.0f, "time", 0.8f, "looptype", "pingpong", "easetype", iTween.EaseType.linear));
		
		iTween.ColorTo(warn_text, iTween.Hash("a", 0f, "time",time,"delay",2.4f));
		// At 2.4s this callback stops the background zoom and bob.
		iTween.MoveTo(warn_text,iTween.Hash("x",0f, "time",2.4f,"oncomplete","OnCompleteTween","oncompleteparams",START_BOSS_BATTLE_TEXT_TWEEN,"oncompletetarget",gameObject));
		// Finishes at 2s, before the move above, so the boss effect object is created while the
		// warning is still moving.
		iTween.ScaleTo(warn_text, iTween.Hash("x", 1f, "time",2f, "oncomplete", "OnCompleteTween","oncompleteparams",START_BOSS_BATTLE_TEXT_TWEEN2,"oncompletetarget",gameObject));
	}

	// 画面の遷移を行って演出を頑張ってみる
	public void StartBossBattleTextAnimation2(int anime_step){
		// Runs as a step machine: each step's final fade calls this method again with the next
		// number, via oncompleteparams. From the start, step 6 runs after about 4.5s.
		switch(anime_step){
		case 0:
			StartQuestStageAnime();

			warn_text.renderer.enabled = true;
			quest_mask.renderer.enabled = true;
			
			// 色を暗めに指定して始める
			quest_mask.GetComponent<SpriteRenderer>().material.color = new Color(0.835f, 0.266f, 0.188f, 0.0f);
			// Alpha 0 here makes the FadeTo in this step a fade-in, starting from invisible.
			warn_text.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
			
			// filterをかける
			iTween.FadeTo(quest_mask, iTween.Hash("alpha", 0.55f, "time", 0.8f, "easetype", iTween.EaseType.linear));
			// Only the warn_text fade carries the callback; the mask fade has the same 0.8s
			// length, so both end together.
			iTween.FadeTo(warn_text, iTween.Hash("alpha", 1.0f, "time", 0.8f, "easetype", iTween.EaseType.linear, "oncomplete", "StartBossBattleTextAnimation2", "oncompleteparams", 1, "oncompletetarget", gameObject));
			break;
		case 1:
			// フィルターを解除する
			iTween.FadeTo(quest_mask, iTween.Hash("alpha", 0f, "time", 0.8f, "easetype", iTween.EaseType.linear));
			iTween.FadeTo(warn_text, iTween.Hash("alpha", 0f, "time", 0.8f, "easetype", iTween.EaseType.linear, "oncomplete", "StartBossBattleTextAnimation2", "oncompleteparams", 2, "oncompletetarget", gameObject));
			break;
		case 2:
			// フィルターをかける
			iTween.FadeTo(quest_mask, iTween.Hash("alpha", 0.55f, "time", 0.8f, "easetype", iTween.EaseType.linear));
			iTween.FadeTo(warn_text, iTween.Hash("alpha", 1.0f, "time", 0.8f, "easetype", iTween.EaseType.linear, "oncomplete", "StartBossBattleTextAnimation2", "oncompleteparams", 3, "oncompletetarget", gameObject));
			break;
		case 3:
			// パーティクルをインスタンス化
			GameObject particleObj = Instantiate(Resources.Load("Prefab/EffectPrefab/BossAnimePrefab3")) as GameObject;
			// Renamed so that step 7 can find it with GameObject.Find.
			particleObj.name = "BossAnimeObject";

			iTween.FadeTo(warn_text, iTween.Hash("alpha",0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
		
			// The 0.1s delay lets the warning text vanish first, and then the mask flashes to full
			// opacity.
			iTween.FadeTo(quest_mask, iTween.Hash("alpha", 1.0f, "time", 0.2f, "delay", 0.1f, "oncomplete", "StartBossBattleTextAnimation2", "oncompleteparams", 4, "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
			break;
		case 4:
			// Stops the looping bob and zoom before snapping the background back, so no running
			// tween moves it off the home position again.
			iTween.Stop(quest_stage);
			SetStagePositionAndScale();

			iTween.FadeTo(quest_mask, iTween.Hash("alpha", 0f, "time", 0.3f, "oncomplete", "StartBossBattleTextAnimation2", "oncompleteparams", 5, "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
			break;
		case 5:
			// The mask is already at 0 alpha, so this 1.3s fade only serves as a timer before step
			// 6.
			iTween.FadeTo(quest_mask, iTween.Hash("alpha", 0f, "time", 1.3f, "oncomplete", "StartBossBattleTextAnimation2", "oncompleteparams", 6, "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
			break;
		case 6:
			GameObject.Find("GameController").SendMessage("EndStartAnimeMessage");
			iTween.FadeTo(quest_mask,iTween.Hash("alpha",0f,"time",0.2f,"oncomplete","StartBossBattleTextAnimation2","oncompleteparams",7,"oncompletetarget",gameObject,"easetype",iTween.EaseType.linear));
			break;
		case 7:
			iTween.Stop(quest_mask);
			iTween.Stop(warn_text);
			// After this, quest_mask and warn_text refer to destroyed objects, so no method that
			// uses them should be called again.
			Destroy(quest_mask);
			Destroy(warn_text);
			GameObject.Find("BossAnimeObject").particleSystem.Stop(true);
			break;
		}
	}

	// ボスのアニメーションのオブジェクトを作る
	void MakeBossBattleAnimeObj(){
		//  背景を元の位置まで戻す
		SetStagePositionAndScale();

		// Resets the stage first, since the boss text's callback has only stopped its tweens and
		// left it scaled and offset.
		GameObject boss_anime_obj = Instantiate(Resources.Load("Prefab/EffectPrefab/BossAnimePrefab2")) as GameObject;
		boss_anime_obj.name = "BossAnimeObject";
		// Its arrival at x 0 after 2s triggers the final cleanup case in OnCompleteTween.
		iTween.MoveTo(boss_anime_obj, iTween.Hash("x", 0f, "time", 2f, "oncomplete", "OnCompleteTween", "oncompleteparams",MAKE_BOSS_BATTLE_TWEEN, "oncompletetarget", gameObject));
	}
	
	//================================================
	// 
	// 最初のバトルのみの演出
	//
	//================================================
	public void TutrialStartBattleTextAnimation1(){
		// Same as StartBattleTextAnimation, except that the text object gets no battle counts.
		StartQuestStageAnime();
		
		// バトルスタートテキストのロード（プレハブ化したゲームオブジェクト）
		GameObject battle_text_obj = Instantiate(Resources.Load("Prefab/AnimationPrefab/BattleStartText")) as GameObject;
		// フェードインフェードアウトアニメーション開始
		battle_text_obj.GetComponent<BattleStartTextClass>().StartTutrialBattleText(gameObject);
	}

	//================================================
	// 
	// メダルの初期化
	//
	//================================================
	public void ResetMedal(){
		// Expects children named Medal/Medal0 to Medal/Medal4 under this transform; only slot 0
		// stays visible and shows the digit 0.
		for(int i=0;i<5;i++){
			medal_number[i] = transform.Find("Medal/Medal"+i).gameObject.GetComponent<SpriteRenderer>();
			if(i!=0){
				medal_number[i].enabled = false;
			}
		}
		// times_numbers is indexed by digit value, so it needs at least ten sprites, 0 to 9.
		medal_number[0].sprite = times_numbers[0];
	}

	//================================================
	// 
	// メダルを設定
	//
	//================================================
	public void SetMedalCount(int medal_count){
		int count = medal_count;
		// Caps at five digits, to match the five renderers.
		if(count>=99999){
			count = 99999;
		}
		int keta = count.ToString().Length;

		// Digits are written left to right from slot 0: for 42, slot 0 shows 4 and slot 1 shows 2;
		// slots beyond the digit count are left as they were.
		for(int i=0; i<keta; i++){
			medal_number[i].enabled = true;
			medal_number[i].sprite = times_numbers[int.Parse(count.ToString().Substring(i,1))];
		}
	}

	//================================================
	// 
	// メダルのパーティクルを動かす関数
	//
	//================================================
	public void MedalAnimationStart(float delay){
		StartCoroutine(MedalAnimation(delay));
	}

	// コルーチン
	public IEnumerator MedalAnimation(float delay){
		// 音楽
		GameObject.Find("GameController").gameObject.SendMessage("PlaySE",AudioController.SE_HEAL);
		
		// The sound effect plays at once; only the particle motion waits for the delay.
		yield return new WaitForSeconds(delay);

		medal_particle.Play();
		// 滑らかに動く動作を３点より定義
		Vector3[] path = {medal_p_home_pos,
						  new Vector3((medal_p_home_pos.x-0.2f),(medal_p_home_pos.y-0.3f),0),
						  new Vector3((medal_p_home_pos.x+0.7f),(medal_p_home_pos.y-0.01f),0),
						 };
		// Moves from home through a point 0.2 left and 0.3 down to a point 0.7 right of home in
		// 0.7s, with z forced to 0 on the last two points; MEDAL_PARTICLE_TWEEN then resets it.
		iTween.MoveTo(medal_particle.gameObject,iTween.Hash("path",path,"time",0.7f,"easetype",iTween.EaseType.easeOutCubic,"oncomplete","OnCompleteTween","oncompleteparams",MEDAL_PARTICLE_TWEEN,"oncompletetarget",gameObject));
	}

	//================================================
	// 
	// tresureの初期化関数
	//
	//================================================
	public void ResetTresure(){
		// Expects children Tresure/Tresure0 to Tresure/Tresure2, with slot 0 showing the digit 0
		// after a reset.
		for(int i=0;i<3;i++){
			tresure_number[i] = transform.Find("Tresure/Tresure"+i).gameObject.GetComponent<SpriteRenderer>();
			if(i!=0){
				tresure_number[i].enabled = false;
			}
		}
		tresure_number[0].sprite = times_numbers[0];
	}

	//================================================
	// 
	// tresureの設定をする関数
	//
	//================================================
	public void SetTresureCount(int tresure_count){
		int count = tresure_count;
		// Caps at three digits, to match the three renderers.
		if(count>=999){
			count = 999;
		}
		int keta = count.ToString().Length;
		// Slots are filled in reverse of the medal counter: slot 0 gets the last digit. For 123
		// (keta 3), i=2 takes '1', i=1 takes '2' and i=0 takes '3'.
		for(int i=keta-1; i>=0; i--){
			tresure_number[i].enabled = true;
			tresure_number[i].sprite = times_numbers[int.Parse(count.ToString().Substring(keta-i-1,1))];
		}
	}

	//================================================
	// 
	// 宝箱を開ける関数
	//
	//================================================
	public void OpenTreasureBox(){
		// Index 1 of SpriteHolder.treasure_box is used for the open box, and index 0 for the
		// closed one below.
		tresure.GetComponent<SpriteRenderer>().sprite = GameObject.Find("GameController").GetComponent<SpriteHolder>().treasure_box[1];
	}
	
	//================================================
	// 
	// 宝箱を閉じる関数
	//
	//================================================
	public void CloseTreasureBox(){
		tresure.GetComponent<SpriteRenderer>().sprite = GameObject.Find("GameController").GetComponent<SpriteHolder>().treasure_box[0];
	}
	
	//================================================
	// 
	// Tween終了時のメッセージ
	//
	//================================================
	public void OnCompleteTween(int tween_id){
		// Ids not listed here fall through without effect.
		switch(tween_id){
		case START_BATTLE_QUEST_FADE_IN_TWEEN:	// 演出が終わったメッセージを送る
			GameObject.Find("GameController").SendMessage("EndStartAnimeMessage");
			break;
		case START_BATTLE_QUEST_FADE_OUT_TWEEN:	// マスクを外す
			// マスクを消す
			quest_mask.renderer.enabled = false;
			// マスクを真っ白に
			quest_mask.renderer.material.color = Color.white;
			break;
		case QUEST_STAGE_MOVE:	// 背景の移動を止める
			// Runs when the 2s zoom ends; the pingpong bob started by PieceOfQuestStageAnime keeps
			// going.
			iTween.Init(quest_stage);
			break;
		case START_BOSS_BATTLE_TEXT_TWEEN:	// 背景の移動を止める
			iTween.Stop(quest_stage);
			break;
		case START_BOSS_BATTLE_TEXT_TWEEN2:	// ボスのアニメーションを作る
			MakeBossBattleAnimeObj();
			break;
		case MAKE_BOSS_BATTLE_TWEEN:	// ボススタートのメッセージを送る
			iTween.Stop(quest_mask);
			iTween.Stop(warn_text);
			Destroy(quest_mask);
			Destroy(warn_text);
			// Stops every running iTween in the scene, not just those on this object.
			iTween.Stop();
			// Stops the boss effect's particles, with child systems included, by looking it up by
			// the name given in MakeBossBattleAnimeObj.
			GameObject.Find("BossAnimeObject").particleSystem.Stop(true);
			GameObject.Find("GameController").SendMessage("EndStartAnimeMessage");
			break;
		case MEDAL_PARTICLE_TWEEN:
			// Puts the emitter back at its home position so the next MedalAnimation starts its
			// path from there.
			medal_particle.transform.position = medal_p_home_pos;
			medal_particle.Stop();
			break;
		}
	}

	//================================================
	// 
	// バトルテキスト終了時のメッセージ
	//
	//================================================
	public void OnCompleteBattleTextAnime(GameObject text_obj){
		// The mask fade is started before the text object is destroyed.
		FadeQuestMask1Of2();
		Destroy(text_obj);
	}
}
