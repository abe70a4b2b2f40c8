/*
 * Runs one battle screen as a per-frame state machine. Update switches on step, each case sets
 * next_step, and at the end of the frame next_step replaces step unless it is NONE, so a
 * transition takes effect on the next frame. SHUFFLE_END, CardShuffle and EndTurnUpCardMessage
 * assign step directly instead. Battle state lives in the static JsonBattleData.json_data tree;
 * this class reads it and writes combo, current number, hit points and counters straight into it,
 * then posts it through SaveJsonData. Touches become selection codes in checkTouch, ChangeStep
 * maps them to UPDATE_DATA or MODAL, and animation objects report back through public callbacks
 * that set the flags the steps poll.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using Utilities;

using LitJson;

/// <summary>
///ゲームコントローラー　
///
/// </summary>
[RequireComponent (typeof(JsonBattleData))]
[RequireComponent (typeof(Constants))]

public class GameController : MonoBehaviour 
{

	/// <summary>
	/// Window in seconds for a swipe that began on CardFront to count as a flick; flick_timer
	/// counts down from it on each checkTouch call while flick_flg is set.
	/// </summary>
	const float FLICK_TIME  = 0.8f;
	/// <summary>
	/// Seconds a finger must stay on a bubble or a card before the long-tap action fires;
	/// long_tap_timer counts down from this value.
	/// </summary>
	const float LONG_TAP_TIME  = 0.7f;
	/// <summary>
	/// Delay before the SHUFFLE step fades cards out, and also the duration passed to the medal
	/// animation after a perfect all-out attack.
	/// </summary>
	const float SHUFFLE_TIME  = 0.3f;
	/// <summary>
	/// Seconds GameNowLoadingTimeOut lets a wait run before it calls WebViewController.IsWwwError.
	/// </summary>
	const float TIME_OUT = 15.0f;
	//使用
	#region private field
	private STEP step;
	/// <summary>
	/// Pending transition. NONE means stay in the current step; Update copies any other value into
	/// step at the end of the frame and resets this to NONE.
	/// </summary>
	private STEP next_step;
	/// <summary>
	/// Which small modal MODAL opens. checkTouch or the modal handlers set it together with
	/// modal_btn_num before MODAL is entered.
	/// </summary>
	private ModalParentClass.MODAL_ID modal_id;
	/// <summary>
	/// Button count for the next modal; MODAL consumes it in SetSmallModal and sets it to -1.
	/// </summary>
	private int modal_btn_num;
	
	/// <summary>
	/// False until a battle has ended with all animations done in WAIT. It stops a second Start
	/// call from looking up the modal and audio objects again, and it makes LOADING use GAMEINIT
	/// instead of START_ANIME_PLAY for the next battle.
	/// </summary>
	private bool init_flg = false;
	
	/// <summary>
	///次の戦闘に続くのか
	///<br>マップ画面を起動するときはfalse</br>
	/// </summary>
	public static bool continueBattle = false;
	/// <summary>
	/// Set by NextHome just before scene 0 is loaded; Start clears it.
	/// </summary>
	public static bool game_stage_end = false;
	
	/// <summary>
	/// One-based enemy index used as the JSON enemy key and passed to Controller.TSearch and
	/// SklTSearch; enemy_parent.SetTarget gets it minus one.
	/// </summary>
	public static int enemy_lock_on = 1;
	/// <summary>
	/// Cleared whenever a target is chosen. While it is true and a target is set,
	/// UpdateAfterTeamAttack drops the target after the next team attack.
	/// </summary>
	public static bool enemy_end_next = false;
	
	/// <summary>
	///現在の数
	/// </summary>
	public static int currentNumber = 0;
	
	/// <summary>
	///戦闘が終了するかどうか
	/// </summary>
	public static bool clear_flag = false, gameover_flag = false;

	/// <summary>
	/// Set by EndStartAnimeMessage; START_ANIME_PLAYING polls it and clears it before moving on.
	/// </summary>
	private bool start_anime_end_flg = false;
	/// <summary>
	/// Set by EndGameAnimeMessage. GAMECLEAR accepts a touch only after it is set, and
	/// GAMEOVER_SET_MODAL waits for it before opening the continue modal.
	/// </summary>
	private bool game_end_anime_flg = false;
	
	/// <summary>
	///次の数を推測する回数
	/// </summary>
	private int combo = 0;
	
	/// <summary>
	/// True once a fold has been used. UpdateBattleData then ignores further folds and the fold
	/// modal opens with one button instead of two; SHUFFLE_END clears it, and continue or save
	/// loads take it from NativePlugin.
	/// </summary>
	private bool foldFlag = false;
	/// <summary>
	///選ぶ
	///<br> 選んだ結果は-1です</br>
	/// </summary>
	private int select = Constants.NONE;
	
	/// <summary>
	/// Makes DropInAnimationEnd close the treasure box and refresh the count only once per battle;
	/// Start resets it.
	/// </summary>
	private bool treasureFlag;
	/// <summary>
	/// When true after the switch, Update routes to the clear or game-over steps; GAMECLEAR also
	/// uses it to run its save and coroutine only once.
	/// </summary>
	private bool gameEndFlag = false;
	/// <summary>
	/// Set by EndTurnUpCardMessage on a perfect run. While it is set and the step is neither
	/// PERFECT nor PERFECT_ANIMATION, Update forces PERFECT; EndPerfectAnimeMessage clears it.
	/// </summary>
	private bool perfect_anime_flg = false;
	
	/// <summary>
	/// Screen point where a press on CardFront began; at touch end it is compared with
	/// outputPosition to pick the flick direction.
	/// </summary>
	private Vector2 inputPosition;
	private Vector2 outputPosition;
	private bool flick_flg;
	private float flick_timer;
	/// <summary>
	/// Name of what a touch began on (CardFront, or the parent of a Bubble). For a skill request it
	/// is replaced by the digit 1 to 6, which checkTouchForModal parses.
	/// </summary>
	private string delta_btn;
	private float long_tap_timer;
	/// <summary>
	/// Finger that opened the skill-check modal with a long tap; when that finger lifts, the modal
	/// is cleared. -1 means none.
	/// </summary>
	private int finger_id = -1;
	/// <summary>
	/// Counts down in SHUFFLE; DestroyCardAfterFadeOut is called only after it drops below zero.
	/// </summary>
	private float shuffle_timer;
	/// <summary>
	/// Seconds GameNowLoadingTimeOut has accumulated during the current wait.
	/// </summary>
	private float time = 0;
	/// <summary>
	/// Set when a battle begins with zero team hit points, together with gameEndFlag and
	/// gameover_flag.
	/// </summary>
	private bool save_post_flag = false;

	/// <summary>
	/// Filled by UpdateBattleData on the twelfth correct guess and read by
	/// StartPerfectSabaoAnimeMessage; a status of -1 marks the all-target entry, otherwise the
	/// entry is a heal.
	/// </summary>
	private AnimationParameter[] perfect_anime_info;
	
	//方法は以下の速記を使用してください
	#region field of shortened form
	private AllCardsParentClass card_parent;
	private SabaoParentClass   sabao_parent;
	private EnemyParentClass enemy_parent;
	private HeaderParentClass header_parent;
	private FooterParentClass footer_parent;
	private EffectParentClass effect_parent;
	private ModalParentClass modal_parent;
	private AnimationController animation_ctrl;
	private AudioController audio_ctrl;
	private GameObject fade_out_obj;
	private EventManager event_manager;
	private SpecialEffectManager sp_effect_manager;

	/// <summary>
	/// Current timeout limit for GameNowLoadingTimeOut. -1 means the timeout has already fired and
	/// no further checks run until a call with init true restores TIME_OUT.
	/// </summary>
	private float set_timer = TIME_OUT;
	#endregion
	
	#endregion
	#region MonoBehaviour functions
	
	// Use this for initialization
	void Start ()
	{
		// With step at NONE and next_step at LOADING, the first Update frame runs no case and only
		// switches to LOADING at its end.
		step = STEP.NONE;
		
		//set state
		next_step = STEP.LOADING;
		// GAMECLEAR_WAIT calls Start again for the next battle, so every per-battle flag and
		// shared static is reset here. combo and currentNumber are not reset, because LOADING
		// reads them from the JSON.
		select    = Constants.NONE; 
		start_anime_end_flg = false;
		game_end_anime_flg = false;
		perfect_anime_flg = false;
		game_stage_end = false;
		continueBattle = false;
		save_post_flag = false;
		treasureFlag = false;
		gameEndFlag = false;
		clear_flag = false;
		gameover_flag = false;
		enemy_lock_on = 1;
		enemy_end_next = false;
		foldFlag = false;
		
		// Touch tracking starts idle, with full timers.
		flick_flg = false;
		delta_btn = string.Empty;
		flick_timer = FLICK_TIME;
		long_tap_timer = LONG_TAP_TIME;
		shuffle_timer = SHUFFLE_TIME;

		//fadein effect
		GameObject effect_obj = Instantiate(Resources.Load("Prefab/EffectPrefab")) as GameObject;
		// A new effect parent is made on every Start call; GAMECLEAR_WAIT destroys the old
		// EffectParent first, and later steps find it by this name.
		effect_obj.name = "EffectParent";
		effect_parent = effect_obj.GetComponent<EffectParentClass>();
		effect_parent.Init();
		
		//create static instance
		if(!init_flg){
			// Modal and audio objects persist in the scene, so they are looked up only on the
			// first run.
			modal_parent = GameObject.Find("ModalParent").gameObject.
				GetComponent<ModalParentClass>();
			modal_parent.Init();
			
			audio_ctrl = GameObject.Find("AudioController").gameObject.
				GetComponent<AudioController>();
			
			
			
			//get json data
			GameObject loading = Instantiate(Resources.Load("Prefab/AnimationPrefab/LoadingPrefab"))as GameObject;
			// Later steps find the loading object by this exact name in order to destroy it.
			loading.name = "Loading";
		}
		// Only the prefab is kept; StartBlackFadeOut instantiates a new copy for each fade.
		fade_out_obj = Resources.Load<GameObject>("Prefab/EffectPrefab/BlackFadeOutPrefab");
	}
	
	// Update is called once per frame
	void Update () 
	{

		// Each case does one frame of work for its step.
		switch(step){
			case STEP.LOADING:
				// Nothing starts until the JSON request is flagged done; until then the else
				// branch accumulates timeout time.
				if(JsonBattleData.wwwFlag){
					// combo and current number come from the server, so a resumed battle continues
					// mid-deck.
					combo = (int)JsonBattleData.json_data["battle"]["combo"];
					currentNumber = (int)JsonBattleData.json_data["battle"]["current_number"];
					audio_ctrl.Init();
					
					//TypeCasting health_bonus_effect
					JsonData json_character_effect_list = JsonBattleData.json_data["appendix"]["character_effect"];
					
					int effect_type;
					double effect;
					//effect condition
					JsonData effect_condition = JsonBattleData.json_data["appendix"]["effect_condition"];

					//sp_effect_manager initialize
					if(sp_effect_manager == null){
						GameObject manager_obj = (GameObject)Instantiate(Resources.Load("Prefab/SpecialEffectManager"));
						sp_effect_manager = manager_obj.GetComponent<SpecialEffectManager>();
						// Init is sized by the number of character effects; the loop below fills
						// one slot per index.
						sp_effect_manager.Init(json_character_effect_list.Count);
						
						// The JSON key is the enum name; the threshold is used in
						// UpdateBattleData's miss branch to allow a magic rescue.
						int start_condition = int.Parse(effect_condition[EffectConvert.MAGIC.ToString()]["start_combo"].ToString());
						sp_effect_manager.MagicStartComboPoint = start_condition;
						
						// The handler is added only when the manager is created, so the re-init
						// path does not subscribe it twice.
						sp_effect_manager.on_end_magic_effect_animation += OnEndMagicEffectAnimation;


					}
					else{
						//re-init manager object
						sp_effect_manager.Init(json_character_effect_list.Count);
					}


					// Effect text that looks numeric, such as "1.5" or "-2", is parsed with the
					// invariant culture so the decimal point does not depend on locale; other
					// values are cast from the JSON as int.
					for(int i = 0; i < json_character_effect_list.Count; i++){
						string effect_value = json_character_effect_list[i]["effect"].ToString();

						if(Regex.IsMatch(effect_value, @"^[-+]?[0-9]*\.?[0-9]+$")){
							effect = double.Parse(effect_value, CultureInfo.InvariantCulture);
						}
						else{
							effect = (int) json_character_effect_list[i]["effect"];
						}

						// The effect type is parsed from text, so it works whether the JSON holds
						// a number or a string.
						effect_type = int.Parse(json_character_effect_list[i]["effect_type"].ToString());
						
						// Key is character_order
						sp_effect_manager.SetEffectData(i, effect, effect_type);
					}

					//TypeCasting event ranking point result
					JsonData json_ranking_point_result_list = JsonBattleData.json_data["appendix"]["ranking_point_result"];

					//TypeCasting get point 
					JsonData point = JsonBattleData.json_data["appendix"]["point"];

					//event_manager_init
					if(event_manager == null){

						// The event manager is created once and reused; both branches then apply
						// the same perfect point.
						GameObject event_mg_obj = (GameObject)Instantiate(Resources.Load("Prefab/EventManager"));
						event_manager = event_mg_obj.GetComponent<EventManager>();
						event_manager.Init();
						event_manager.SetPerfectPoint(int.Parse(point["perfect_point"].ToString()));
					}
					else{

						event_manager.Init();
						event_manager.SetPerfectPoint(int.Parse(point["perfect_point"].ToString()));
					}


					// Only the first ranking entry whose data_type is ONE_STAGE_RANKING is
					// applied; break stops the loop there.
					for(int i = 0; i < json_ranking_point_result_list.Count; i++){

						if(int.Parse(json_ranking_point_result_list[i]["data_type"].ToString()) == EventManager.ONE_STAGE_RANKING){
							
							event_manager.SetColosseumParts();
							
							event_manager.SetHighScore(int.Parse(json_ranking_point_result_list[i]["ranking_point"].ToString()));
							
							// マジシャンの補正を表示する
							event_manager.SetRevisingEffect(sp_effect_manager.GetEffect(SpecialEffectManager.EFFECT_POINT_REVISING));

							// 現在のポイント状況を更新
							event_manager.SetCurrentPointData((int)point["battle_enemy_defeat_point_total"],
                              			                   (int)point["battle_character_effect_point_total"],
                                       				       (int)point["stage_enemy_defeat_point_total"],
                                       					   (int)point["stage_character_effect_point_total"],
                                       					   (int)point["stage_perfect_point_total"]);
							
							event_manager.SetOldTotalScoreBoard();
							
							sp_effect_manager.SetMagicianSkill();

							break;
						}
					}

					// In colosseum mode with no MAGIC effect, the magician skill falls back to
					// effect index 0 when any character effect exists.
					if(event_manager.IsColosseum && !sp_effect_manager.hasEffectOf(EffectConvert.MAGIC)){		
						if(json_character_effect_list.Count > 0){
							sp_effect_manager.SetMagicianSkill(0);
						}
					}

					// is_start_battle 1 means a fresh battle: the intro animation runs on the
					// first battle and GAMEINIT on later ones; any other value rebuilds a saved
					// battle through RESTART. BGM_6 plays whenever battle_count equals
					// max_battle_count.
					Constants.Log("Is_StartBattle:" + (int)JsonBattleData.json_data["battle"]["is_start_battle"]);
					//start battle animation play
					if((int)JsonBattleData.json_data["battle"]["is_start_battle"] == 1){
						if(!init_flg){

							if((int)JsonBattleData.json_data["battle"]["battle_count"] ==
								(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
								audio_ctrl.PlayBGM(AudioController.BGM.BGM_6);
							}else{
								audio_ctrl.PlayBGM();
							}
							next_step = STEP.START_ANIME_PLAY;

						}else{
							if((int)JsonBattleData.json_data["battle"]["battle_count"] ==
								(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
								audio_ctrl.PlayBGM(AudioController.BGM.BGM_6);
							}else{
								audio_ctrl.PlayBGM();
							}
							next_step = STEP.GAMEINIT;
						}


					}else{
						
						if((int)JsonBattleData.json_data["battle"]["battle_count"] ==
							(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
							audio_ctrl.PlayBGM(AudioController.BGM.BGM_6);
						}else{
							audio_ctrl.PlayBGM();
						}
						
						next_step = STEP.RESTART;		
					}
					
					//FOLD END CHECK
					//CONTINUE CLEAR
					if((string)JsonBattleData.json_data["battle"]["action_type"] == CommonUtilities.CONTINUE_POS ||
						(string)JsonBattleData.json_data["battle"]["action_type"] == CommonUtilities.SAVE_POS){
						//foldFLG up flg
						foldFlag = NativePlugin.instance.fold_flag;
						//continueAfterFlag up flg
						Controller.isContinueAfter = NativePlugin.instance.continue_after_flag;
					}else{
						// Action types other than continue or save clear both stored flags; for
						// those two, the fold and continue-after flags were restored from
						// NativePlugin just above.
						SaveFoldData(false);
						SaveIsContinueAfterData(false);
					}
					
					// Data has arrived, so the loading timeout is reset.
					GameNowLoadingTimeOut(true);
				}else{
					
					GameNowLoadingTimeOut(false);
				}
				break;
			// First battle in the scene: builds header, footer and the Sabao parent now. Enemies
			// and cards are created later in START_ANIME_END, once the intro text finishes.
			case STEP.START_ANIME_PLAY:
				//AnimationSetting
				Destroy(GameObject.Find("Loading").gameObject);
				// Init is called on every battle start, in GAMEINIT and RESTART as well.
				animation_ctrl = gameObject.GetComponent<AnimationController>();
				animation_ctrl.Init();
				//Header
				header_parent = GameObject.Find("Header").gameObject.
					GetComponent<HeaderParentClass>();
				header_parent.InitChildren();
				//set medal
				header_parent.SetMedalCount((int)JsonBattleData.json_data["battle"]["money"]);
				header_parent.SetTresureCount((int)JsonBattleData.json_data["battle"]["treasure_count"]);
				//Footer
				footer_parent = GameObject.Find("Footer").gameObject.
					GetComponent<FooterParentClass>();
				footer_parent.InitChildren();
				
				//Sabao
				GameObject sabao_parent_obj = Instantiate(Resources.Load("Prefab/Sabao/SabaoParentPrefab"))as GameObject;
				sabao_parent_obj.name = "SabaoParent";
				sabao_parent = sabao_parent_obj.GetComponent<SabaoParentClass>();
				sabao_parent.InitChildren();

				// On the last battle the boss intro and sound play; otherwise the normal intro
				// plays.
				if((int)JsonBattleData.json_data["battle"]["battle_count"] ==
					(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
					header_parent.StartBossBattleTextAnimation2(0);
					audio_ctrl.PlaySE(AudioController.SE.BOSS_BATTLE);
				}else{
					header_parent.StartBattleTextAnimation();
				}
				//animation end
				next_step = STEP.START_ANIME_PLAYING;
				break;
				
			// Next battle in the same scene: header, footer and the Sabao parent are reused; combo
			// and current number are reset to 0 and 1 in both the fields and the JSON.
			case STEP.GAMEINIT:	//init next level
				Destroy(GameObject.Find("Loading").gameObject);				
				// A new battle starts without a combo.
				combo = 0;
				JsonBattleData.json_data["battle"]["combo"] = combo;
				//AnimationSetting
				animation_ctrl = gameObject.GetComponent<AnimationController>();
				animation_ctrl.Init();
				//Header
				header_parent.InitChildren();
				//set medal
				header_parent.SetMedalCount((int)JsonBattleData.json_data["battle"]["money"]);
				header_parent.SetTresureCount((int)JsonBattleData.json_data["battle"]["treasure_count"]);
				//footer
				footer_parent.ReInit();
				//CardSetting
				currentNumber = 1;
				JsonBattleData.json_data["battle"]["current_number"] = currentNumber;
				
				if((int)JsonBattleData.json_data["battle"]["battle_count"] ==
					(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
					audio_ctrl.PlaySE(AudioController.SE.BOSS_BATTLE);
					header_parent.StartBossBattleTextAnimation2(0);
				}else{
					header_parent.StartBattleTextAnimation();
				}

				//animation end
				next_step = STEP.START_ANIME_PLAYING;
				
				break;
				
			// Waits for the flag set by EndStartAnimeMessage when the intro ends.
			case STEP.START_ANIME_PLAYING:
				if(start_anime_end_flg){
					next_step = STEP.START_ANIME_END;
					start_anime_end_flg = false;
				}
				break;
				
			// Creates enemies and cards after the intro, then checks for a battle that starts
			// already lost.
			case STEP.START_ANIME_END:
				header_parent.SetStagePositionAndScale();
				//Enemy
				GameObject enemy_parent_obj = Instantiate(Resources.Load("Prefab/EnemyParentPrefab"))as GameObject;
				enemy_parent_obj.gameObject.name = "EnemyParent";
				enemy_parent = enemy_parent_obj.GetComponent<EnemyParentClass>();
				enemy_parent.InitChildren();
				//AllCardsParent
				GameObject cards_parent_obj = Instantiate(Resources.Load("Prefab/AllCardsParentPrefab"))as GameObject;
				cards_parent_obj.name = "AllCardsParent";
				card_parent = cards_parent_obj.GetComponent<AllCardsParentClass>();
				// Init and DealTheCards receive currentNumber, which is 1 after GAMEINIT or the
				// saved value after the first load.
				card_parent.Init(currentNumber);
				card_parent.DealTheCards(currentNumber);
				
				//rest skill count
				Controller.SkillLevelSub();
				// Skill readiness is set up again after Controller.SkillLevelSub.
				sabao_parent.InitSabaoCanMoveSkill();
				
				// A team at zero hit points ends the battle at once as game over.
				if((int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"] <= 0){
					gameEndFlag = true;
					gameover_flag = true;
					save_post_flag = true;
				}
				next_step = STEP.WAIT;
				break;
				
			// Resumes a saved battle: builds every object at once and skips the intro animation.
			case STEP.RESTART: //set next level
				Destroy(GameObject.Find("Loading").gameObject);
				//AnimationSetting
				animation_ctrl = gameObject.GetComponent<AnimationController>();
				animation_ctrl.Init();
				//Header
				header_parent = GameObject.Find("Header").gameObject.
					GetComponent<HeaderParentClass>();
				header_parent.InitChildren();
				//set medal
				header_parent.SetMedalCount((int)JsonBattleData.json_data["battle"]["money"]);
				//Footer
				footer_parent = GameObject.Find("Footer").gameObject.
					GetComponent<FooterParentClass>();
				footer_parent.InitChildren();
				//Sabao
				GameObject restart_sabao_obj = Instantiate(Resources.Load("Prefab/Sabao/SabaoParentPrefab"))as GameObject;
				restart_sabao_obj.name = "SabaoParent";
				sabao_parent = restart_sabao_obj.GetComponent<SabaoParentClass>();
				sabao_parent.InitChildren();
				
				//Enemy
				GameObject restart_enemy_obj = Instantiate(Resources.Load("Prefab/EnemyParentPrefab"))as GameObject;
				restart_enemy_obj.gameObject.name = "EnemyParent";
				enemy_parent = restart_enemy_obj.GetComponent<EnemyParentClass>();
				enemy_parent.InitChildren();
				
				//AllCardsParent
				GameObject restart_cards_obj = Instantiate(Resources.Load("Prefab/AllCardsParentPrefab"))as GameObject;
				restart_cards_obj.name = "AllCardsParent";
				card_parent = restart_cards_obj.GetComponent<AllCardsParentClass>();
				card_parent.Init(currentNumber);
				card_parent.DealTheCards(currentNumber);

				Controller.SkillLevelSub();
				sabao_parent.InitSabaoCanMoveSkill();

				//treasure DropUp
				int cnt = 0;
				// Enemy JSON indexes run from 1 to length, children from 0. Each dead enemy with
				// drop 1 gets its chest shown again, and the header shows treasure_count minus
				// those chests; for example, 3 minus 2 shows 1.
				for(int i = 1; i <= (int)JsonBattleData.json_data["enemy"]["length"]; i++){
					if(enemy_parent.enemy_children[i-1].dead_flg
						&& enemy_parent.enemy_children[i-1].drop == 1)
					{
						// 宝箱の表示
						enemy_parent.RestartMakeDrop(i-1);
						cnt+=1;
					}
				}

				//set tresure_count
				header_parent.SetTresureCount((int)JsonBattleData.json_data["battle"]["treasure_count"] - cnt);
				
				if((int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"] <= 0){
					gameEndFlag = true;
					gameover_flag = true;
					save_post_flag = true;
				}
				next_step = STEP.WAIT;
				break;
				
				
				
				
				
			// Runs queued animations every frame and reads input only when touch is allowed, the
			// battle is undecided and no magician animation is playing.
			case STEP.WAIT:
				//animation
				animation_ctrl.StartAnimation(card_parent, sabao_parent, enemy_parent, header_parent, footer_parent,effect_parent);
				//check touch
				select = Constants.NONE;
				
				// select was reset just above, so a code returned by checkTouch is acted on only
				// once.
				if(Constants.touch_ok_flg){
					if(!clear_flag && !gameover_flag){
						if(!sp_effect_manager.IsPlayingMagicianEffectAnime){ // magic animation以外?
							select = checkTouch();
						}
					}
				}

				if(clear_flag && Constants.touch_ok_flg){
					Constants.Log("CLEAR_TEST&TOUCHE_OK");
				}
				
				//enemyAnimation Check
				if(clear_flag || gameover_flag){
					// Once the battle is decided and every animation has finished, gameEndFlag
					// hands control to the block after the switch, and init_flg marks later Start
					// calls as repeats. ChangeStep then returns NONE for no input, which keeps
					// WAIT.
					if(animation_ctrl.IsAllAnimationEnd()){
						gameEndFlag = true;
						init_flg = true;
					}
				}
				//next step
				next_step = ChangeStep(select);
				// STEP.NONE from ChangeStep leaves next_step empty, so the state machine stays in
				// WAIT.
				break;
				
			// select still holds the code from the WAIT frame that led here or into MODAL, because
			// only WAIT resets it; a confirmed fold therefore arrives here as FOLD.
			case STEP.UPDATE_DATA:
				//update character data
				UpdateBattleData(select);
				
				next_step = STEP.WAIT;
				break;
				
			case STEP.MODAL:
				// modal_flg false means no modal is showing, so it is opened once with the stored
				// id and button count.
				if(!modal_parent.modal_flg){
					modal_parent.SetSmallModal(modal_btn_num,  modal_id);
					modal_btn_num = -1;
				}
				//modal operation check
				checkTouchForModal(modal_id);
				
				// After a purchase from the native side, the ruby count is stored, continuing is
				// marked possible, and clearing modal_flg reopens CONFIRM_RUBY with two buttons on
				// the next frame.
				if(NativePlugin.instance.continue_billing){
					WebViewController.ContinueBillingViewInit();
					NativePlugin.instance.continue_billing = false;
					JsonBattleData.json_data["battle"]["money_item_count"] = NativePlugin.instance.ruby;
					JsonBattleData.json_data["battle"]["is_continue_possible"] = 1;
					NativePlugin.instance.ruby = 0;
					modal_parent.modal_flg = false;
					modal_id = ModalParentClass.MODAL_ID.CONFIRM_RUBY;
					modal_btn_num = 2;
				}
				
				break;
				
			case STEP.GAMECLEAR:
				// Runs once: finishes any surviving enemies, resets combo and current number in
				// the JSON, posts the win, and starts the delayed clear effect.
				if(gameEndFlag){
					if(!enemy_parent.IsAllEnemyDead())
					{
						Constants.Log("EnemyLives", string.Empty);
						// Enemies with nonzero hit points still get their death animation, so the
						// screen matches a won battle.
						int[] hp = enemy_parent.GetEnemiesHp();
						
						for(int i = 0; i < hp.Length; i++){
							if(hp[i] != 0){
								enemy_parent.EnemyDeadAnimation(i);
							}
						}
					}
					card_parent.SetCardNotMask(currentNumber);
					JsonBattleData.json_data["battle"]["combo"] = 0;
					JsonBattleData.json_data["battle"]["current_number"] = 1;
					// The JSON is reset first, so the saved state starts the next battle at card 1
					// with no combo.
					SaveJsonData(CommonUtilities.WIN_POS,1);
					
					StartCoroutine("WaitMomentGameEnd");
					
					gameEndFlag = false;
				}
				//入力が入ったら戦闘終了
				if(Input.touchCount > 0 && game_end_anime_flg  && !gameEndFlag){
					// A touch after the end animation shows the loading screen and waits for the
					// next battle's data.
					Destroy(GameObject.Find("TouchText"));
					LoadingNowScene();

					next_step = STEP.GAMECLEAR_WAIT;
				}
				break;
				
			// After the last battle it returns home with a win; otherwise it waits for
			// NativePlugin.json_flag before tearing down and reloading.
			case STEP.GAMECLEAR_WAIT:
				if((int)JsonBattleData.json_data["battle"]["battle_count"] ==
					(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
					NextHome(CommonUtilities.WIN_POS);
				}else if(NativePlugin.instance.json_flag){					

					GameNowLoadingTimeOut(true);

					game_end_anime_flg = false;
					sabao_parent.SetSabaoClearOrNot(false);
					effect_parent.StopiTweenAfterDestroy();

					iTween.Stop();
					
					// These three are destroyed because Start and START_ANIME_END create new ones
					// under the same names; header, footer and the Sabao parent are kept for
					// GAMEINIT.
					string[] destroying_obj = {"EnemyParent", "AllCardsParent", "EffectParent"};
					for(int i = 0; i < destroying_obj.Length; i++){
						Destroy(GameObject.Find(destroying_obj[i]).gameObject);
					}
					
					GameObject.Find("Loading").transform.FindChild("LoadingBackGround").gameObject.SetActive(true);

					//reset JsonBattleData
					Start();
					// Start resets this controller to LOADING, and the JsonBattleData restart
					// fetches the next battle's data.
					GetComponent<JsonBattleData>().Start();
				}
				// Timeout time builds up every frame that is spent waiting here.
				GameNowLoadingTimeOut(false);
				break;
				
			case STEP.GAMEOVER:
				if(!save_post_flag){
					SaveJsonData(CommonUtilities.SAVE_POS,0);
					save_post_flag = false;
				}
				// The game-over effect starts, and GAMEOVER_SET_MODAL then waits for
				// game_end_anime_flg.
				effect_parent.GameOverMove(1.0f, audio_ctrl);
				gameEndFlag = false;
				next_step = STEP.GAMEOVER_SET_MODAL;
				break;
				
			case STEP.GAMEOVER_SET_MODAL:
				//モーダルの活動にし
				if(game_end_anime_flg && !continueBattle){
					// The end animation is done and no continue is pending, so the ruby
					// confirmation modal opens.
					game_end_anime_flg = false;
					modal_id = ModalParentClass.MODAL_ID.CONFIRM_RUBY;
					modal_btn_num = 2;
					next_step = STEP.MODAL;
				}else if(continueBattle){
					
					// A continue was granted: the team is revived at full hit points, the battle
					// music restarts and play resumes in WAIT with the same enemies and cards.
					Destroy(GameObject.Find("Loading").gameObject);
					continueBattle = false;
					
					GameNowLoadingTimeOut(true);
					
					sabao_parent.Reborn();
					audio_ctrl.PlaySE(AudioController.SE.HEAL);

					if((int)JsonBattleData.json_data["battle"]["battle_count"] ==
						(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
						audio_ctrl.PlayBGM(AudioController.BGM.BGM_6);
					}else{
						audio_ctrl.PlayBGM();
					}

					// Team hit points are set to max_total_hitpoint in the JSON.
					JsonBattleData.json_data["team"]["status"]["total_hitpoint"] = (int)JsonBattleData.json_data["team"]["status"]["max_total_hitpoint"];
					sabao_parent.dead_flg = false;

					gameEndFlag = false;
					gameover_flag = false;
					
					// The old end text is replaced with a new copy parented under the effect
					// parent.
					Destroy(GameObject.Find("GameEndText"));
					GameObject flash_text = Instantiate(Resources.Load<GameObject>("Prefab/EffectPrefab/GameEndText")) as GameObject;
					flash_text.name = "GameEndText";
					flash_text.transform.parent = effect_parent.transform;
					
					card_parent.SetCardNotMask(currentNumber);
					
					// Touch was disabled when the team fell; it is enabled again before returning
					// to WAIT.
					Constants.touch_ok_flg = true;
					next_step = STEP.WAIT;

				}else if(!game_end_anime_flg && !continueBattle){
					GameNowLoadingTimeOut(false);
				}
				break;
				
				
			case STEP.PERFECT:
				// Waits until every queued animation has finished, playing them meanwhile, before
				// the perfect animation starts.
				if(animation_ctrl.IsAllAnimationEnd()){
					
					// The event perfect flag is recorded only when the event grants a perfect
					// point.
					if(event_manager.HasPerfectPoint){
						event_manager.SetHasPerfect(true);
					}
					
					GameObject perfect_obj = (GameObject)Instantiate(Resources.Load("Prefab/AnimationPrefab/PerFectPrefab"));
					bool is_get_bonus = false;
					// is_get_perfect_bonus 1 selects the bonus variant of the perfect animation.
					if((int)JsonBattleData.json_data["battle"]["is_get_perfect_bonus"] == 1)is_get_bonus = true;
					perfect_obj.GetComponent<PerfectAnimationClass>().Init(audio_ctrl, is_get_bonus);
					// Any fold target mark is removed before the perfect sequence.
					card_parent.GoDownCard(currentNumber);
					
					//fold mark remove
					if(enemy_parent.IsTargeted()){
						enemy_parent.ClearTarget();
					}
					
					next_step = STEP.PERFECT_ANIMATION;
				}else{
					animation_ctrl.StartAnimation(card_parent, sabao_parent, enemy_parent, header_parent, footer_parent,effect_parent);
				}
				break;
				
			case STEP.PERFECT_ANIMATION:
				// EndPerfectAnimeMessage, called at the end of StartPerfectAllOutAttack, clears
				// the flag; clear_flag then lets WAIT finish the battle as a win.
				if(!perfect_anime_flg){
					Constants.touch_ok_flg = true;
					clear_flag = true;//勝利終了フラグ
					next_step = STEP.WAIT;
				}
				break;
				
			// Entered from EndTurnUpCardMessage when card 13 is reached without a perfect combo.
			// Queued animations keep playing during the wait.
			case STEP.SHUFFLE:
				//animation
				animation_ctrl.StartAnimation(card_parent, sabao_parent, enemy_parent, header_parent, footer_parent,effect_parent);

				//Cards delete
				shuffle_timer -= Time.deltaTime;
				// The early return also skips the end-of-battle and perfect checks and the step
				// change for this frame.
				if(shuffle_timer >= 0.0f){
					return;
				}
				shuffle_timer = SHUFFLE_TIME;
				// After the delay the timer is rearmed and the card fade-out starts; the step
				// stays SHUFFLE until CardShuffle sets SHUFFLE_END.
				card_parent.DestroyCardAfterFadeOut(13);
				break;
				
			case STEP.SHUFFLE_END:
				
				// Waits for the native side to report the shuffle post as done; a decided battle
				// also passes, since SaveJsonData skips the shuffle post in that case.
				if(NativePlugin.instance.battle_action == CommonUtilities.SHUFFLE_POS + "_end" || clear_flag || gameover_flag){
					CommonUtilities.Log("SHUFFLE_END: " + NativePlugin.instance.battle_action);
					//load destroy
					Destroy(GameObject.Find("Loading").gameObject);
					// A new deck allows a fold again.
					foldFlag = false;
					
					GameNowLoadingTimeOut(true);
					// step is set directly, so WAIT begins on the next frame.
					step = STEP.WAIT;
				}	
				GameNowLoadingTimeOut(false);
				
				break;
			case STEP.OPTION_ANIMATION_PERFECT:
				
				// The perfect image animation is started once; a touch after it finishes moves on.
				if(!event_manager.IsStartPerfectImageAnimation()){
					event_manager.StartPerfectImageAnimation();
				}
				
				if(Input.touchCount > 0 && event_manager.IsDonePerfectImageAnimation()){
					
					Destroy(GameObject.Find("TouchText"));
					event_manager.SetVisibleOfEventPerfectImage(false);
					
					// A new record shows only on the last battle; otherwise the win ends normally.
					if(event_manager.IsNewRecord() && (int)JsonBattleData.json_data["battle"]["battle_count"] ==
						(int)JsonBattleData.json_data["battle"]["max_battle_count"]){
						next_step = STEP.OPTION_ANIMATION_MEW_RECORD;
					}else{
						next_step = STEP.GAMECLEAR;
					}
					
				}
				break;
				
			case STEP.OPTION_ANIMATION_MEW_RECORD:
				
				// The record animation and the new score board start together, once.
				if(!event_manager.IsStartEventNewRecordAnimation()){
					
					event_manager.StartEventNewRecordAnimation(Constants.turn_up_time);
					
					//put new score
					event_manager.SetNewTotalScoreBoard();
				}
				
				// A touch after the record animation finishes goes to the normal win.
				if(Input.touchCount > 0 && event_manager.IsDoneEventNewRecordAnimation()){
					Destroy(GameObject.Find("TouchText"));
					event_manager.SetVisibleOfEventNewRecord(false);
					next_step = STEP.GAMECLEAR;
				}
				break;
		}
		//この戦闘を終える
		if(gameEndFlag){
			
			//戦闘が勝ち終わったか、負け終わったか
			if(clear_flag){	//勝ち
				
				//特殊演出を使っているか
				if(event_manager.HasPerfect()){
					
					// After a perfect, the perfect image plays once; when it is done, nothing is
					// set here, so the option step's own touch handling chooses the next step.
					if(!event_manager.IsDonePerfectImageAnimation()){
						next_step = STEP.OPTION_ANIMATION_PERFECT;
					}
					
				}else if(event_manager.IsNewRecord() && (int)JsonBattleData.json_data["battle"]["battle_count"] ==
					(int)JsonBattleData.json_data["battle"]["max_battle_count"]){//そうでなければNewRecordか
					
					//記録の更新を再生した場合は終了
					if(!event_manager.IsDoneEventNewRecordAnimation())
					{
						// The new-record animation plays only on the last battle and only once.
						next_step = STEP.OPTION_ANIMATION_MEW_RECORD;
					}
					
				}else{//どちらも違った場合終了
					
					// A plain win goes straight to GAMECLEAR.
					next_step = STEP.GAMECLEAR;
				}
				
			}else if(gameover_flag){//負け
				// Game over always goes to GAMEOVER.
				next_step = STEP.GAMEOVER;
			}
		}
		
		//パーフェクトフラグが立っていて、コンボ演出中ではない場合
		if(perfect_anime_flg && 
			step != STEP.PERFECT &&
			step != STEP.PERFECT_ANIMATION){
			
			//パーフェクトアニメーションを再生する場合、他のアニメーションを同時再生しないようにtouch禁止
			Constants.touch_ok_flg = false;
			// Assigned after the end-of-battle block, so a pending perfect overrides any step
			// chosen there this frame.
			next_step = STEP.PERFECT;
		}
		
		//State empty push => if(next_step != STEP.NONE)
		if(next_step != STEP.NONE){
			// next_step is applied here, so every transition takes effect on the next frame.
			step = next_step;
			next_step = STEP.NONE;
		}
	}
	#endregion
	
	#region Main logic
	//======================================================================
	/// <summary>
	///Check touch
	/// </summary>
	//======================================================================
	private int checkTouch()
	{
		// Only the first touch is read; with no touch the function returns NONE and the flick
		// timer does not run.
		if(Input.touchCount <= 0) return Constants.NONE;
		Touch touch = Input.GetTouch(0);
		Vector3 touchPoint = touch.position;
		
		String btn_name = string.Empty;
		// z is set to the camera's distance, so for a camera on the z axis the world point lands
		// on the z = 0 plane where the 2D colliders are.
		touchPoint.z = Math.Abs(Camera.main.transform.position.z);

		// col is the 2D collider under the finger, or null if there is none.
		Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(touchPoint));

		//end touch action
		if(touch.phase == TouchPhase.Began){		//when touched
			// Every new press cancels any previous flick.
			flick_flg = false;
			flick_timer = FLICK_TIME;
			if(col != null){
				footer_parent.SetArrowFlag(false);
				
				btn_name = col.collider2D.gameObject.name;
				// A press on a card front starts flick and long-tap tracking from this point.
				if(btn_name == "CardFront"){//CardFront
					inputPosition = touchPoint;
					long_tap_timer = LONG_TAP_TIME;
					delta_btn = btn_name;
					flick_flg = true;
				}
				else if(btn_name.Contains("Bubble"))
				{
					// For a bubble, the parent's name (a Sabao object) is kept for the long-tap
					// and release checks.
					delta_btn = col.transform.parent.gameObject.name;
				}
				else if(btn_name == "Next"){//next_stage
					
					// The Next button asks for retirement through a two-button modal.
					modal_id = ModalParentClass.MODAL_ID.RETIRE;
					modal_btn_num = 2;
					return Constants.RETIRE;
					
				}
				else if(btn_name == "EnemyBody"){//EnemyBody
					
					// The enemy number comes from the parent name with "Enemy" removed, so
					// "Enemy2" gives 2; any other leftover text makes int.Parse throw.
					int lock_on = int.Parse(col.collider2D.gameObject.transform.parent.gameObject.name.Replace("Enemy", string.Empty));
					
					// Comparing positions tells whether the tapped enemy is the current target.
					Vector3 clicked_pos = col.collider2D.gameObject.transform.parent.position;
					//target time
					if(enemy_parent.IsTargeted() && enemy_parent.target.transform.position == clicked_pos){
						
						// Tapping the current target again clears it, and lock-on moves to the
						// first live enemy that Controller.LiveEnemyIndex returns.
						enemy_parent.ClearTarget();
						
						int liveEnemy = Controller.CountLiveEnemy();
						if(liveEnemy > 0){
							int[] i_liveEnemy = Controller.LiveEnemyIndex();
							enemy_lock_on    = i_liveEnemy[0];
							enemy_end_next        = false;
						}
					}else{
						//set target Enemy
						if((int)JsonBattleData.json_data["enemy"]["character"][string.Empty + lock_on]["hitpoint"] != 0){
							// Only enemies whose JSON hit points are nonzero can be targeted;
							// SetTarget takes a zero-based index.
							enemy_lock_on = lock_on;
							enemy_end_next = false;
							enemy_parent.SetTarget(enemy_lock_on - 1);
						}
					}
				}
				
			}
		}else if(touch.phase == TouchPhase.Moved || //when schiiru
			touch.phase == TouchPhase.Stationary){
			
			// Held touches drive the long-tap timers; delta_btn says what the press began on.
			if(col != null){
				btn_name = col.collider2D.gameObject.name;
				//long tap
				if(btn_name.Contains("Bubble") && 
						delta_btn.Contains("Sabao")){
							
						// Held on a bubble after a press that began on a Sabao: when the timer
						// runs out, the skill-check modal opens if the character has
						// data_default_skill.
						long_tap_timer -= Time.deltaTime;
						if(long_tap_timer < 0){

							//if can skill, create modal
							int num = int.Parse(delta_btn.Replace("Sabao",string.Empty));
							// Character keys are one-based numbers as strings, taken from the
							// Sabao name, for example "Sabao3" gives 3.
							if(JsonBattleData.json_data["team"]["character"][string.Empty + num]["data_default_skill"] != null){
								modal_parent.SetSkillCheckSmallModal(num, sabao_parent);
								finger_id = touch.fingerId;
							}
							//clear parameter
							delta_btn = string.Empty;
							long_tap_timer = LONG_TAP_TIME;
						}
				}else if(btn_name == "CardFront" && 
					        delta_btn == "CardFront"){
					//long tap
					long_tap_timer -= Time.deltaTime;
					if(long_tap_timer < 0){
						//Fold Modal display
						if(foldFlag){
							// A long hold on the card asks for a fold, with one button if a fold
							// was already used.
							modal_id = ModalParentClass.MODAL_ID.FOLD;
							modal_btn_num = 1;
						}else{
							modal_id = ModalParentClass.MODAL_ID.FOLD;
							modal_btn_num = 2;
						}
						
						//clear parameter
						delta_btn = string.Empty;
						long_tap_timer = LONG_TAP_TIME;
						
						return Constants.FOLD;
					}
				}else{
					// Holding anywhere else restarts the long-tap wait.
					long_tap_timer = LONG_TAP_TIME;
				}
			}
		}else if (touch.phase == TouchPhase.Ended){ //when touch ended
			// Lifting the finger that opened the skill-check modal closes that modal.
			if(touch.fingerId == finger_id){
				modal_parent.ClearSmallModal();				
				finger_id = -1;
			}

			// Screen y grows upward. An end point more than 60 px above the start gives HIGH, more
			// than 60 px below gives LOW, and more than 75 px to the right gives FOLD; vertical
			// checks come first, and every flick must end before flick_timer runs out. Example:
			// start y 300 and end y 380 gives 300 − 380 = −80, which is HIGH.
			outputPosition = touchPoint;
			
			//flick down
			if (inputPosition.y - outputPosition.y <  -60f 
			    && flick_flg 
			    && flick_timer > 0.0f){
				inputPosition = Vector2.zero;
				flick_flg = false;
				flick_timer = FLICK_TIME;
				return Constants.HIGH;
			}//flick up
			else if (inputPosition.y - outputPosition.y >  60f 
			         && flick_flg 
			         && flick_timer > 0.0f){
				// Downward release past 60 px gives LOW.
				inputPosition = Vector2.zero;
				flick_flg = false;
				flick_timer = FLICK_TIME;
				return Constants.LOW;
			}
			else if (inputPosition.x - outputPosition.x < - 75f 
			         && flick_flg 
			         && flick_timer > 0.0f){
				// Rightward release past 75 px asks for a fold, with one button if a fold was
				// already used.
				inputPosition = Vector2.zero;
				flick_flg = false;
				flick_timer = FLICK_TIME;
				
				//Fold Modal display
				if(foldFlag){
					modal_id = ModalParentClass.MODAL_ID.FOLD;
					modal_btn_num = 1;
				}else{
					modal_id = ModalParentClass.MODAL_ID.FOLD;
					modal_btn_num = 2;
					
				}
				return Constants.FOLD;
			}else{
				//is it try ignite the skill ?
				if(delta_btn.Contains("Sabao") &&
					long_tap_timer > 0.0f && 
						!gameover_flag &&
						!clear_flag){
						// A short tap on a Sabao whose skill is ready requests that skill. Touch
						// is disabled until the modal is answered, and delta_btn carries the digit
						// so checkTouchForModal can parse it; numbers outside 1 to 6 return
						// nothing.
						int num = int.Parse(delta_btn.Replace("Sabao",string.Empty));
					
						// The loop only confirms that index num − 1 can use its skill now.
						for(int i = 0; i < JsonBattleData.teamLength; i++)
						{
							//skill count up and check sabao skill
							if(sabao_parent.CheckSabaoCanMoveSkill(i))
							{
								if((num - 1) == i)
								{
									//is try skill
									Constants.touch_ok_flg = false;
									switch(num){
										case 1:
											delta_btn = "1";
											modal_id = ModalParentClass.MODAL_ID.SKILL1;
											modal_btn_num = 2;
											return Constants.SKILL1;
										case 2:
											delta_btn = "2";
											modal_id = ModalParentClass.MODAL_ID.SKILL2;
											modal_btn_num = 2;
											return Constants.SKILL2;
										case 3:
											delta_btn = "3";
											modal_id = ModalParentClass.MODAL_ID.SKILL3;
											modal_btn_num = 2;
											return Constants.SKILL3;
										case 4:
											delta_btn = "4";
											modal_id = ModalParentClass.MODAL_ID.SKILL4;
											modal_btn_num = 2;
											return Constants.SKILL4;
										case 5:
											delta_btn = "5";
											modal_id = ModalParentClass.MODAL_ID.SKILL5;
											modal_btn_num = 2;
											return Constants.SKILL5;
										case 6:
											delta_btn = "6";
											modal_id = ModalParentClass.MODAL_ID.SKILL6;
											modal_btn_num = 2;
											return Constants.SKILL6;
									}
								}
							}
						}
				}
				
				// Any other release clears the tracking state.
				delta_btn = string.Empty;
				long_tap_timer = LONG_TAP_TIME;
			}
		}
		
		// The flick window shrinks only while a card flick is in progress, on every call that gets
		// this far, whether or not the finger is on a collider.
		if(flick_flg){
			flick_timer -= Time.deltaTime;
		}else{
			flick_timer = FLICK_TIME;
		}

		return Constants.NONE;
	}
	
	//======================================================================
	/// <summary>
	///Check Operation for Small Modal
	/// </summary>
	//======================================================================
	private void checkTouchForModal(ModalParentClass.MODAL_ID modal_id)
	{
		// Only the first touch is read; without a touch the modal stays as it is.
		if(Input.touchCount <= 0) return;
		// Modal input cancels any pending flick, so closing a modal cannot trigger a guess.
		flick_flg = false;
		Touch touch = Input.GetTouch(0);
		Vector3 touchPoint = touch.position;
		
		String btn_name = string.Empty;

		//set
		touchPoint.z = Math.Abs(Camera.main.transform.position.z - 0.1f);
		
		// z here is |camera z − 0.1|, so a camera at z −10 gives 10.1 instead of the 10 used in
		// checkTouch.
		Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(touchPoint));
		
		// Touches off every collider are ignored.
		if(col == null) return;
		//end touch action
		if(touch.phase == TouchPhase.Began){		//when touched

			btn_name = col.collider2D.gameObject.name;
			// Yes is handled per modal type.
			if(btn_name == "ButtonYes"){
				
				/*
				*Modal Handling
				*/
				switch (modal_id){
					// A confirmed fold goes to UPDATE_DATA, where select still holds FOLD.
					case ModalParentClass.MODAL_ID.FOLD:	
						modal_parent.ClearSmallModal();
						effect_parent.FoldTextMove();
						next_step = STEP.UPDATE_DATA;
						break;
					case ModalParentClass.MODAL_ID.SKILL1:
					case ModalParentClass.MODAL_ID.SKILL2:
					case ModalParentClass.MODAL_ID.SKILL3:
					case ModalParentClass.MODAL_ID.SKILL4:
					case ModalParentClass.MODAL_ID.SKILL5:
					case ModalParentClass.MODAL_ID.SKILL6:
						PlaySE(AudioController.SE.SKILL);
						// delta_btn holds the skill digit set by checkTouch.
						int num = int.Parse(delta_btn);
						AnimationParameter anim_param;
						
						
						int liveEnemy = Controller.CountLiveEnemy();
						
						// Skill kind 1 attacks the locked-on enemy and then checks for a won
						// battle; any other kind heals.
						int skill_kind = Controller.SklKindChk(num);
						
						if(skill_kind == 1){
							Constants.Log("SKILL_ON!");
							//retrun
							anim_param = Controller.SklTSearch(num, liveEnemy, enemy_lock_on);
							Constants.Log("Animation_Info:" + anim_param.atkPt[0]);
							animation_ctrl.EnqueueAnimation(anim_param);
							
							UpdateAfterTeamAttack();
						}
						else{
							// Non-attack skills enqueue a heal from Controller.SkillHealPt.
							anim_param = Controller.SkillHealPt(num);
							animation_ctrl.EnqueueAnimation(anim_param);
						}
						
						// Builds a log line of each enemy's hit points.
						string hp = "ENEMY_HP:";
						
						for(int i = 1; i <= JsonBattleData.enemyLength; i++){
							hp += "E" + i + ">" + 
								(int)JsonBattleData.json_data["enemy"]["character"][string.Empty + i]["hitpoint"] + " ";
						}
						Constants.Log(hp);
						
						
						// Ends the skill for that Sabao and closes the modal; play returns to WAIT
						// so the attack animations show before any end of battle.
						sabao_parent.SkillAttackEnd(num);
						modal_parent.ClearSmallModal();					
						//現在の状態を表示するため、gameoverの処理は行わない
						//WAITにする
						next_step = STEP.WAIT;
						break;
					// Retiring posts a cancel save and returns home as a loss.
					case ModalParentClass.MODAL_ID.RETIRE:
						SaveJsonData(CommonUtilities.CANCEL_POS,1);
						NextHome(CommonUtilities.LOSE_POS);
						break;
					// Quitting from the continue prompt posts a loss save and returns home.
					case ModalParentClass.MODAL_ID.REALLY_QUIT:
						SaveJsonData(CommonUtilities.LOSE_POS,1);
						NextHome(CommonUtilities.LOSE_POS);
						break;
					case ModalParentClass.MODAL_ID.CONFIRM_RUBY:
						// If a continue is possible, the continue save is posted and
						// GAMEOVER_SET_MODAL waits for continueBattle; otherwise the shop view
						// opens.
						if((int)JsonBattleData.json_data["battle"]["is_continue_possible"] == 1){
							Constants.Log("continue_End : " + JsonBattleData.json_data["battle"]["money_item_count"]);
							modal_parent.ClearSmallModal();
							LoadingNowScene();
							Controller.isContinueAfter = true;
							SaveIsContinueAfterData(Controller.isContinueAfter);
							SaveJsonData(CommonUtilities.CONTINUE_POS, 0);//CONTINUE saved
							JsonBattleData.continueFlag = true;
							next_step = STEP.GAMEOVER_SET_MODAL;
						}else{
							// Without enough for a continue, the shop window is loaded.
							WebViewController.WindowShopLoad();
						}
						break;
				}
				
				//clear param for modal answer held "Yes"
				delta_btn = string.Empty;

			}else if(btn_name == "ButtonNo" || btn_name == "ButtonBack"){
				
				//"RUBYが足りません画面"で、キャンセルボタンを押したら、
				//もう一回"これ以上進む事が出来ません"のモーダルを表示する
				if(modal_id == ModalParentClass.MODAL_ID.CONFIRM_RUBY){
					// modal一時的に活性化
					modal_parent.modal_flg = false;
					// modalを"これ以上進む事が出来ません"のモーダルに戻し
					this.modal_id = ModalParentClass.MODAL_ID.REALLY_QUIT;
					//modalに表示する文言を戻して
					modal_btn_num = 2;
				}else if(modal_id == ModalParentClass.MODAL_ID.REALLY_QUIT){
					// No on REALLY_QUIT goes back to CONFIRM_RUBY; clearing modal_flg makes MODAL
					// reopen the other dialog, so the two alternate.
					modal_parent.modal_flg = false;
					this.modal_id = ModalParentClass.MODAL_ID.CONFIRM_RUBY;
					modal_btn_num = 2;
				}else{
					// No or Back on any other modal closes it and resumes play.
					modal_parent.ClearSmallModal();	
					next_step = STEP.WAIT;
				}
			}
			
			// Any press on a modal collider enables touch again unless the battle is decided.
			if(!clear_flag && !gameover_flag){
				Constants.touch_ok_flg = true;
			}
		}

	}
	
	//======================================================================
	/// <summary>
	///Judge Card
	///現在の数を当たるかどうか、勝負
	/// </summary>
	//======================================================================
	private void UpdateBattleData(int select)
	{
		// Applies a fold or a high/low guess and moves to the next card.
		Constants.Log("*****BATTLE_UPDATE_START! CURRENT_NUMBER_IS:" + currentNumber + "*****");
		AnimationParameter parameter;
		string attackedMessage = string.Empty;
		
		// Other selection codes do nothing here.
		switch(select){
			case Constants.FOLD:
				// One fold per flag: it stores the flag, resets combo, counts as a card pick for
				// skill readiness, discards the current card and turns up the next one.
				if(!foldFlag){
					Constants.Log("FOLD");
					foldFlag = true;
					SaveFoldData(foldFlag);
					combo = 0;
					JsonBattleData.json_data["battle"]["combo"] = combo;

					//Enemy counter charged
					SkillCntChk();
					
					card_parent.BlowOffCard(currentNumber, select);
					// Card 13 has no successor. Example: at card 12 the fold turns up card 13 and
					// currentNumber becomes 13; at card 13 nothing is turned.
					if(currentNumber <= 12){
						int nextNumber = currentNumber + 1;
						card_parent.TurnUpCardFold(nextNumber);
						currentNumber++;
						JsonBattleData.json_data["battle"]["current_number"] = currentNumber;
					}
				}
				break;
			case Constants.HIGH:
			case Constants.LOW:
				string high_or_low = string.Empty;
				
				if (select == Constants.HIGH){
					high_or_low = "HIGH";
				} else {
					high_or_low = "LOW";
				}
				
				// Controller.Judgement returns "WIN" for a correct guess, "ERR" for a guess that
				// is not allowed, and another value for a miss.
				string result = Controller.Judgement(high_or_low, currentNumber);
				Constants.Log(high_or_low + "/Result:" + result);
				
				if (result != "ERR") {
					// Every judged guess counts toward skill readiness.
					SkillCntChk();
					
					card_parent.BlowOffCard(currentNumber, select);

					//It's correct prophecy
					if (result == "WIN") {
						// A correct guess adds one to combo in both the field and the JSON.
						combo += 1;
						JsonBattleData.json_data["battle"]["combo"] = combo;
						// カードをめくる処理
						if(currentNumber <= 12){
							int nextNumber = currentNumber + 1;
							// From the twelfth correct guess, the next card is turned by GoUpCard
							// instead of the high or low turn.
							if(combo >= 12){
								//Turn up 13 cards
								card_parent.GoUpCard(nextNumber);
							}else if(select == Constants.HIGH){
								card_parent.TurnUpCardHigh(nextNumber);
							}else{
								card_parent.TurnUpCardLow(nextNumber);
							}
						}
						
						//12 times
						if(combo >= 12){
							//in progress
							if((string)JsonBattleData.json_data["card"]["card_attribute"][currentNumber] == "pink"){
								// On the twelfth correct guess no attack runs now. A pink card
								// stores a heal for the perfect sequence, read by
								// StartPerfectSabaoAnimeMessage.
								parameter = Controller.MyHealPt(combo);
								
								//Field sabao heal clear flag
								perfect_anime_info = new AnimationParameter[1];
								perfect_anime_info[0] = parameter;
							}else{
								
								// Any other colour stores a single all-target entry, marked with
								// status −1.
								perfect_anime_info = new AnimationParameter[1];
								perfect_anime_info[0] = new AnimationParameter(1);	//ALL
								perfect_anime_info[0].status = -1;
							}
						}else{
							// Fewer than twelve correct guesses: win text and combo animation
							// play.
							effect_parent.WinTextMove();
							effect_parent.ComboAnimation(Constants.turn_up_time, combo);
							
							//not pink
							if((string)JsonBattleData.json_data["card"]["card_attribute"][currentNumber] != "pink"){
								
								// Controller.ASearch lists the attackers for the card's colour;
								// each attacks separately.
								int[] attacker = Controller.ASearch((string)JsonBattleData.json_data["card"]
										["card_attribute"][currentNumber]);
								
								for(int i = 0; i < attacker.Length; i++){					
									// Each attack carries its one-based order, the attacker total
									// and the queue length before it is enqueued.
									// UpdateAfterTeamAttack runs after each so a clear is caught
									// as soon as the last enemy falls.
									int[] id = new int[] { attacker[i] };
									parameter = Controller.TSearch(id, combo, enemy_lock_on);
									UpdateAfterTeamAttack();
									parameter.attackOrder = i +1;
									parameter.allAttackCount = attacker.Length;
									parameter.queueNum = animation_ctrl.GetQueueCount();
									attackedMessage += "S" + id[0] + "/AttackP:" + parameter.atkPt[0] + "_";
									animation_ctrl.EnqueueAnimation(parameter);

								}
								Constants.Log("ATTACK!_ATTR:" + (string)JsonBattleData.json_data["card"]["card_attribute"][currentNumber] + "_" + attackedMessage);
							}else{// your turn
								
								// A pink card heals the team by an amount based on combo instead
								// of attacking.
								parameter = Controller.MyHealPt(combo);
								animation_ctrl.EnqueueAnimation(parameter);
								//sounds
								sabao_parent.Heal(parameter.healHp[0], Constants.turn_up_time + 0.2f,
									(int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"]);
								Constants.Log("Heal!_" + parameter.healHp[0]);
								PlaySE(AudioController.SE.HEAL);
							}
						}
					//It's a choker mission
					} else {
						// カードをめくる処理
						if(currentNumber <= 12){
							// A miss still turns up the next card, unless this was card 13.
							int nextNumber = currentNumber + 1;
							if(select == Constants.HIGH){
								card_parent.TurnUpCardHigh(nextNumber);
							}else{
								card_parent.TurnUpCardLow(nextNumber);
							}
						}
						
						// Magic rescue: in colosseum mode with a MAGIC effect count above 0, if
						// every guess so far was correct (combo + 1 == currentNumber) and combo
						// has reached the start threshold, the magician animation replaces the
						// miss. Example: card 6, combo 5, threshold 3 qualifies.
						if(event_manager.IsColosseum
							&& sp_effect_manager.hasEffectOf(EffectConvert.MAGIC) && sp_effect_manager.GetEffect(EffectConvert.MAGIC) > 0
							&& combo + 1 == currentNumber
							&& combo >= sp_effect_manager.MagicStartComboPoint){
							
							sp_effect_manager.StartMagicianAnimation();
							
							// The card advances but combo is kept; the early return skips damage.
							// OnEndMagicEffectAnimation later adds one to combo.
							currentNumber++;
							JsonBattleData.json_data["battle"]["current_number"] = currentNumber;
							return;
						}
						
						// Miss effects play and the footer history is red-masked for combo + 1
						// cards.
						effect_parent.LoseTextMove();
						
						effect_parent.ScratchAnimationFromGcObj(gameObject, Constants.turn_up_time);
						
						footer_parent.AllDisplayRedMasked(Constants.turn_up_time, combo + 1);
						
						//not pink
						if((string)JsonBattleData.json_data["card"]["card_attribute"][currentNumber] != "pink"){
							// A non-pink miss lets the enemies hit the team; zero hit points
							// disables touch and sets game over.
							parameter = Controller.ESearch(currentNumber, combo);
							//sorting sound
							parameter.queueNum = animation_ctrl.GetQueueCount();
							sabao_parent.Damage(parameter.atkPt[0], Constants.turn_up_time,
								(int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"]);
							if((int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"] == 0){
								Constants.touch_ok_flg = false;
								gameover_flag = true;
								//RESTART OR FINISH
							}
							Constants.Log("Damage!_" + parameter.atkPt[0] + "/HP:" + (int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"]);
						}else{ //Enemy Heal
							// A pink miss heals the enemies; the target indexes are zero-based
							// into enemy_children.
							parameter = Controller.EHealPt(combo);
							enemy_parent.HealParticleAnimeStart(Constants.turn_up_time);
							
							for(int i = 0; i < parameter.target.Length; i++){
								enemy_parent.enemy_children[parameter.target[i]].Heal(parameter.healHp[i]);
							}
							animation_ctrl.EnqueueAnimation(parameter);
							Constants.Log("EnemyHeal!");
						}
						// A miss resets combo in the field and in the JSON.
						combo = 0;
						JsonBattleData.json_data["battle"]["combo"] = combo;
					}
					
					// Every judged guess, correct or not, advances the current card.
					currentNumber += 1;
					JsonBattleData.json_data["battle"]["current_number"] = currentNumber;
					
					// Logs how many enemies remain and their hit points.
					string left_enemy = "残敵" + Controller.CountLiveEnemy() +"体:";
					for(int i = 1; i <= JsonBattleData.enemyLength; i++){
						left_enemy += "E" + i + ">" + (int)JsonBattleData.json_data["enemy"]["character"][string.Empty + i]["hitpoint"] + " ";
					}
					
					Constants.Log(left_enemy);
					
					Constants.Log("TEAM_HIT_POINT:" + (int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"]);
					
				}else{
					//show alert
					footer_parent.SetArrowFlag(true);
					// A guess that is not allowed only shows an arrow hint and a sound; nothing
					// else changes.
					footer_parent.MoveArrow(select);
					PlaySE(AudioController.SE.SUGGEST);
				}
				break;
		}
	}
	
	//======================================================================
	/// <summary>
	///Next Step
	/// </summary>
	//======================================================================
	private STEP ChangeStep(int select)
	{
		// HIGH and LOW are applied directly; skills, retirement and fold need confirmation through
		// a modal.
		switch(select){
			case Constants.HIGH:
			case Constants.LOW:
				return STEP.UPDATE_DATA;
			case Constants.SKILL1://memo touch event is canceled
			case Constants.SKILL2:
			case Constants.SKILL3:
			case Constants.SKILL4:
			case Constants.SKILL5:
			case Constants.SKILL6:
			case Constants.SKILL_CONF1:
			case Constants.SKILL_CONF2:
			case Constants.SKILL_CONF3:
			case Constants.SKILL_CONF4:
			case Constants.SKILL_CONF5:
			case Constants.SKILL_CONF6:
			case Constants.RETIRE:// when skill try, is called
			//INFO:FOLD ONLY memo touch event is canceled
			case Constants.FOLD:
				return STEP.MODAL;
		}
		// No input keeps the current step.
		return STEP.NONE;
	}
	
	//======================================================================
	/// <summary>
	///Shuffle animation
	/// </summary>
	//======================================================================
	public void CardShuffle()
	{
		// A failed shuffle is only logged; the reset below still runs.
		if(!Controller.CardShuffle()){
			Constants.Log("CardShuffle_Error");
		}
		
		// A new deck starts at card 1 with no combo, and the footer history is emptied.
		currentNumber = 1;
		JsonBattleData.json_data["battle"]["current_number"] = currentNumber;
		combo = 0;
		JsonBattleData.json_data["battle"]["combo"] = combo;
		// The new cards are made and dealt from card 1.
		card_parent.MakeCards(currentNumber);
		card_parent.DealTheCards(currentNumber);
		
		//履歴場を空にする
		footer_parent.InitHistoryMasks();
		footer_parent.ResetBeforeHistory();
		
		//SAVE
		SaveJsonData(CommonUtilities.SHUFFLE_POS, 0);
		
		//Testrun protection Loading animation
		LoadingNowScene();
		
		// Set directly so SHUFFLE_END waits for the shuffle post to finish.
		step = STEP.SHUFFLE_END;
	}
	
	//======================================================================
	/// <summary>
	///anim end attack!
	/// </summary>
	//======================================================================
	private void UpdateAfterTeamAttack()
	{
		// Called after each team attack. When Controller reports the battle won, the target is
		// dropped, touch is disabled and clear_flag is set; during a skill attack in MODAL the
		// current card is masked here as well.
		if(Controller.IsBattleClear()){
			enemy_parent.ClearTarget();
			Constants.touch_ok_flg = false;
			clear_flag = true;
			if(step == STEP.MODAL){
				card_parent.SetCardBlackMask(currentNumber);
			}
		}else if(enemy_end_next && enemy_parent.IsTargeted()){
			// With enemy_end_next set, the target is dropped after this attack.
			enemy_parent.ClearTarget();
			enemy_end_next = false;
		}
		
	}
	//======================================================================
	/// <summary>
	///Skill Count up
	/// </summary>
	//======================================================================
	private void SkillCntChk()
	{
		// Raises card_select_count by one for each team member that has a skill, and marks the
		// skill ready once it reaches that member's skill_limit. Example: count 4 with limit 5
		// becomes 5, so the skill is ready.
		string cnt = "スキル発動まで:";
		// Character keys are one-based strings, while skill_limit is a zero-based array.
		for(int i = 0; i < JsonBattleData.teamLength; i++){
			bool hasSkill = sabao_parent.CheckSabaoHasSkill(i);
			if(hasSkill){
				int c = (int)JsonBattleData.json_data["team"]
					["character"][i + 1 + string.Empty]["card_select_count"];
				
				JsonBattleData.json_data["team"]
					["character"][i + 1 + string.Empty]["card_select_count"] = c + 1;
				
				cnt += "Sabao" + (i+1) + ":now" + (c+1) + "-limit" + (int)JsonBattleData.json_data["battle"]["skill_limit"][i] + "/";
				
				//decide possible to skill OR not
				if((int)JsonBattleData.json_data["team"]
					["character"][i + 1 + string.Empty]["card_select_count"] >= (int)JsonBattleData.json_data["battle"]["skill_limit"][i]){
						
					//possible to skill(set true for selecting skill)
					sabao_parent.SetSabaoCanMoveSkillOrNot(i, true);
				}
			}
			
		}
		// Logs each member's count and limit.
		Constants.Log(cnt);
	}
	#endregion
	
	#region NOT MonoBehaviour functions
	/// <summary>
	///start battle animation end message
	/// </summary>
	private void EndStartAnimeMessage()
	{
		// Polled by START_ANIME_PLAYING, which then moves to START_ANIME_END.
		start_anime_end_flg = true;
	}
	
	/// <summary>
	///perfect animation end message
	/// </summary>
	public void EndPerfectAnimeMessage()
	{
		// Clearing the flag lets PERFECT_ANIMATION go on to WAIT as a win and stops Update from
		// forcing PERFECT.
		perfect_anime_flg = false;
	}
	
	/// <summary>
	///end battle animation end message
	/// </summary>
	public void EndGameAnimeMessage()
	{
		// Lets GAMECLEAR accept a touch and GAMEOVER_SET_MODAL open the continue modal.
		game_end_anime_flg = true;
	}
	
	/// <summary>
	///carduArayaAnimation end
	/// </summary>
	public void EndTurnUpCardMessage()
	{
		// Runs after a card is turned up: it enables touch or masks the card, updates the footer
		// history, and handles reaching card 13.
		Constants.Log("CardTurnUpAnimeEnd");
		// A decided battle keeps touch disabled and masks the current card.
		if(!gameover_flag && !clear_flag){
			Constants.touch_ok_flg = true;
		}else{
			card_parent.SetCardBlackMask(currentNumber);
		}
		// Footer history marks the previous card and flashes the current one.
		footer_parent.SetBeforeNext(currentNumber - 1);
		footer_parent.FlashCurrentMask(currentNumber);
		if(currentNumber > 1){
			footer_parent.MaskNumber(currentNumber - 1);
		}
		// Twelve correct guesses from card 1 leave currentNumber at 13 with combo 12: a perfect
		// run.
		if(currentNumber == 13){
			// perfect_count is raised in the JSON before the perfect animation starts, and combo
			// is reset.
			if(combo >= 12){
				perfect_anime_flg = true;
				card_parent.SetCardBlackMask(currentNumber);
				
				// パーフェクト情況をアップデートする（note:パーフェクトの演出を始める前に）
				CommonUtilities.Log("perfect_count：" + JsonBattleData.json_data["battle"]["perfect_count"]);
				int perfect_count = (int)JsonBattleData.json_data["battle"]["perfect_count"];
				JsonBattleData.json_data["battle"]["perfect_count"] = perfect_count + 1;
				CommonUtilities.Log("perfect_count：" + JsonBattleData.json_data["battle"]["perfect_count"]);
				
				combo = 0;
				JsonBattleData.json_data["battle"]["combo"] = combo;
			}else{
				// Card 13 without a perfect goes to SHUFFLE directly, for a new deck.
				step = STEP.SHUFFLE;
			}
		}
	}
	
	/// <summary>
	///destory end blackFadeOut
	/// </summary>
	public void EndBlackFadeOut(GameObject fade_out)
	{
		// Removes the fade object after the fade finishes.
		Destroy(fade_out);
	}
	
	
	/// <summary>
	///Improved animation to run in sabao.
	///</summary>
	public void StartPerfectSabaoAnimeMessage()
	{
		// Status −1 marks the all-target entry stored on a non-pink perfect; each entry is
		// enqueued and started.
		if(perfect_anime_info[0].status == -1){
			for(int i = 0; i < perfect_anime_info.Length; i++)
			{
				//start animation
				animation_ctrl.EnqueueAnimation(perfect_anime_info[i]);
				animation_ctrl.StartAnimation(card_parent, sabao_parent, enemy_parent, header_parent, footer_parent, effect_parent);
			}
		}else{
			//start animation
			animation_ctrl.EnqueueAnimation(perfect_anime_info[0]);
			
			// Otherwise the stored heal is applied, and the team hit points are shown from the
			// JSON.
			sabao_parent.Heal(perfect_anime_info[0].healHp[0]);
			sabao_parent.SetHpCount((int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"]);
			PlaySE(AudioController.SE.HEAL);
			animation_ctrl.StartAnimation(card_parent, sabao_parent, enemy_parent, header_parent, footer_parent,effect_parent);
			
		}
	}
	
	public void PerfectAllOutAttack()
	{
		// Runs as a coroutine, so the kills can be spaced over time.
		StartCoroutine(StartPerfectAllOutAttack());
	}
	
	
	// Perfect animation fin, All enemies attack
	private System.Collections.IEnumerator StartPerfectAllOutAttack()
	{
		int medal = 0; // The amount of current medals
		
		// Search living enemies
		int[] e_list = Controller.LiveEnemyIndex();
		// Medals are recorded before the kills so drops can be detected afterwards.
		medal = (int)JsonBattleData.json_data["battle"]["money"];
		int enemy_count = e_list.Length;
		// Each living enemy, 0.08 s apart: JSON hit points set to 0, a possible item drop, the
		// death animation, and the child's hp set to 0. Indexes from LiveEnemyIndex are one-based.
		for(int i = 0; i < enemy_count; i++)
		{
			//time adjust
			yield return new WaitForSeconds(0.08f);
			int hitpoint_record = (int)JsonBattleData.json_data["enemy"]["character"]["" + e_list[i]]["hitpoint"];
			
			JsonBattleData.json_data["enemy"]["character"]["" + e_list[i]]["hitpoint"] = 0;
			Controller.EnemyDeadItemDrop(e_list[i]);
			
			PlaySE(AudioController.SE.HIT_DAMAGE);
			enemy_parent.EnemyDeadAnimationForPerfect(e_list[i]-1);
			
			//set state hate_hp = 0
			enemy_parent.enemy_children[e_list[i] - 1].hp = 0;
		}
		
		// The medal animation plays only if the drops changed the money.
		if(medal != (int)JsonBattleData.json_data["battle"]["money"]){
			header_parent.MedalAnimationStart(SHUFFLE_TIME);
			header_parent.SetMedalCount((int)JsonBattleData.json_data["battle"]["money"]);
		}
		// 終了を伝える
		EndPerfectAnimeMessage();
	}
	
	
	/// <summary>
	/// Runs when the magician animation ends. It lowers the MAGIC effect count by one, keeping its
	/// JSON type, so int 3 becomes 2 and string "3" becomes "2"; then it adds one to combo so the
	/// rescued miss counts as correct.
	/// </summary>
	public void OnEndMagicEffectAnimation(){
		
		JsonData magic_effect_value = JsonBattleData.json_data["appendix"]["character_effect"][sp_effect_manager.GetEffectIndex(EffectConvert.MAGIC)]["effect"];
		
		if(magic_effect_value.GetJsonType() == JsonType.Int){
			JsonBattleData.json_data["appendix"]["character_effect"][sp_effect_manager.GetEffectIndex(EffectConvert.MAGIC)]["effect"] = (int)magic_effect_value - 1;
		}else if(magic_effect_value.GetJsonType() == JsonType.String){
			JsonBattleData.json_data["appendix"]["character_effect"][sp_effect_manager.GetEffectIndex(EffectConvert.MAGIC)]["effect"] = int.Parse(magic_effect_value.ToString()) - 1 +"";
		}

		// The combo animation plays at once, with zero delay.
		combo++;
		JsonBattleData.json_data["battle"]["combo"] = combo;
		
		effect_parent.ComboAnimation(0.0f, combo);
	}
	
	//PlaySE
	public void PlaySE(AudioController.SE audio_id)
	{
		audio_ctrl.PlaySE(audio_id);
	}
	public void PlaySE(int audio_id)
	{
		audio_ctrl.PlaySE(audio_id);
	}
	
	//PlzSCRATCHSE
	public void ScratchAnimationSE()
	{
		PlaySE(AudioController.SE.SCRATCH_END);
	}
	
	//PlaySabaoBurstSE
	public void PlaySabaoBurstSE(int sabao_id)
	{
		audio_ctrl.PlaySabaoBurstSE(sabao_id);
	}
	
	//PlayWinVoice
	public void PlayWinVoiceSE()
	{
		audio_ctrl.PlayWinVoiceSE();
	}
	
	//PlayLoseVoice
	public void PlayLoseVoiceSE()
	{
		audio_ctrl.PlayLoseVoiceSE();
	}
	
	//BlackFadeOut
	public void StartBlackFadeOut()
	{
		// Each fade uses a new copy of the prefab loaded in Start.
		GameObject fade_out = Instantiate(fade_out_obj) as GameObject;
		fade_out.GetComponent<BlackFadeOut>().StartBlackFadeOut(this.gameObject);
	}
	
	//GameEndTextMovement ==> degital effect after animation function
	System.Collections.IEnumerator WaitMomentGameEnd(){
		// Waits 1 s, plus 1 s more for the shake when an enemy drop has finished, then stops the
		// music and starts the clear effect.
		yield return new WaitForSeconds(1.0f);
		
		if(enemy_parent.dropEndFlag){
			enemy_parent.DropShakeMove();
			yield return new WaitForSeconds(1.0f);
		}
		
		audio_ctrl.StopBGM();
		PlaySE(AudioController.SE.GAME_CLEAR);
		effect_parent.GameClearMove();
		sabao_parent.SetSabaoClearOrNot(true);

	}
	
	//TreasureBox
	public void OpenTreasureBox(){
		header_parent.OpenTreasureBox();
	}
	public void CloseTreasureBox(){
		header_parent.CloseTreasureBox();
	}
	//To send the ending treasure_box_drop DropIn animation
	public void DropInAnimationEnd(){
		// Only the first call per battle closes the box and shows the full treasure count.
		if(!treasureFlag){
			CloseTreasureBox();
			header_parent.SetTresureCount((int)JsonBattleData.json_data["battle"]["treasure_count"]);
			treasureFlag =true;
		}
	}
	
	// when Loading is show, time out process
	private void GameNowLoadingTimeOut(bool init){
		// With init false, time builds up; the first time it passes set_timer, the network error
		// is shown and checks stop (set_timer −1). With init true, the wait restarts with the full
		// 15 s.
		if(!init){
			//15秒たったら、ローディングを終了
			if(set_timer != -1.0f){
				time += Time.deltaTime;
				
				if(time > set_timer){
					//ネットワークの原因エラーモダル表示
					WebViewController.IsWwwError();
					
					time = 0;
					// −1 disables further checks until the next reset.
					set_timer = -1.0f;
				}
			}
		}else{
			//15秒たったら、ローディングを終了
			time = 0;
			set_timer = TIME_OUT;
		}
		
	}
	
	//SaveFoldData StringをBoolに変えします.
	private void SaveFoldData(bool save_flag){
		// A fold is stored as true only when the action type is not CONTINUE_POS; every other case
		// stores false.
		if(save_flag && (string)JsonBattleData.json_data["battle"]["action_type"] != CommonUtilities.CONTINUE_POS){
			NativePlugin.FoldSaveLocalData("true");
		}else{
			NativePlugin.FoldSaveLocalData("false");
		}
	}
	private void SaveIsContinueAfterData(bool save_flag){
		if(save_flag){
			NativePlugin.ContinueAfterSaveLocalData("true");
		}else{
			NativePlugin.ContinueAfterSaveLocalData("false");
		}
	}
	
	/// <summary>
	/// A win also loads the next page URL. In all cases the stored flags are cleared, the camera is
	/// turned off, the action is recorded, and scene 0 is loaded.
	/// </summary>
	private void NextHome(string action){
		
		if(action == CommonUtilities.WIN_POS){
			WebViewController.WebViewOnLoadNextPageURL();
		}
		
		SaveFoldData(false);
		SaveIsContinueAfterData(false);
		
		Camera.main.enabled = false;
		NativePlugin.instance.battle_action = action;
		game_stage_end = true;
		
		JsonBattleData.background = null;
		Application.LoadLevel(0);
	}
	
	/// <summary>
	///PlayNowScene
	/// </summary>
	private void LoadingNowScene(){

		// Creates a new object named "Loading", which later steps find and destroy by that name.
		GameObject loading = Instantiate(Resources.Load("Prefab/AnimationPrefab/LoadingPrefab"))as GameObject;
		loading.name = "Loading";
		//Show Background
		GameObject.Find("LoadingBackGround").gameObject.SetActive(false);
	}
	
	//save
	private void SaveJsonData(string action, int is_start)
	{
		CommonUtilities.Log("+++++SaveServer_Action:" + action + "+++++");
		
		// Shuffle posts are skipped once the battle is decided; every other action is recorded in
		// NativePlugin and posted.
		if(action == CommonUtilities.SHUFFLE_POS){
			if(clear_flag || gameover_flag){
				CommonUtilities.Log("________SaveJsonData SHUFFLE _ Battle End________");
			}else{
				NativePlugin.instance.battle_action = action;
				GetComponent<JsonBattleData>().BattleDataPost(action, is_start);
			}
		}else{
			NativePlugin.instance.battle_action = action;
			GetComponent<JsonBattleData>().BattleDataPost(action, is_start);
		}
	}
	
	#endregion
	
	/// <summary>
	/// NONE (−1) means no pending transition in next_step; NUM equals the number of states numbered
	/// 0 to 18.
	/// </summary>
	public enum STEP
	{
		NONE = -1,
		LOADING = 0,
		START_ANIME_PLAY = 1,
		START_ANIME_PLAYING = 2,
		START_ANIME_END = 3,
		WAIT = 4,
		UPDATE_DATA = 5,
		MODAL = 6,
		GAMECLEAR = 7,
		GAMECLEAR_WAIT = 8,
		GAMEOVER = 9,
		GAMEOVER_SET_MODAL = 10,
		PERFECT = 11,
		PERFECT_ANIMATION = 12,
		SHUFFLE = 13,
		SHUFFLE_END = 14,
		GAMEINIT = 15,
		RESTART = 16,
		OPTION_ANIMATION_PERFECT = 17,
		OPTION_ANIMATION_MEW_RECORD = 18,
		NUM = 19,
	}
}
