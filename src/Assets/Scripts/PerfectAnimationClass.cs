/*
 * Plays a one-shot full-screen "perfect" effect as a step machine driven from Update. Init must
 * run first: it finds the child objects, hides the background and queues the first step. Steps
 * that wait on a tween leave step unchanged and are moved on by onCompleteTween, which iTween
 * calls with one of the integer ids below. Steps that wait on time set timer, which Update counts
 * down before it runs any case. Along the way it messages GameController twice, spawns a
 * burn-effect prefab from a coroutine, and in the end destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;

public class PerfectAnimationClass : MonoBehaviour
{

	/// <summary>
	/// Update has no case for TEXT, so NUMBER and ALL_FADE_OUT park the machine there until a tween
	/// callback sets the next step.
	/// </summary>
	public enum STEP : int{
		NONE = -1,

		BG_FADE_IN,
		BG_FADE_OUT,
		NUMBER,
		RUBY,
		TEXT,
		ALL_FADE_OUT,
		CAMERA_SHAKE,
		THUNDER,
		BOMB,
		ENEMY_DESTROY,
		ANIMATION_END,

		NUM,
	};
	//演出ステップ
	private STEP step = STEP.NONE;
	/// <summary>
	/// Update copies next_step into step only after its switch, so a queued step starts on the
	/// following frame; onCompleteTween bypasses this and writes step directly.
	/// </summary>
	private STEP next_step = STEP.NONE;
	
	/*************************
	 *    定数
	 ************************/
	private const int PF_BG_FADE_IN = 0;
	/// <summary>
	/// Ids passed as oncompleteparams and matched in onCompleteTween to choose the next step.
	/// </summary>
	private const int PF_BG_FADE_OUT = 1;
	private const int PR_TEXT_END = 2;
	private const int ANIME_END = 3;
	private const int SHAKE_END = 4;
	private const int BOMB_END = 5;
	
	//パーフェクト演出時間
	private const float PERFECT_TIME = 5f;

	/*************************
	 *    メンバ変数
	 ************************/
	//タイマー
	private float timer;

	//変数
	private GameObject p_text;
	private GameObject ruby_obj;
	private GameObject pf_bg;
	private GameObject burn_color;
	private GameObject bomb_obj;
	private GameObject thunder_obj;

	private AudioController audio_ctrl;
	/// <summary>
	/// When false, the ruby object keeps its position during NUMBER.
	/// </summary>
	private bool ruby_anime_on;

	
	// 燃えるカラー座標
	Vector3[] burn_positions = {
		new Vector3 (0f, 0f, 0f),
		new Vector3 (1.5f, -3f, 0f),
		new Vector3 (-0.6f, -1.5f, 0f),
		new Vector3 (0f, 0.5f, 0f),
		new Vector3 (-2f, -2.5f, 0f)
	};


    public void Init(AudioController audio_ctrl, bool ruby_anime_on) {
        this.p_text = transform.Find("PerfectText").gameObject;
        this.ruby_obj = transform.Find("Ruby").gameObject;
        this.pf_bg = transform.Find("PerfectBackground").gameObject;
        this.burn_color = (GameObject)Resources.Load("Prefab/EffectPrefab/BurnColorEffect");
        this.bomb_obj = transform.Find("PerfectBomb").gameObject;
        this.thunder_obj = transform.Find("PerfectThunder2").gameObject;

        this.audio_ctrl = audio_ctrl;
        this.ruby_anime_on = ruby_anime_on;

        // A zero-length tween makes the background fully transparent before its renderer is
        // switched on, so it never shows opaque before BG_FADE_IN.
        iTween.ColorTo(pf_bg, iTween.Hash("a", 0f, "time", 0f)); // 背景は透明にするだけ
        pf_bg.GetComponent<SpriteRenderer>().enabled = true;

        //自身の処理を初期化する
        next_step = STEP.BG_FADE_IN;
    }

    /// <summary>
    /// timer is decremented every frame, even while a step waits on a tween, so it drifts below
    /// zero; each delay is therefore set fresh just before it is needed. A frame where it is still
    /// above zero skips the switch entirely.
    /// </summary>
    void Update() {
        //処理遅延時間の経過待ち
        timer -= Time.deltaTime;
        //タイマーの経過待ち
        if (timer > 0f) {
            return;
        }


        switch (step) {
            case STEP.BG_FADE_IN:
                //半透明にしていき、演出終了イベントを待つ
                if (iTween.Count(pf_bg) != 0) return;
                // The Count check keeps a new fade from starting on every frame, since step stays
                // BG_FADE_IN until the PF_BG_FADE_IN callback moves it to BG_FADE_OUT.
                iTween.ColorTo(pf_bg, iTween.Hash("a", 1f, "time", 0.3f, "oncomplete", "onCompleteTween", "oncompleteparams", PF_BG_FADE_IN,
                    "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
                break;

		case STEP.BG_FADE_OUT:
			//透明にしていき、演出終了イベントを待つ
			if(iTween.Count(pf_bg) != 0) return;
			// Fades out over 0.7s after a 0.4s delay; the PF_BG_FADE_OUT callback then moves to
			// NUMBER with a 1s wait.
			iTween.ColorTo(pf_bg,iTween.Hash("a",0f, "time",0.7f,"delay",0.4f, "oncomplete","onCompleteTween", "oncompleteparams", PF_BG_FADE_OUT,"oncompletetarget",gameObject, "easetype",iTween.EaseType.linear));
            GameObject.Find("GameController").SendMessage("StartPerfectSabaoAnimeMessage");

            break;
		
		case STEP.NUMBER:
			StartCoroutine(MakeBurnColorObj());//燃えだす演出コルーチン起動
			audio_ctrl.PlaySE(AudioController.SE_PERFECT_VOICE);//音出力
			audio_ctrl.PlaySE(AudioController.SE_PERFECT);
			transform.Find("ThunderEffect").renderer.enabled = true;
			transform.Find("Housha").renderer.enabled = true;
			
			// The number starts fully transparent, then fades to 0.6 alpha over 3s while growing
			// to 2.5 scale over 4s; neither tween reports back.
			SpriteRenderer perfect_number = transform.Find("PerfectNumber").GetComponent<SpriteRenderer>();
			perfect_number.material.color = new Color(1,1,1,0);
			perfect_number.enabled = true;
			
			//色変化
			iTween.ColorTo(perfect_number.gameObject,iTween.Hash("a",0.6f, "time",3f,"easetype", iTween.EaseType.linear));
			iTween.ScaleTo(perfect_number.gameObject,iTween.Hash("x",2.5f,"y",2.5f,"z",2.5f,"time",4f,"easetype",iTween.EaseType.linear));
			
			// Only this tween's completion (PR_TEXT_END) moves the sequence on, setting
			// ALL_FADE_OUT with a 2.5s wait.
			iTween.MoveTo(p_text,iTween.Hash("z",1,"time",1f, "easetype",iTween.EaseType.easeOutElastic, "oncomplete","onCompleteTween", "oncompleteparams",PR_TEXT_END,"oncompletetarget",gameObject));
			//ルビーの座標移動
			if(ruby_anime_on){
				iTween.MoveTo(ruby_obj,iTween.Hash("z",1, "time",1f, "easetype",iTween.EaseType.easeOutElastic));
			}

			next_step = STEP.TEXT;
			break;
		
		// Fades this object; completion with ANIME_END leads to CAMERA_SHAKE.
		case STEP.ALL_FADE_OUT:
            //全体をフェードアウト
            iTween.ColorTo(gameObject, iTween.Hash("a", 0f, "time", 0.3f, "oncomplete", "onCompleteTween", "oncompleteparams", ANIME_END,
                "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));

			next_step = STEP.TEXT;//次へ
			break;
		
		// From here every step is timed: 1.4s after the shake, 0.05s after thunder, 0.8s after the
		// bomb, 0.8s after enemy destroy, then the object is destroyed. The 1.8s shake is still
		// running when THUNDER starts.
		case STEP.CAMERA_SHAKE:
			audio_ctrl.PlaySE(AudioController.SE_SHAKE);//音出力
			//カメラ振動演出
			iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("x",-0.1f,"time",1.8f,"easetype", iTween.EaseType.linear));
			timer = 1.4f;
			next_step = STEP.THUNDER;//次へ
			break;
		
		case STEP.THUNDER:
			audio_ctrl.PlaySE(AudioController.SE_WIND);//音出力
			//サンダー演出
			thunder_obj.renderer.enabled = true;
			thunder_obj.renderer.material.color = new Color(1,1,1,1);
			// Loops a 0.02s fade after a 0.02s delay, giving a flicker until BOMB stops it about
			// 0.05s later.
			iTween.FadeTo(thunder_obj,iTween.Hash("alpha",0f, "time",0.02f,"delay",0.02f, "looptype",iTween.LoopType.loop));
			
			timer = 0.05f;
			next_step = STEP.BOMB;//次へ
			break;

		case STEP.BOMB:
			// The looping thunder tween is stopped first, since nothing else ends it.
			iTween.Stop(thunder_obj);
			thunder_obj.renderer.enabled = false;
			bomb_obj.renderer.enabled = true;
			bomb_obj.renderer.material.color = new Color(1,1,1,1);
			iTween.ShakePosition(bomb_obj,iTween.Hash("x",-0.2f,"y",-0.2f,"time",2f,"easetype", iTween.EaseType.linear));
			// Grows to 4x in 0.3s, then from 0.3s on grows by a further 5 while fading out over
			// 1s, shaking for 2s in all.
			iTween.ScaleTo(bomb_obj,iTween.Hash("x",4f,"y",4f, "time",0.3f, "easetype",iTween.EaseType.easeInQuart));
			iTween.ScaleAdd(bomb_obj,iTween.Hash("x",5f,"y",5f, "time",1,"delay",0.3f, "easetype",iTween.EaseType.linear));
			iTween.FadeTo(bomb_obj,iTween.Hash("alpha",0f, "time",1.0f,"delay",0.3f, "easetype",iTween.EaseType.linear));
			
			timer = 0.8f;
			next_step = STEP.ENEMY_DESTROY;//次へ
			
			break;
		
		// Sends PerfectAllOutAttack to the GameController object 0.8s after the bomb starts.
		case STEP.ENEMY_DESTROY:
			//爆発を入れ込む
			GameObject.Find("GameController").SendMessage("PerfectAllOutAttack");
			
			timer = 0.8f;
			next_step = STEP.ANIMATION_END;//次へ
			break;
		
		case STEP.ANIMATION_END:
			// Destroying the GameObject also stops Update and any MakeBurnColorObj coroutine still
			// running.
			Destroy(gameObject);
			break;			
		}
		
		if(next_step != STEP.NONE)
		{
			step = next_step;
			next_step = STEP.NONE ;
		}
	}
	
	
	//燃えるカラー
	IEnumerator MakeBurnColorObj(){
		int count = 0;
		// Three passes over the five burn_positions, 0.12s apart, spawn 15 burn effects over about
		// 1.8s.
		while(count < 3){
			int burn_cnt = 0;
			while(burn_cnt < burn_positions.Length){
				GameObject bc_obj = Instantiate(burn_color) as GameObject;
				bc_obj.transform.position = burn_positions[burn_cnt];
				
				
				yield return new WaitForSeconds(0.12f);
				burn_cnt++;
			}
			count++;
		}
	}

	/// <summary>
	/// iTween calls this by name with the oncompleteparams value. It writes step directly, so the
	/// new step runs on the next frame the timer allows. An unknown id changes nothing.
	/// </summary>
	public void onCompleteTween (int tween_id)
	{
		switch (tween_id) {
		case PF_BG_FADE_IN:
			step = STEP.BG_FADE_OUT;
			break;
		case PF_BG_FADE_OUT:
			step = STEP.NUMBER;
			// Reset to a full delay here because timer has kept running down since the last timed
			// wait.
			timer = 1.0f;
			break;
		case PR_TEXT_END:
			step = STEP.ALL_FADE_OUT;
			timer = 2.5f;
			break;
		case ANIME_END:
			step = STEP.CAMERA_SHAKE;
			break;
		case SHAKE_END:
			step = STEP.THUNDER;
			break;
		}
	}
}
