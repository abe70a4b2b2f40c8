/*
 * Runs two scripted battle tutorials as a state machine driven once per frame.
 * NativePlugin.instance.tutorial_num picks one of two switch blocks in Update, and each block
 * walks the STEP values from loading, through card dealing and popup explanations, to a clear
 * sequence that reloads scene 0. Each frame first advances the AnimationController queue; a shared
 * countdown timer can then pause the step machine, and a step moves on only by writing next_step,
 * which is applied at the end of Update. Popup steps show the next sprite from tutrial_pop_ups,
 * wait for a touch prompt and continue on a new single touch, while input steps wait for a token
 * from CheckTouchForTutrial. Attacks and skills come from the static Controller using
 * JsonBattleData, are queued for animation, and are followed by ControllerAfterMethod and the
 * End...Message callbacks, which update skill availability, targets and clear state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

/// <summary>
/// Unity requires Constants and JsonBattleData components on the same GameObject and adds them when
/// this script is added; Update reads the static battle data through JsonBattleData.
/// </summary>
[RequireComponent(typeof(Constants))]
[RequireComponent(typeof(JsonBattleData))]

public class TutrialController : MonoBehaviour
{
    /// <summary>
    /// Longest time, in seconds summed over CheckTouchForTutrial calls, between a touch beginning
    /// on a card and its release if the release is to count as a swipe.
    /// </summary>
    private const float FLICK_TIME = 0.8f;
    /// <summary>
    /// How long, in seconds, a finger that began on a card must stay down before
    /// CheckTouchForTutrial returns "Fold"; the tutorial 2 finger hint also uses this value as its
    /// target scale.
    /// </summary>
    private const float LONG_TAP_TIME = 0.7f;
    //Prefab読み込み関連
    private const string TOUCH_TEXT_PATH = "Prefab/AnimationPrefab/TouchTextPrefab";
    /// <summary>
    /// Name given to the spawned touch prompt; CreateTouchText, DestroyTouchText and the clear
    /// teardown all find the prompt by this name.
    /// </summary>
    private const string TOUCH_TEXT_NAME = "TouchText";
    /*
     * メインのシーケンスを定義
     * LOADING:ローディング中
     * START_ANIME_PLAYING:開始アニメーション再生中
     * START_ANIME_END:開始アニメーション再生終了
     * SHUFFLE:カードをシャッフル
     * NONE：何もしてない状態
     * 
     */
    public enum STEP
    {
        /// <summary>
        /// NONE marks "no pending transition" in next_step; Update copies next_step into step only
        /// when it is not NONE.
        /// </summary>
        NONE = -1,
        LOADING,
        START_ANIME_PLAY,
        START_ANIME_PLAYING,
        START_ANIME_END,
        /// <summary>
        /// Tutorial 1 runs TUTRIAL_POP1 to TUTRIAL_POP20 and tutorial 2 runs TUTRIAL_POP1 to
        /// TUTRIAL_POP9, so the same value drives different content in each flow;
        /// CheckTouchForTutrial also branches on TUTRIAL_POP2 and TUTRIAL_POP6.
        /// </summary>
        TUTRIAL_POP1,
        TUTRIAL_POP2,
        TUTRIAL_POP3,
        TUTRIAL_POP4,
        TUTRIAL_POP5,
        TUTRIAL_POP6,
        TUTRIAL_POP7,
        TUTRIAL_POP8,
        TUTRIAL_POP9,
        TUTRIAL_POP10,
        TUTRIAL_POP11,
        TUTRIAL_POP12,
        TUTRIAL_POP13,
        TUTRIAL_POP14,
        TUTRIAL_POP15,
        TUTRIAL_POP16,
        TUTRIAL_POP17,
        TUTRIAL_POP18,
        TUTRIAL_POP19,
        TUTRIAL_POP20,
        TUTRIAL_POP21,
        GAMECLEAR,
        GAMECLEAR_WAIT,//ゲームクリア待ち(演出を待って、ステージ選択に戻る)
        GAMEOVER,
        GAMEOVER_SET_MODAL,
        PERFECT,
        PERFECT_ANIMATION,
        SHUFFLE,//建物シーケンス内のシャッフル用シーケンス
        GAMEINIT,//最初にカードを表示するシーケンス
        /// <summary>
        /// NUM equals the number of values from LOADING onward and is not itself a state.
        /// </summary>
        NUM
    };

    /// <summary>
    /// Step whose case runs in Update this frame; only the transition block at the end of Update
    /// writes it.
    /// </summary>
    private STEP step;
    /// <summary>
    /// Cases write here instead of into step, so the current case finishes its frame before the
    /// change. The early returns inside cases skip the transition block, but no return path sets
    /// this first.
    /// </summary>
    private STEP next_step;//次にセットすべきステップ
    private ModalParentClass.MODAL_ID modal_id;//現在選択されているモーダルID
    private int modal_btn_num;//現在選択されているボタンを管理
    //設定項目
    [SerializeField]
    public Sprite[] tutrial_pop_ups;//ポップアップ
    /// <summary>
    /// SpriteRenderer on the child "TutrialPopUp". SetPopUp swaps its sprite and adds a collider,
    /// and HidePopUp hides it and removes the collider.
    /// </summary>
    private SpriteRenderer t_pop;//ポップアップ
    /// <summary>
    /// Index into tutrial_pop_ups for the next SetPopUp, which increments it after use. Tutorial 1
    /// starts at 0 and shows sixteen popups (ids 0 to 15). Tutorial 2 starts at 16 and shows five
    /// (16 to 20), so it needs at least 21 sprites in the array.
    /// </summary>
    private int pop_up_id;//次出すポップアップスプライトの配列ID
    /// <summary>
    /// True from SetPopUp until HidePopUp; popup steps branch on it so their show code runs only
    /// once.
    /// </summary>
    private bool pop_up_flg;//ポップアップ表示中か
    /// <summary>
    /// Countdown in seconds; while it is zero or above, Update decrements it and skips the step
    /// machine for that frame.
    /// </summary>
    private float timer;//各チュートリアルで待つタイマー
    private GameObject a_pop;//矢印ポップアップ
    private GameObject sabao_arrows;//スキルの矢印３連発
    private GameObject finger;//タップ様式(指)
    /// <summary>
    /// Both positions are world coordinates set in Start; tutorial 1 step 6 uses pop_pos_lower
    /// shifted down by 2.
    /// </summary>
    private Vector3 pop_pos_upper;//アイコンが上に表示される時の座標
    private Vector3 pop_pos_lower;//アイコンが下に表示される時の座標

    //リザルトフラグ
    public static bool tutorial_stage_end;//ステージが終了したかどうか
    /// <summary>
    /// Set only by EndStartAnimeMessage; START_ANIME_PLAYING polls it and clears it when moving on.
    /// </summary>
    private bool start_anime_end_flg;//開始アニメーションが終わったかどうかのフラグ
    /// <summary>
    /// Set by EndGameAnimeMessage; GAMECLEAR_WAIT ignores touches until it is true.
    /// </summary>
    private bool game_end_anime_flg;//ゲームクリア演出の後処理
    /// <summary>
    /// Static number of the card now face up. Each flip step raises it by one as the next card is
    /// turned up, and the battle JSON's card_attribute list is read at currentNumber - 1.
    /// </summary>
    public static int currentNumber;//現在のカードの数
    /// <summary>
    /// Kept equal to battle.combo in the JSON: each flip step increments it and writes it back, and
    /// CardShuffle and a perfect round reset both to 0.
    /// </summary>
    private int combo;//コマンド(ステージに初めて入る時取得、カードがめくれた時上書き)
    /// <summary>
    /// Static, set to 1 in Start; passed to the Controller searches and, minus one, to
    /// EnemyParentClass.SetTarget.
    /// </summary>
    public static int enemy_lock_on;//敵ロックオン
    /// <summary>
    /// When it is true and the battle is not cleared, ControllerAfterMethod moves the target, if
    /// one is shown, and then clears the flag.
    /// </summary>
    public static bool enemy_end_next;//敵がなくなり次のターゲットが現れたことを伝える
    private int money;
    private bool treasureFlag = false;//宝箱の終了フラグ
    private bool gameEndFlag = false;
    /// <summary>
    /// Static; set by ControllerAfterMethod when Controller.IsBattleClear is true, and read by
    /// EndTurnUpCardMessage and by the override at the end of Update.
    /// </summary>
    public static bool clear_flag = false;//赤で囲う
    public static bool gameover_flag = false;
    private bool perfect_anime_flg;

    private Vector2 inputPosition;
    private Vector2 outputPosition;
    /// <summary>
    /// True while a touch that began on a CardFront collider can still end as a swipe; set only on
    /// that Began and cleared after a swipe result.
    /// </summary>
    private bool flick_flg;
    /// <summary>
    /// Counts down from FLICK_TIME while flick_flg is true and is reset to FLICK_TIME whenever it
    /// is false, so a swipe has to end within that window.
    /// </summary>
    private float flick_timer;//flick認識時間
    private float long_tap_timer;//タップを続ける時間
    /// <summary>
    /// Finger id of a touch that began on a card during TUTRIAL_POP2. Any other Began sets it to
    /// -1, so long-press timing follows only that finger.
    /// </summary>
    private int finger_id;//指が複数ある対策

    //各スクリプト格納場所
    private AllCardsParentClass card_parent;//カード全体の把握
    private SabaoParentClass sabao_parent;//サバオ全体を把握
    private EnemyParentClass enemy_parent;//敵全体を把握
    private HeaderParentClass header_parent;//ヘッダーを変数に入れる
    private FooterParentClass footer_parent;//フッター
    private EffectParentClass effect_parent;//エフェクト全体の把握
    private ModalParentClass modal_parent;//モーダル全体の把握
    private AnimationController animation_ctrl;//アニメーションコントローラー格納
    private AudioController audio_ctrl;//音再生クラス
    /// <summary>
    /// Holds the prefab template loaded in Start; StartBlackFadeOut instantiates a copy on each
    /// call.
    /// </summary>
    private GameObject fade_out_obj;//暗転用オブジェクト
    private GameObject touch_text_original;
    /// <summary>
    /// Set only when CreateTouchText actually spawns a prompt and cleared by DestroyTouchText;
    /// popup steps use it to tell whether the prompt is up.
    /// </summary>
    private bool is_showed_touch_text = false;

    // Use this for initialization
    void Start()
    {
        // The popup renderer is a child of this object named "TutrialPopUp"; CheckTouchForTutrial
        // reports a hit on that name as a popup tap.
        t_pop = transform.Find("TutrialPopUp").GetComponent<SpriteRenderer>();
        pop_pos_upper = new Vector3(0f, 4f, 0f);
        pop_pos_lower = Vector3.zero;
        pop_up_id = 0;
        pop_up_flg = false;
        a_pop = GameObject.Find("ArrowPopUp");
        sabao_arrows = GameObject.Find("ArrowSabaoParent");
        finger = GameObject.Find("Finger");
        // GameObject.Find returns only active objects, so the arrow set is found first and
        // deactivated afterwards; TUTRIAL_POP5 activates it again.
        sabao_arrows.SetActive(false);
        // timer keeps its default 0, so the first Update only counts the timer below zero and
        // returns. The second Update applies LOADING through the transition block, and the third
        // runs the LOADING case.
        step = STEP.NONE;
        next_step = STEP.LOADING;
        // The statics below keep their values across scene loads, so they are reset here each time
        // the tutorial scene starts.
        tutorial_stage_end = false;
        start_anime_end_flg = false;
        game_end_anime_flg = false;
        treasureFlag = false;
        gameEndFlag = false;
        clear_flag = false;
        gameover_flag = false;
        enemy_lock_on = 1;
        enemy_end_next = false;
        flick_flg = false;
        // Both countdowns start full, so the first swipe or long press gets the whole window.
        flick_timer = FLICK_TIME;
        long_tap_timer = LONG_TAP_TIME;
        perfect_anime_flg = false;
        is_showed_touch_text = false;
        // The effect root is renamed "EffectParent" because the clear teardown destroys it by that
        // name.
        GameObject effect_prefab = (GameObject)Instantiate(Resources.Load("Prefab/EffectPrefab"));//EffectParent
        effect_prefab.name = "EffectParent";
        effect_parent = effect_prefab.GetComponent<EffectParentClass>();
        effect_parent.Init();

        // ModalParent and AudioController must already be in the scene; they are looked up by
        // name, not created.
        modal_parent = GameObject.Find("ModalParent").gameObject.GetComponent<ModalParentClass>();
        modal_parent.Init();//モーダルESCで消せるように
        audio_ctrl = GameObject.Find("AudioController").gameObject.GetComponent<AudioController>();//SE、BGM操作

        // START_ANIME_PLAY destroys this overlay by looking up "Loading".
        GameObject loading = (GameObject)Instantiate(Resources.Load("Prefab/AnimationPrefab/LoadingPrefab"));
        loading.name = "Loading";//必ず名前を同じにしておく
        // Only the prefab is loaded here; StartBlackFadeOut creates instances on demand.
        fade_out_obj = Resources.Load<GameObject>("Prefab/EffectPrefab/BlackFadeOutPrefab");//黒フェード演出用のプレハブ
        touch_text_original = Resources.Load<GameObject>(TOUCH_TEXT_PATH);
        animation_ctrl = GetComponent<AnimationController>();
        // Tutorial 2's START_ANIME_PLAY looks this component up and calls Init on it again.
        animation_ctrl.Init();
    }

    // Update is called once per frame
    void Update()
    {
        // The animation queue is serviced every frame, before the timer check, so queued attacks
        // keep playing while the step machine is paused.
        if (!animation_ctrl.IsAllAnimationEnd())
        {
            animation_ctrl.StartAnimation(card_parent, sabao_parent, enemy_parent, header_parent, footer_parent, effect_parent);
        }

        // Example: after SetTimer(0.8f) at 60 frames per second, the timer loses about 0.017 each
        // frame. The step machine therefore skips roughly 48 frames and resumes on the first frame
        // the value drops below zero.
        if (timer >= 0.0f)
        {
            timer -= Time.deltaTime;
            return;
        }

        // Shared by the steps that build attacks; each fills it from Controller.ASearch.
        int[] damage_a;
        // Only tutorial numbers 1 and 2 have flows; any other value leaves step unchanged apart
        // from the gameEndFlag override.
        if (NativePlugin.instance.tutorial_num == 1)
        {
            switch (step)
            {
                //ローディング中
                case STEP.LOADING:
                    // Polled every frame until the battle JSON has loaded; the LitJson values are
                    // cast explicitly to int.
                    if (JsonBattleData.wwwFlag)
                    {
                        combo = (int)JsonBattleData.json_data["battle"]["combo"];
                        money = (int)JsonBattleData.json_data["battle"]["money"];
                        currentNumber = (int)JsonBattleData.json_data["battle"]["current_number"];
                        audio_ctrl.Init();
                        audio_ctrl.PlayBGM();
                        next_step = STEP.START_ANIME_PLAY;
                    }
                    break;
                //開始アニメーション再生
                case STEP.START_ANIME_PLAY:
                    // The header, footer and Sabao roots must be built here, before the start
                    // animation; the next step then waits for EndStartAnimeMessage.
                    Destroy(GameObject.Find("Loading").gameObject);//ローディング切る
                    header_parent = GameObject.Find("Header").gameObject.GetComponent<HeaderParentClass>();
                    header_parent.InitChildren();
                    header_parent.SetMedalCount(money);
                    footer_parent = GameObject.Find("Footer").gameObject.GetComponent<FooterParentClass>();
                    footer_parent.InitChildren();
                    GameObject sabao_prefab = (GameObject)Instantiate(Resources.Load("Prefab/Sabao/SabaoParentPrefab"));
                    sabao_prefab.name = "SabaoParent";
                    sabao_parent = sabao_prefab.GetComponent<SabaoParentClass>();
                    sabao_parent.InitChildren();
                    header_parent.TutrialStartBattleTextAnimation1();//ステージ開始アニメーション再生
                    next_step = STEP.START_ANIME_PLAYING;
                    break;
                //開始アニメーション再生中
                case STEP.START_ANIME_PLAYING:
                    // Waits without a timer; the flag is cleared so that a later wait would need a
                    // new message.
                    if (start_anime_end_flg)
                    {
                        next_step = STEP.START_ANIME_END;
                        start_anime_end_flg = false;
                    }
                    break;
                //開始アニメーション再生終了
                case STEP.START_ANIME_END:
                    header_parent.SetStagePositionAndScale();//ステージ名移動
                    // Enemies and cards are created only after the start animation. Removing the
                    // enemy body collider below also keeps Physics2D.OverlapPoint from hitting it.
                    GameObject enemy_prefab = (GameObject)Instantiate(Resources.Load("Prefab/EnemyParentPrefab"));
                    enemy_prefab.gameObject.name = "EnemyParent";
                    enemy_parent = enemy_prefab.GetComponent<EnemyParentClass>();
                    enemy_parent.InitChildren();
                    //ボタン無効にするよ！
                    Destroy(enemy_parent.transform.Find("Enemy1/EnemyBody").GetComponent<BoxCollider2D>());
                    GameObject cards_prefab = (GameObject)Instantiate(Resources.Load("Prefab/AllCardsParentPrefab"));
                    cards_prefab.name = "AllCardsParent";
                    card_parent = cards_prefab.GetComponent<AllCardsParentClass>();
                    // Init here and DealTheCards later both receive the currentNumber read in
                    // LOADING.
                    card_parent.Init(currentNumber);
                    next_step = STEP.TUTRIAL_POP1;

                    // Pauses 0.8 seconds before the first popup appears.
                    SetTimer(0.8f);
                    break;
                //ゲーム開始処理後
                //Start Sign
                case STEP.TUTRIAL_POP1:
                    // Popup pattern used by most steps. The first pass shows the next sprite and
                    // pauses one second, and a later pass spawns the touch prompt. Once the prompt
                    // is up, a single new touch hides both and picks the next step; prompt
                    // creation and the touch check can succeed in the same frame.
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        // Pauses three seconds while the cards are dealt; SkillLevelSub and
                        // SkillCntChk run once here, so Sabao skill counts advance at the deal.
                        SetTimer(3f);

                        //以下チュートリアル前処理
                        card_parent.DealTheCards(currentNumber);
                        Controller.SkillLevelSub();
                        SkillCntChk();
                        next_step = STEP.TUTRIAL_POP2;
                    }
                    break;
                case STEP.TUTRIAL_POP2:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        SetTimer(0.3f);
                        next_step = STEP.TUTRIAL_POP3;
                    }
                    break;
                case STEP.TUTRIAL_POP3:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        a_pop.renderer.enabled = true;
                        // The arrow pulses by fading in from alpha 0 over 0.5 seconds in a
                        // ping-pong loop.
                        iTween.FadeFrom(a_pop, iTween.Hash("alpha", 0f, "time", 0.5f, "looptype", "pingpong"));
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP4;
                    }
                    break;
                case STEP.TUTRIAL_POP4:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        // Moves the same arrow below the centre; its fade loop from step 3 keeps
                        // running.
                        a_pop.transform.position = new Vector3(0f, -2.4f, 0f);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP5;
                    }
                    break;
                case STEP.TUTRIAL_POP5:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        a_pop.renderer.enabled = false;
                        // The single arrow is hidden and the set of three pulses in its place; on
                        // the tap, iTween.Init is called on the set.
                        sabao_arrows.SetActive(true);
                        iTween.FadeFrom(sabao_arrows, iTween.Hash("alpha", 0f, "time", 0.5f, "looptype", "pingpong"));
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP6;
                        iTween.Init(sabao_arrows);
                    }
                    break;
                case STEP.TUTRIAL_POP6:
                    if (!IsShowedPopUp())
                    {
                        // The lower position shifted down by 2 gives (0, -2, 0). The arrow set is
                        // stopped and destroyed in this step, so no later step may use
                        // sabao_arrows.
                        Vector3 lp = pop_pos_lower;
                        lp.y -= 2f;
                        SetPopUp(lp);
                        a_pop.renderer.enabled = true;
                        a_pop.transform.localEulerAngles = Vector3.zero;
                        a_pop.transform.position = Vector3.zero;
                        iTween.Stop(sabao_arrows);
                        Destroy(sabao_arrows);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        // Adding a collider to the first card's front lets OverlapPoint in
                        // CheckTouchForTutrial hit "CardFront", so a touch there can arm a swipe
                        // in step 8.
                        GameObject.Find("Card1/CardFront").AddComponent<BoxCollider2D>();
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP7;
                    }
                    break;
                case STEP.TUTRIAL_POP7:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        a_pop.renderer.enabled = false;
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP8;
                    }
                    break;
                case STEP.TUTRIAL_POP8:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        finger.renderer.enabled = true;
                        // The finger hint rotates to -85 degrees in a looping 1.3-second tween.
                        // Each loop start calls OnFingerTweenStart by name on this object, which
                        // restores the finger and fades it out.
                        iTween.RotateTo(finger, iTween.Hash("z", -85, "time", 1.3f, "looptype", "loop", "easetype", iTween.EaseType.easeInOutExpo,
                        "onstart", "OnFingerTweenStart", "onstarttarget", gameObject));
                    }
                    // This step has no early return, so the popup and the swipe check run in the
                    // same frame; only an upward swipe that began on a card ("High") moves on.
                    if (CheckTouchForTutrial() == "High")
                    {
                        HidePopUp();
                        next_step = STEP.TUTRIAL_POP9;
                        finger.renderer.enabled = false;
                        iTween.Stop(finger);
                    }
                    break;
                case STEP.TUTRIAL_POP9:
                    card_parent.BlowOffCard(currentNumber, Constants.HIGH);//吹き飛ぶ
                    // The assignment inside the argument raises currentNumber first, so
                    // TurnUpCardHigh gets the new number. For example, 1 becomes 2 and card 2 is
                    // turned up.
                    card_parent.TurnUpCardHigh(currentNumber = currentNumber + 1);//Prev to Next(次へのトランジション)
                    combo++;
                    JsonBattleData.json_data["battle"]["combo"] = combo;//コンボ更新
                    effect_parent.WinTextMove();
                    effect_parent.ComboAnimation(Constants.turn_up_time, combo);//コンボ演出
                    next_step = STEP.TUTRIAL_POP10;
                    SetTimer(2f);
                    break;
                //ハイとローについて
                case STEP.TUTRIAL_POP10:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP11;
                    }
                    break;
                case STEP.TUTRIAL_POP11:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        // Builds the attack for the card now face up. ASearch turns its attribute
                        // string into one damage value per hit, and each value becomes its own
                        // AnimationParameter.
                        money = (int)JsonBattleData.json_data["battle"]["money"];
                        damage_a = Controller.ASearch((string)JsonBattleData.json_data["card"]["card_attribute"][currentNumber - 1]);
                        for (int i = 0; i < damage_a.Length; i++)
                        {
                            int[] damage_a1 = { damage_a[i] };
                            // ControllerAfterMethod runs before the order fields are filled.
                            // Example: a two-element damage_a queues two parameters with
                            // attackOrder 1 and 2 and allAttackCount 2, each queueNum read just
                            // before its enqueue.
                            AnimationParameter ap = Controller.TSearch(damage_a1, combo, enemy_lock_on);//current_numberは攻撃直前のカード番号
                            ControllerAfterMethod(ap);
                            ap.attackOrder = i + 1;
                            ap.allAttackCount = damage_a.Length;
                            ap.queueNum = animation_ctrl.GetQueueCount();
                            animation_ctrl.EnqueueAnimation(ap);
                        }
                        // Pauses 3.5 seconds; the next step also waits until the animation queue
                        // is empty before showing its popup.
                        SetTimer(3.5f);
                        next_step = STEP.TUTRIAL_POP12;
                    }
                    break;
                case STEP.TUTRIAL_POP12:
                    // The popup appears only after every queued attack animation has finished.
                    if (!IsShowedPopUp() && animation_ctrl.IsAllAnimationEnd())
                    {
                        SetPopUp(pop_pos_upper);
                        a_pop.transform.position = new Vector3(0f, -3f, 0f);
                        // A 180-degree turn around z points the arrow the other way, at (0, -3,
                        // 0).
                        a_pop.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                        a_pop.renderer.enabled = true;
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP13;
                    }
                    break;
                case STEP.TUTRIAL_POP13:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        // Moves the flipped arrow left to (-2.38, -3, 0).
                        a_pop.transform.position = new Vector3(-2.38f, -3f, 0f);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP14;
                    }
                    break;
                case STEP.TUTRIAL_POP14:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        a_pop.renderer.enabled = false;
                        // Restores an opaque white finger with zero rotation, then loops it toward
                        // +85 degrees, the mirror of step 8.
                        finger.renderer.material.color = new Color(1f, 1f, 1f, 1f);
                        finger.renderer.enabled = true;
                        finger.transform.localEulerAngles = Vector3.zero;
                        iTween.RotateTo(finger, iTween.Hash("z", 85, "time", 1.3f, "looptype", "loop", "easetype", iTween.EaseType.easeInOutExpo,
                        "onstart", "OnFingerTweenStart", "onstarttarget", gameObject));
                    }
                    // A downward swipe that began on a card ("Low") is required here.
                    if (CheckTouchForTutrial() == "Low")
                    {
                        HidePopUp();
                        next_step = STEP.TUTRIAL_POP15;
                        finger.renderer.enabled = false;
                        iTween.Stop(finger);
                    }
                    break;
                case STEP.TUTRIAL_POP15:
                    // Same flip as step 9 but for a low guess: the card is blown off as LOW,
                    // currentNumber is raised and the next card is turned up.
                    card_parent.BlowOffCard(currentNumber, Constants.LOW);//吹き飛ぶ
                    card_parent.TurnUpCardLow(currentNumber = currentNumber + 1);//Prev to Next(次へのトランジション)
                    combo++;
                    JsonBattleData.json_data["battle"]["combo"] = combo;//コンボ更新
                    effect_parent.WinTextMove();
                    effect_parent.ComboAnimation(Constants.turn_up_time, combo);//コンボ演出
                    SetTimer(1.7f);
                    next_step = STEP.TUTRIAL_POP16;
                    break;
                case STEP.TUTRIAL_POP16:
                    if (!IsShowedPopUp())
                    {
                        // Stops the tweens on ComboText and its children before the popup is
                        // shown.
                        GameObject combo_obj = GameObject.Find("ComboText");
                        iTween.Stop(combo_obj, true);
                        SetPopUp(pop_pos_upper);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP17;
                    }
                    break;
                case STEP.TUTRIAL_POP17:
                    //コンボ終了演出
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP18;
                    }
                    break;
                case STEP.TUTRIAL_POP18:
                    //ComboTextフェードアウト演出
                    iTween.FadeTo(GameObject.Find("ComboText"),
                        iTween.Hash("alpha", 0, "time", 0.15f, "delay", 0.35f, "easetype", iTween.EaseType.linear));
                    // The combo text fades over 0.15 seconds after a 0.35-second delay, while its
                    // electric effect is hidden at once; the attack for the current card is then
                    // queued as in step 11.
                    GameObject.Find("ComboText/ComboElectroEffect").renderer.enabled = false;

                    money = (int)JsonBattleData.json_data["battle"]["money"];
                    damage_a = Controller.ASearch((string)JsonBattleData.json_data["card"]["card_attribute"][currentNumber - 1]);
                    for (int i = 0; i < damage_a.Length; i++)
                    {
                        int[] damage_a1 = { damage_a[i] };
                        AnimationParameter ap = Controller.TSearch(damage_a1, combo, enemy_lock_on);//current_numberは攻撃直前のカード番号
                        ControllerAfterMethod(ap);
                        ap.attackOrder = i + 1;
                        ap.allAttackCount = damage_a.Length;
                        ap.queueNum = animation_ctrl.GetQueueCount();
                        animation_ctrl.EnqueueAnimation(ap);
                    }
                    SetTimer(3f);
                    next_step = STEP.TUTRIAL_POP19;
                    break;
                case STEP.TUTRIAL_POP19:
                    // The swipe check below runs every frame, even before the animations end and
                    // the popup appears; the half-second timer starts in the frame the popup is
                    // shown.
                    if (!IsShowedPopUp() && animation_ctrl.IsAllAnimationEnd())
                    {
                        SetPopUp(pop_pos_upper);
                        finger.renderer.material.color = new Color(1f, 1f, 1f, 1f);
                        finger.renderer.enabled = true;
                        finger.transform.localEulerAngles = Vector3.zero;
                        iTween.RotateTo(finger, iTween.Hash("z", 85, "time", 1.3f, "looptype", "loop", "easetype", iTween.EaseType.easeInOutExpo,
                        "onstart", "OnFingerTweenStart", "onstarttarget", gameObject));
                        SetTimer(0.5f);
                    }
                    if (CheckTouchForTutrial() == "Low")
                    {
                        HidePopUp();
                        next_step = STEP.TUTRIAL_POP20;
                        finger.renderer.enabled = false;
                        iTween.Stop(finger);
                    }
                    break;
                case STEP.TUTRIAL_POP20:
                    // Flip and attack happen in one step: the next card is turned up and its
                    // attack queued at once, and GAMECLEAR follows after 3.5 seconds.
                    card_parent.BlowOffCard(currentNumber, Constants.LOW);//吹き飛ぶ
                    card_parent.TurnUpCardLow(currentNumber = currentNumber + 1);//Prev to Next(次へのトランジション)
                    combo++;
                    JsonBattleData.json_data["battle"]["combo"] = combo;//コンボ更新
                    effect_parent.WinTextMove();
                    effect_parent.ComboAnimation(Constants.turn_up_time, combo);//コンボ演出
                    money = (int)JsonBattleData.json_data["battle"]["money"];
                    damage_a = Controller.ASearch((string)JsonBattleData.json_data["card"]["card_attribute"][currentNumber - 1]);
                    for (int i = 0; i < damage_a.Length; i++)
                    {
                        int[] damage_a1 = { damage_a[i] };
                        AnimationParameter ap = Controller.TSearch(damage_a1, combo, enemy_lock_on);//current_numberは攻撃直前のカード番号
                        ControllerAfterMethod(ap);
                        ap.attackOrder = i + 1;
                        ap.allAttackCount = damage_a.Length;
                        ap.queueNum = animation_ctrl.GetQueueCount();
                        animation_ctrl.EnqueueAnimation(ap);
                    }
                    SetTimer(3.5f);
                    next_step = STEP.GAMECLEAR;
                    break;
                case STEP.GAMECLEAR:
                    // WaitMomentGameEnd is started, by name, once the queue is empty; the step
                    // moves on at once while the coroutine plays the clear effect.
                    if (animation_ctrl.IsAllAnimationEnd())
                    {
                        StartCoroutine("WaitMomentGameEnd");
                        gameEndFlag = false;
                        next_step = STEP.GAMECLEAR_WAIT;//処理なしで次へ
                    }
                    break;
                case STEP.GAMECLEAR_WAIT:
                    // Any touch counts once EndGameAnimeMessage has set the flag; clearing the
                    // flag makes the teardown run once.
                    if (Input.touchCount > 0 && game_end_anime_flg)
                    {
                        tutorial_stage_end = true;
                        game_end_anime_flg = false;
                        Destroy(GameObject.Find(TOUCH_TEXT_NAME));
                        effect_parent.StopiTweenAfterDestroy();
                        // All iTween tweens in the scene are stopped before the battle roots are
                        // destroyed by the names given when they were created.
                        iTween.Stop();
                        string[] destroy_objects = { "EnemyParent", "AllCardsParent", "EffectParent" };
                        for (int i = 0; i < destroy_objects.Length; i++)
                        {
                            Destroy(GameObject.Find(destroy_objects[i]).gameObject);//バトル終了なのでDestroy
                        }
                        JsonBattleData.background = null;
                        // Clears the background reference and asks WebViewController to load its
                        // next page before returning to scene 0.
                        WebViewController.WebViewOnLoadNextPageURL();//継続用の
                        //暗転先へ移動
                        Application.LoadLevel(0);
                    }
                    break;
            }
        }
        else if (NativePlugin.instance.tutorial_num == 2)
        {
            switch (step)
            {
                case STEP.LOADING:
                    if (JsonBattleData.wwwFlag)
                    {
                        combo = (int)JsonBattleData.json_data["battle"]["combo"];
                        money = (int)JsonBattleData.json_data["battle"]["money"];
                        currentNumber = (int)JsonBattleData.json_data["battle"]["current_number"];
                        // Continues after tutorial 1's sixteen popups, so this flow shows sprites
                        // 16 to 20.
                        pop_up_id = 16;
                        audio_ctrl.Init();
                        audio_ctrl.PlayBGM(5);//戦闘前提のチュートリアルが故Team0
                        audio_ctrl.PlaySE(AudioController.SE_WARNING);//セッション開始音
                        next_step = STEP.START_ANIME_PLAY;
                    }
                    break;//開始前
                case STEP.START_ANIME_PLAY:
                    Destroy(GameObject.Find("Loading").gameObject);//ローディング切る
                    // Looks the AnimationController up and initialises it again, although Start
                    // already did so.
                    animation_ctrl = GetComponent<AnimationController>();
                    header_parent = GameObject.Find("Header").gameObject.GetComponent<HeaderParentClass>();
                    footer_parent = GameObject.Find("Footer").gameObject.GetComponent<FooterParentClass>();
                    animation_ctrl.Init();//アニメーションコントローラ初期化
                    header_parent.InitChildren();//ヘッダー初期処理
                    header_parent.SetMedalCount(money);//メダル初期化
                    footer_parent.InitChildren();//ヘッダーとフッターの内部アニメーション初期化
                    GameObject sabao_prefab = (GameObject)Instantiate(Resources.Load("Prefab/Sabao/SabaoParentPrefab"));
                    sabao_prefab.name = "SabaoParent";
                    sabao_parent = sabao_prefab.GetComponent<SabaoParentClass>();
                    sabao_parent.InitChildren();
                    // Start animation variant called with argument 0; the following step still
                    // waits for EndStartAnimeMessage.
                    header_parent.StartBossBattleTextAnimation2(0);
                    next_step = STEP.START_ANIME_PLAYING;
                    break;
                case STEP.START_ANIME_PLAYING:
                    if (start_anime_end_flg)
                    {
                        next_step = STEP.START_ANIME_END;
                        start_anime_end_flg = false;
                    }
                    break;
                case STEP.START_ANIME_END:
                    header_parent.SetStagePositionAndScale();//ステージ名のポジションを少し左に
                    GameObject enemy_prefab = (GameObject)Instantiate(Resources.Load("Prefab/EnemyParentPrefab"));
                    enemy_prefab.gameObject.name = "EnemyParent";
                    enemy_parent = enemy_prefab.GetComponent<EnemyParentClass>();
                    enemy_parent.InitChildren();
                    //ボタン無効にするよ！
                    Destroy(enemy_parent.transform.Find("Enemy1/EnemyBody").GetComponent<BoxCollider2D>());
                    GameObject cards_prefab = (GameObject)Instantiate(Resources.Load("Prefab/AllCardsParentPrefab"));
                    cards_prefab.name = "AllCardsParent";
                    card_parent = cards_prefab.GetComponent<AllCardsParentClass>();
                    card_parent.Init(currentNumber);
                    next_step = STEP.TUTRIAL_POP1;
                    break;
                case STEP.TUTRIAL_POP1:
                    // No popup in this step: the cards are dealt behind a three-second pause, and
                    // SkillCntChk is not called.
                    SetTimer(3f);
                    card_parent.DealTheCards(currentNumber);
                    Controller.SkillLevelSub();//チュートリアルでは敵と当たらないのでここで加算する
                    next_step = STEP.TUTRIAL_POP2;
                    break;
                //指でカードを押す
                case STEP.TUTRIAL_POP2:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        finger.renderer.enabled = true;
                        // The finger sits at (0, -3.5), rotated 270 degrees. Each one-second loop
                        // shrinks it to scale 0.7 and slides it 0.8 left, and OnFingerTweenStart2
                        // fades it at each loop start.
                        finger.transform.position = new Vector3(0f, -3.5f, 0f);
                        finger.transform.localEulerAngles = new Vector3(0f, 0f, 270f);
                        iTween.ScaleTo(finger, iTween.Hash("x", LONG_TAP_TIME, "y", LONG_TAP_TIME, "z", LONG_TAP_TIME,
                        "time", 1f, "looptype", "loop", "easetype", iTween.EaseType.easeInCirc));
                        iTween.MoveBy(finger, iTween.Hash("x", -0.8f, "time", 1f, "looptype", "loop", "easetype", iTween.EaseType.easeInCirc,
                        "onstart", "OnFingerTweenStart2", "onstarttarget", gameObject));
                    }
                    // "Fold" comes from either a press held on a card longer than LONG_TAP_TIME or
                    // a swipe more than 75 pixels to the right. The finger's scale is restored
                    // before its tweens stop.
                    if (IsShowedPopUp() && CheckTouchForTutrial() == "Fold")
                    {
                        HidePopUp();
                        finger.renderer.enabled = false;
                        finger.transform.localScale = Vector3.one;
                        iTween.Stop(finger);
                        next_step = STEP.TUTRIAL_POP3;
                    }
                    break;
                case STEP.TUTRIAL_POP3:
                    card_parent.BlowOffCard(currentNumber, Constants.FOLD);//吹き飛ぶ
                    effect_parent.FoldTextMove();
                    // skill_limit[0] is set to 1 before SkillCntChk, so a Sabao with a skill at
                    // index 0 becomes usable on this call; SetSabaoCanMoveSkillOrNot then enables
                    // index 0 regardless.
                    JsonBattleData.json_data["battle"]["skill_limit"][0] = 1;//サバオが使える残すカード枚数を1に
                    SkillCntChk();//サバオをタップできるか更新する
                    sabao_parent.SetSabaoCanMoveSkillOrNot(0, true);//スキルを使えるように
                    // The next card is turned up with currentNumber + 1 and the field is raised
                    // afterwards, the same result as the assignment form in tutorial 1.
                    card_parent.TurnUpCardHigh(currentNumber + 1);
                    currentNumber++;
                    SetTimer(2.5f);
                    next_step = STEP.TUTRIAL_POP4;
                    break;
                case STEP.TUTRIAL_POP4:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        // Adds 255 to the finger's alpha so the finger faded by step 2 shows
                        // again, then places it at (0.5, -1.5) rotated 330 degrees.
                        finger.renderer.material.color += new Color(0f, 0f, 0f, 255f);
                        finger.transform.position = new Vector3(0.5f, -1.5f, 0f);
                        finger.transform.localEulerAngles = new Vector3(0f, 0f, 330f);
                        finger.renderer.enabled = true;
                    }
                    // "Sabao1" is the parent name CheckTouchForTutrial returns when a touch begins
                    // on a collider whose name contains "Bubble".
                    if (IsShowedPopUp() && CheckTouchForTutrial() == "Sabao1")
                    {
                        HidePopUp();
                        finger.renderer.enabled = false;
                        modal_parent.SetSmallModalForTutrial();//指示を出す
                        // The No button is deactivated, so only ButtonYes can end the modal.
                        GameObject.Find("ButtonNo").SetActiveRecursively(false);
                        next_step = STEP.TUTRIAL_POP5;
                    }
                    break;
                //サバオの弾き出し、モーダルの操作を受け続ける
                case STEP.TUTRIAL_POP5:
                    // The hit test is done here instead of in CheckTouchForTutrial, with z set to
                    // the absolute value of the camera's z minus 0.5; only a touch that begins on
                    // ButtonYes does anything.
                    if (Input.touchCount > 0)
                    {
                        Touch t = Input.GetTouch(0);
                        Vector3 touch_point = (Vector3)t.position;
                        //このクラスクリック判定がおかしくなるのでこちらでz座標を取る
                        string action = string.Empty;
                        touch_point.z = Math.Abs(Camera.main.transform.position.z - 0.5f);//オブジェクトのzになるとスクリーン座標を飛ぶ感じになる？
                        Vector2 p = GameObject.Find("CameraPrefab").camera.ScreenToWorldPoint(touch_point);
                        Collider2D collision = Physics2D.OverlapPoint(p);
                        if (collision == null)
                        {
                        }
                        else if (t.phase == TouchPhase.Began)
                        {
                            action = collision.collider2D.gameObject.name;
                            if (action == "ButtonYes")
                            {
                                int skill_kind = 1;//サバオの種類を取得
                                int alive = Controller.CountLiveEnemy();
                                int skill_kind2 = Controller.SklKindChk(skill_kind);
                                // SklKindChk gates the skill. Only when it returns 1 is a skill
                                // AnimationParameter built with status 4, queued, and then passed
                                // to ControllerAfterMethod; the card attacks call
                                // ControllerAfterMethod before queueing.
                                if(skill_kind2 == 1)
                                {
                                    AnimationParameter ap = Controller.SklTSearch(skill_kind, alive, enemy_lock_on);//スキル発動
                                    ap.status = 4;
                                    animation_ctrl.EnqueueAnimation(ap);
                                    ControllerAfterMethod(ap);//コントローラ通過後処理
                                }
                                //サバオとモーダルを処理
                                sabao_parent.SkillAttackEnd(skill_kind);
                                // The modal is cleared and the queue started at once, and skill
                                // index 0 is switched off again for the 4-second pause.
                                modal_parent.ClearSmallModal();
                                animation_ctrl.StartAnimation(card_parent, sabao_parent, enemy_parent, header_parent, footer_parent, effect_parent);
                                SetTimer(4f);
                                sabao_parent.SetSabaoCanMoveSkillOrNot(0, false);
                                next_step = STEP.TUTRIAL_POP6;
                            }
                        }
                    }
                    break;
                case STEP.TUTRIAL_POP6:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        next_step = STEP.TUTRIAL_POP7;
                    }
                    break;
                case STEP.TUTRIAL_POP7:
                    //次の矢印発生
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        // The arrow moves to the upper left, (-2.7, 3.3), with its rotation reset
                        // to zero after the 180-degree turn.
                        a_pop.transform.position = new Vector3(-2.7f, 3.3f, 0f);
                        a_pop.transform.localEulerAngles = Vector3.zero;
                        a_pop.renderer.enabled = true;
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        a_pop.renderer.enabled = false;
                        next_step = STEP.TUTRIAL_POP8;
                    }
                    break;
                case STEP.TUTRIAL_POP8:
                    // Starts the enemy drop animation and gives it three seconds before the last
                    // popup.
                    enemy_parent.DropShakeMove();
                    SetTimer(3f);
                    next_step = STEP.TUTRIAL_POP9;
                    break;
                case STEP.TUTRIAL_POP9:
                    if (!IsShowedPopUp())
                    {
                        SetPopUp(pop_pos_upper);
                        // Mirror of step 7, at the upper right.
                        a_pop.transform.position = new Vector3(2.7f, 3.3f, 0f);
                        a_pop.renderer.enabled = true;
                        SetOneSecondTimer();
                        return;
                    }
                    if (IsShowedPopUp() && !IsShowedTouchText())
                    {
                        CreateTouchText();
                    }
                    if (IsShowedTouchText() && IsTouchBeginning())
                    {
                        HidePopUp();
                        DestroyTouchText();
                        a_pop.renderer.enabled = false;
                        next_step = STEP.GAMECLEAR;
                        // GAMECLEAR runs after one second. The popup is already hidden by then, so
                        // its first pass plays the clear sound and effect.
                        SetOneSecondTimer();
                    }
                    break;
                case STEP.GAMECLEAR:
                    if (!IsShowedPopUp())
                    {
                        PlaySE(AudioController.SE_GAME_CLEAR);
                        effect_parent.GameClearMove();
                        next_step = STEP.GAMECLEAR_WAIT;//処理なしで次へ
                    }
                    break;
                case STEP.GAMECLEAR_WAIT:
                    // Same teardown as in tutorial 1.
                    if (Input.touchCount > 0 && game_end_anime_flg)
                    {
                        tutorial_stage_end = true;
                        game_end_anime_flg = false;
                        Destroy(GameObject.Find(TOUCH_TEXT_NAME));
                        effect_parent.StopiTweenAfterDestroy();
                        iTween.Stop();
                        string[] destroy_objects = { "EnemyParent", "AllCardsParent", "EffectParent" };
                        for (int i = 0; i < destroy_objects.Length; i++)
                        {
                            Destroy(GameObject.Find(destroy_objects[i]).gameObject);//バトル終了なのでDestroy
                        }
                        JsonBattleData.background = null;
                        WebViewController.WebViewOnLoadNextPageURL();//継続用の
                        //暗転先へ移動
                        Application.LoadLevel(0);
                    }
                    break;
            }
        }

        // Runs after either switch, so when gameEndFlag is true it replaces whatever step the case
        // chose; clear_flag wins over gameover_flag.
        if (gameEndFlag)
        {
            if (clear_flag)//パーフェクト処理
            {
                next_step = STEP.GAMECLEAR;
            }
            else if (gameover_flag)
            {
                next_step = STEP.GAMEOVER;
            }
        }

        //ステップを遷移
        if (next_step != STEP.NONE)
        {
            // The only place step changes; next_step returns to NONE so each request is applied
            // once.
            step = next_step;
            next_step = STEP.NONE;
        }
    }

    /// <summary>
    /// Reads only the first touch and turns it into a token. The token is "CardFront" for a Began
    /// on a card in TUTRIAL_POP6, the parent name of a Bubble collider, "TutrialPopUp", "Fold" for
    /// a long press or right swipe, "High" or "Low" for a vertical swipe, or an empty string. Hit
    /// tests convert the screen point to world space and use Physics2D.OverlapPoint, while swipes
    /// compare start and end positions in screen pixels. The method also advances the flick and
    /// long-press timers.
    /// </summary>
    private string CheckTouchForTutrial()
    {
        //タップの処理
        if (Input.touchCount > 0)
        {
            Touch t = Input.GetTouch(0);
            Vector3 touch_point = (Vector3)t.position;
            //このクラスクリック判定がおかしくなるのでこちらでz座標を取る
            string action = string.Empty;
            // ScreenToWorldPoint uses z as the distance in front of the camera, so the point lands
            // on a plane that far away.
            touch_point.z = Math.Abs(Camera.main.transform.position.z);//オブジェクトのzになるとスクリーン座標を飛ぶ感じになる？
            Vector2 p = GameObject.Find("CameraPrefab").camera.ScreenToWorldPoint(touch_point);
            Collider2D collision = Physics2D.OverlapPoint(p);
            if(t.phase == TouchPhase.Began)
            {
                // Every new touch first cancels any pending swipe and long press; they are armed
                // again only if the touch starts on CardFront.
                flick_flg = false;//フリックできる準備をする
                finger_id = -1;
                if (collision != null)
                {
                    action = collision.collider2D.gameObject.name;
                    if(action == "CardFront")
                    {
                        if (step == STEP.TUTRIAL_POP6)
                        {
                            // In step 6, a card tap is reported at once without arming a swipe.
                            return action;
                        }
                        else if (step == STEP.TUTRIAL_POP2)
                        {
                            finger_id = t.fingerId;
                            long_tap_timer = LONG_TAP_TIME;//長押し時間初期化
                        }
                        // The start position is kept in screen pixels, which is what the 60 and 75
                        // thresholds below measure.
                        inputPosition = (Vector2)(touch_point);//開始位置を記録
                        flick_flg = true;//フリックできる状態になる
                    }
                    else if (action.Contains("Bubble"))
                    {
                        //サバオを倒すチュートリアル画面時の処理
                        return collision.collider2D.transform.parent.name;//Sabao1～３を返す
                    }
                    else if (action == "TutrialPopUp")
                    {
                        return action;
                    }
                }
            }
            else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
            {
                // Only the finger recorded in TUTRIAL_POP2 counts, and long_tap_timer is not reset
                // after "Fold" until the next such Began. At 60 frames per second, it drops below
                // zero after about 42 frames of holding.
                if(t.fingerId == finger_id)
                {
                    long_tap_timer -= Time.deltaTime;//指を押し続ける
                    if (long_tap_timer < 0.0f)
                    {
                        return "Fold";
                    }
                }
            }
            else if (t.phase == TouchPhase.Ended)
            {
                //flick認識終了
                outputPosition = (Vector2)(touch_point);//終了位置を記録
                //フリック判定
                if (inputPosition.y - outputPosition.y < -60f && flick_flg && flick_timer > 0)
                {
                    //上スワイプ
                    inputPosition = Vector2.zero;//カード位置を初期化
                    // Reached when the finger ends more than 60 pixels higher than it started: a
                    // start at y 300 and an end at y 400 give 300 - 400 = -100. The vertical
                    // checks come first, so a diagonal past both thresholds counts as High or Low,
                    // not Fold.
                    flick_flg = false;
                    flick_timer = FLICK_TIME;
                    return "High";
                }
                else if (inputPosition.y - outputPosition.y > 60f && flick_flg && flick_timer > 0)
                {
                    //下スワイプ
                    inputPosition = Vector2.zero;//カード位置を初期化
                    // Low means the finger ended more than 60 pixels lower than it started.
                    flick_flg = false;
                    flick_timer = FLICK_TIME;
                    return "Low";
                }
                else if (inputPosition.x - outputPosition.x < -75f && flick_flg && flick_timer > 0)
                {
                    //右スワイプ
                    inputPosition = Vector2.zero;//カード位置を初期化
                    // Fold means the finger moved more than 75 pixels right without a vertical
                    // result. Left swipes and short moves return an empty string and leave
                    // flick_flg set until the next Began.
                    flick_flg = false;
                    flick_timer = FLICK_TIME;
                    return "Fold";
                }
            }
        }
        //フリックできる状態になる時間（してないけど）
        if (flick_flg)
        {
            // Runs on every call that does not return early, including the Began frame, so the
            // swipe window shrinks from the moment the touch starts.
            flick_timer -= Time.deltaTime;
        }
        else
        {
            flick_timer = FLICK_TIME;
        }
        return string.Empty;
    }

    /// <summary>
    /// Restarts the deck at card 1 with combo 0, keeping the fields and the battle JSON equal. It
    /// then rebuilds and deals the cards and resets the footer history; EndTurnUpCardMessage calls
    /// it when card 13 is reached without a perfect combo.
    /// </summary>
    public void CardShuffle()
    {
        currentNumber = 1;
        JsonBattleData.json_data["battle"]["current_number"] = currentNumber;
        combo = 0;//コンボも0から
        JsonBattleData.json_data["battle"]["combo"] = combo;
        //次のカードを全体に出し直したり、スリーブカード出したり、後処理
        card_parent.MakeCards(currentNumber);
        card_parent.DealTheCards(currentNumber);
        footer_parent.InitHistoryMasks();
        footer_parent.ResetBeforeHistory();
    }

    /*
     * コントローラーが走った後の処理
     */
    private void ControllerAfterMethod(AnimationParameter aniPara)
    {
        // Each Controller result first advances the Sabao skill counts, so every hit passed here
        // counts toward skill limits. A cleared battle then removes the target, blocks card
        // touches and raises clear_flag. Otherwise a pending enemy_end_next moves the target to
        // enemy_lock_on - 1 when a target is shown; for example, enemy_lock_on 2 puts it at index
        // 1.
        SkillCntChk();
        //クリア判定
        if (Controller.IsBattleClear())
        {
            enemy_parent.ClearTarget();//最後の一体になった時点でターゲットを消す
            Constants.touch_ok_flg = false;//カードをめくらない
            clear_flag = true;//ゲームをパーフェクト終了フラグをオン
        }
        else if (enemy_end_next && enemy_parent.IsTargeted())//前のターゲットがいなくなり、
        {
            enemy_parent.SetTarget(enemy_lock_on - 1);//次のターゲットの場所にターゲットを移動させる
            enemy_end_next = false;//フラグを落とす
        }
    }

    /*
     * サバオとスキル数をチェックして、
     * 使用回数余ってたらサバオを動かして使えることを伝える
     */
    private void SkillCntChk()
    {
        // JSON character keys count from 1 ("1", "2", ...), while Sabao and skill_limit indexes
        // count from 0. For each member whose Sabao has a skill, card_select_count is incremented
        // and stored back, and the Sabao is enabled once the count reaches skill_limit. For
        // example, a count of 0 and a limit of 1 give 1 >= 1, unlocking the skill on this call;
        // enabling repeats on every later call.
        for (int i = 1; i <= JsonBattleData.teamLength; i++)
        {
            bool check = sabao_parent.CheckSabaoHasSkill(i - 1);
            //サバオがいた時の処理
            if (check)
            {
                int cnt = (int)JsonBattleData.json_data["team"]["character"]["" + i]["card_select_count"];
                JsonBattleData.json_data["team"]["character"]["" + i]["card_select_count"] = ++cnt;
                if ((int)JsonBattleData.json_data["team"]["character"]["" + i]["card_select_count"] >= (int)JsonBattleData.json_data["battle"]["skill_limit"][i - 1])
                {
                    sabao_parent.SetSabaoCanMoveSkillOrNot(i - 1, true);//スキルを使えるように
                }
            }
        }
    }

    /*
     * SetupEffectで開始アニメーションが終わったら呼ばれるメソッド
     * 開始アニメーションフラグを立てる
     */
    private void EndStartAnimeMessage()
    {
        // START_ANIME_PLAYING polls this flag, and nothing else in this class sets it.
        start_anime_end_flg = true;
    }

    /*
     * PerfectAnimationで演出が終わったら呼ばれるメソッド
     * アニメーションフラグを折る
     */
    public void EndPerfectAnimeMessage()
    {
        // perfect_anime_flg is raised in EndTurnUpCardMessage and cleared here.
        perfect_anime_flg = false;
    }

    /*
     * GameEndで演出が終わったら呼ばれるメソッド
     * アニメーションフラグを立てる
     */
    public void EndGameAnimeMessage()
    {
        // GAMECLEAR_WAIT accepts the closing touch only after this is set.
        game_end_anime_flg = true;
    }

    /*
     * QueueAnimationがめくり終了したら呼ばれるメソッド
     * ゲームのフラグを管理する
     */
    public void EndTurnUpCardMessage()
    {
        // Card touching is re-enabled only while the battle is neither lost nor cleared; otherwise
        // the current card is masked instead.
        if (!gameover_flag && !clear_flag)
        {
            Constants.touch_ok_flg = true;//めくり終わったらカードをタッチするオーケーだね
        }
        else
        {
            card_parent.SetCardBlackMask(currentNumber);//最後のカードにだけかかる
        }
        footer_parent.SetBeforeNext(currentNumber - 1);//めくった後にcurrentNumberをインクリメントした
        footer_parent.FlashCurrentMask(currentNumber);//前の数字を上書きしてlastにして、めくった所をcurrent
        if (currentNumber > 1)//@1だとマスクに-1が入る
        {
            footer_parent.MaskNumber(currentNumber - 1);
        }

        //カードが13に到達した時の処理
        if (GameController.currentNumber == 13)
        {
            // The 13-card check reads GameController.currentNumber, a static of another class, not
            // this class's currentNumber. A combo of 12 or more counts as perfect: the card is
            // masked, perfect_count in the JSON rises by one and combo returns to 0. A lower combo
            // destroys card 13 and reshuffles through CardShuffle.
            if (combo >= 12)
            {
                //パーフェクトフラグ
                perfect_anime_flg = true;
                card_parent.SetCardBlackMask(currentNumber);
                int cnt = (int)JsonBattleData.json_data["battle"]["perfect_count"];//パーフェクトカウントインクリメント
                JsonBattleData.json_data["battle"]["perfect_count"] = cnt + 1;//パーフェクト回数インクリメント
                combo = 0;
                JsonBattleData.json_data["battle"]["combo"] = combo;//コンボはリセット
            }
            else
            {
                card_parent.DestroyCard(13);//13消してCardShuffleに入る
                CardShuffle();
            }
        }
    }

    public void EndBlackFadeOut(GameObject fade_out)
    {
        // Destroys whichever fade object is passed in.
        Destroy(fade_out);
    }

    /*
     * SEを再生する処理
     */
    public void PlaySE(int audio_id)
    {
        // This and the wrappers below forward to AudioController; ScratchAnimationSE always plays
        // SE_DAMAGE.
        audio_ctrl.PlaySE(audio_id);
    }

    public void PlayWinVoiceSE()
    {
        audio_ctrl.PlayWinVoiceSE();
    }

    public void ScratchAnimationSE()
    {
        PlaySE(AudioController.SE_DAMAGE);
    }

    public void PlaySabaoBurstSE(int sabao_id)
    {
        audio_ctrl.PlaySabaoBurstSE(sabao_id);
    }

    public void StartBlackFadeOut()
    {
        //黒フェードアウト演出
        GameObject fade_out = (GameObject)Instantiate(fade_out_obj);
        // Each call instantiates a new fade object and hands it this GameObject.
        fade_out.GetComponent<BlackFadeOut>().StartBlackFadeOut(gameObject);
    }

    IEnumerator WaitMomentGameEnd()
    {
        // The drop animation starts only if the enemy parent reports it has not already run. After
        // 1.8 seconds the clear sound plays and GameClearMove follows.
        if (!enemy_parent.dropEndFlag)
        {
            enemy_parent.DropShakeMove();//サバオが揺れて、カードが落ちる
        }
        yield return new WaitForSeconds(1.8f);
        PlaySE(AudioController.SE_GAME_CLEAR);
        effect_parent.GameClearMove();//ゲームクリア演出
    }

    /*
     * VictorySceneで宝箱が爆発したら呼ばれる
     * ヘッダー側にフラグ渡す（宝箱が開くから）
     */
    public void OpenTreasureBox()
    {
        header_parent.OpenTreasureBox();
    }

    /*
     * VictorySceneで宝箱が落ちた時に呼ばれる
     * ここで宝箱が開いた状態から閉じた状態に変わる
     * 数は今増える瞬間ではないのでここでセットする
     */
    public void CloseTreasureBox()
    {
        header_parent.CloseTreasureBox();
    }

    /*
     * VictorySceneで宝箱が跳ねて目的の場所につく時に呼ばれる
     * ここにフラグ渡して、宝箱の中身入れるのと、数値上書き
     */
    public void DropInAnimationEnd()
    {
        // treasureFlag makes this run once per scene: the box is closed and the header count set
        // from battle.treasure_count.
        if (!treasureFlag)
        {
            CloseTreasureBox();//テクスチャを閉じた状態にするよ！
            header_parent.SetTresureCount((int)JsonBattleData.json_data["battle"]["treasure_count"]);
            treasureFlag = true;
        }
    }

    /*
     * ポップアップをデータに従ってセットする
     */
    private void SetPopUp(Vector3 pos)
    {
        // Sets the flag, shows the next sprite at pos and advances pop_up_id. A collider is added
        // on each call so taps can hit "TutrialPopUp", and HidePopUp removes it. Sprites taller
        // than 3 units are raised by 0.45, so (0, 4, 0) becomes (0, 4.45, 0).
        pop_up_flg = true;
        t_pop.renderer.enabled = true;
        t_pop.transform.position = pos;
        t_pop.sprite = tutrial_pop_ups[pop_up_id];
        pop_up_id++;
        BoxCollider2D box = t_pop.gameObject.AddComponent<BoxCollider2D>();
        if (t_pop.sprite.bounds.size.y > 3f)
        {
            t_pop.transform.position += new Vector3(0f, 0.45f, 0f);
        }
    }

    /*
     * ポップアップを消す
     */
    private void HidePopUp()
    {
        pop_up_flg = false;
        t_pop.renderer.enabled = false;
        // Destroy takes effect at the end of the frame; removing the collider keeps later SetPopUp
        // calls from stacking colliders.
        Destroy(t_pop.collider2D);
    }

    private bool IsShowedPopUp()
    {
        return pop_up_flg;
    }

    private void OnFingerTweenStart()
    {
        // iTween onstart callback named in the hashes of tutorial 1 steps 8, 14 and 19. Each loop
        // restores full opacity and fades the finger out over one second with easeInExpo.
        finger.renderer.material.color = new Color(1f, 1f, 1f, 1f);
        iTween.FadeTo(finger, iTween.Hash("alpha", 0f, "time", 1f, "easetype", iTween.EaseType.easeInExpo));
    }

    private void OnFingerTweenStart2()
    {
        // Callback for tutorial 2 step 2: inside each one-second loop, the finger stays visible
        // for 0.6 seconds and then fades out over 0.2 seconds.
        finger.renderer.material.color = new Color(1f, 1f, 1f, 1f);
        iTween.FadeTo(finger, iTween.Hash("alpha", 0f, "time", 0.2f, "delay", 0.6f, "easetype", iTween.EaseType.easeInCirc));
    }

    private bool IsTouchBeginning()
    {
        // True only when exactly one finger is down and it began this frame; a second finger or a
        // held touch does not count.
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                return true;
            }
        }
        return false;
    }

    private void CreateTouchText()
    {
        // A prompt is created only if none with that name exists, and the flag is set only when
        // one is created.
        if (GameObject.Find(TOUCH_TEXT_NAME) == null)
        {
            GameObject touch_text = (GameObject)Instantiate(touch_text_original);
            touch_text.name = TOUCH_TEXT_NAME;
            is_showed_touch_text = true;
        }
    }

    private void DestroyTouchText()
    {
        is_showed_touch_text = false;
        Destroy(GameObject.Find(TOUCH_TEXT_NAME));
    }

    private bool IsShowedTouchText()
    {
        return is_showed_touch_text;
    }

    private void SetTimer(float set_time)
    {
        // Update's timer gate reads this value and counts it down by Time.deltaTime, so the
        // argument is in seconds.
        timer = set_time;
    }

    private void SetOneSecondTimer()
    {
        SetTimer(1f);
    }
}
