/*
 * Animates one team attack as a frame-driven step machine: the listed members burst, fire light
 * balls at their targets, apply damage and deaths to the enemies, show hit effects, then play a
 * return effect and report to the parent. Init must run first; it captures the parent objects and
 * sets a start delay. Waiting steps poll flags that are set true only by the callbacks at the end:
 * ReceiveBurstEnd for the burst, DestroyAttackEffect for the balls, and DestroyBackEffect or
 * DestroyBackEffect2 for the return. member, target, atkPt and isDead are read as parallel arrays
 * by index.
 */
using UnityEngine;

public class TeamAttackAnimationClass : MonoBehaviour {
    public enum STEP : int{
		NONE = -1,

		INIT,
		BURST,
		BURSTING,
		ATTACK,
		ATTACKING,
		DAMAGE,
		HIT,
		DAMAGING,
		BACK,
		ANIMATION_END,
		
		NUM,
	};
	//演出ステップ
	private STEP step = STEP.NONE;
	/// <summary>
	/// Update commits next_step into step only after its switch, so each queued step runs on the
	/// following frame.
	/// </summary>
	private STEP next_step = STEP.NONE;

	public AnimationParameter animation_info;	// アニメーション内容
	private SabaoParentClass sabao_parent = null;
	private EnemyParentClass enemy_parent = null;
	private HeaderParentClass header_parent = null;
	private FooterParentClass footer_parent = null;
	private EffectParentClass effect_parent = null;
	/// <summary>
	/// Divides the durations of the ball, hit and return tweens, so a speed of 2 halves them; it is
	/// also passed on to the Sabao and enemy animations.
	/// </summary>
	private float speed = 0.0f;
	private GameObject enemy_damage_text;

	/// <summary>
	/// Base flight time of a light ball in seconds, before division by speed.
	/// </summary>
	private float ATTACK_EFFECT_TIME = 0.5f;
	private bool burst_flg = false;		// 転身完了フラグ
	private bool attack_end_flg = false;	// 攻撃完了フラグ
	private bool back_end_flg = false;		// 戻り完了フラグ
	private float timer = 0.0f;	// タイマー
	private AnimationController anime_ctrl;
	/// <summary>
	/// Loaded once in Init; MakeHitEffect instantiates it, so Init must run before any hit.
	/// </summary>
	private GameObject hit_loaded;
	private GameObject rebirth_loaded;
	private GameObject ball_hit_loaded;
	
	// 初期化
	// AnimationClass初期ポジション
    public void Init(AnimationParameter animation_info, SabaoParentClass sabao_parent, EnemyParentClass enemy_parent, HeaderParentClass header_parent, FooterParentClass footer_parent, EffectParentClass effect_parent, float speed, GameObject enemy_damage_text) {
        this.animation_info = animation_info;
        this.sabao_parent = sabao_parent;
        this.enemy_parent = enemy_parent;
        this.header_parent = header_parent;
        this.footer_parent = footer_parent;
        this.effect_parent = effect_parent;
        this.speed = speed;
        this.enemy_damage_text = enemy_damage_text;
        this.burst_flg = false;
        this.attack_end_flg = false;
        this.back_end_flg = false;
        anime_ctrl = transform.parent.GetComponent<AnimationController>();
        hit_loaded = (GameObject)Resources.Load("Prefab/EffectPrefab/HitPrefab");
        rebirth_loaded = (GameObject)Resources.Load("Prefab/Sabao/SabaoRebirth");

        // The start delay is what remains of the turn-up time after skipTime, never below 0, plus
        // 0.125s per attack order. Example: if that remainder were 0.5 and attackOrder 2, timer
        // starts at 0.75.
        timer = Constants.turn_up_time - this.animation_info.skipTime;
        if (timer < 0)
        {
            timer = 0;
        }
        timer += this.animation_info.attackOrder * 0.125f;

        next_step = STEP.BURST;//初期か次へ
    }

    void Update() {
        switch (step) {
            case STEP.BURST:
                timer -= Time.deltaTime;
                // A combo of -1 skips the wait, so skills burst at once.
                if (timer < 0 || animation_info.combo == -1) {
                    for (int i = 0; i < animation_info.member.Length; i++) {
                        // member ids are 1-based: the SE message gets the id as is, BurstSabao
                        // gets id - 1.
                        transform.parent.gameObject.SendMessage("PlaySabaoBurstSE", animation_info.member[i]);	// 転身SE再生
                        sabao_parent.BurstSabao(animation_info.member[i] - 1, gameObject, speed);	// 表示中サバオの転身画像表示&Goodの星演出
                    }
                    next_step = STEP.BURSTING;//次へ
                }
                break;
            case STEP.BURSTING:	// サバオの各画像演出終了を待機中
                // burst_flg is set only by ReceiveBurstEnd, so the sequence waits here until that
                // message arrives.
                if (burst_flg) {
                    next_step = STEP.ATTACK;//次へ
                }
                break;
            case STEP.ATTACK:
                for (int i = 0; i < animation_info.member.Length; i++) {
                    transform.parent.gameObject.SendMessage("PlaySE", AudioController.SE_SKILL);	// Attack SE再生
                    // member[i] fires at target[i], so target needs at least as many entries as
                    // member.
                    MakeAttackEffect(animation_info.member[i], enemy_parent.enemy_children[animation_info.target[i]].pos, speed);
                }
                next_step = STEP.ATTACKING;//次へ
                break;
            case STEP.ATTACKING:
                // Set by the first ball whose path completes, so damage begins when the earliest
                // ball lands, not the last.
                if (attack_end_flg) {
                    next_step = STEP.DAMAGE;//次へ
                }
                break;
            case STEP.DAMAGE:
                // Loops over target and reads atkPt and isDead with the same index, so those
                // arrays must be at least as long as target.
                int array_size = animation_info.target.Length;
                for (int i = 0; i < array_size; i++) { // 引数がisDeadList
                    if (enemy_parent.enemy_children[animation_info.target[i]].is_boss) {
                        // ボスは体の中央に
                        Vector3 boss_pos = enemy_parent.enemy_children[animation_info.target[i]].pos;
                        // Boss damage text sits 1.1 units above the boss position.
                        boss_pos.y += 1.1f;
                        MakeEnemyDamageText(animation_info.atkPt[i], boss_pos);
                    }
                    else {
                        Vector3 enemy_pos = enemy_parent.enemy_children[animation_info.target[i]].pos;
                        // Each attack order shifts the text 0.06 further in -z; for example, order
                        // 3 puts it at the enemy's z minus 0.18.
                        enemy_pos.z -= animation_info.attackOrder * 0.06f;	// ダメージテキスト手前化
                        MakeEnemyDamageText(animation_info.atkPt[i], enemy_pos);
                    }
                    // Damage and DamageAnimation run for every target, dead or not.
                    enemy_parent.enemy_children[animation_info.target[i]].Damage(animation_info.atkPt[i]);
                    enemy_parent.enemy_children[animation_info.target[i]].DamageAnimation(speed);
                    if (animation_info.isDead[i] != 0) {
                        transform.parent.gameObject.SendMessage("PlaySE", AudioController.SE_DEAD);	// 敵死亡 SE再生
                        enemy_parent.EnemyDeadAnimation(animation_info.target[i]);
                        // メダル獲得時の処理
                        if (animation_info.medal != 0) {
                            // Runs once per killed target when medal is nonzero, with the same
                            // medal value each time.
                            header_parent.MedalAnimationStart(0.3f);
                            header_parent.SetMedalCount(animation_info.medal);
                        }
                    }
                }
                next_step = STEP.HIT;//次へ
                break;
            case STEP.HIT:
                // Skill hits (combo -1) get no SE and no offset; normal hits each play the attack
                // SE and get a small random offset.
                if (animation_info.combo == -1) {//スキル中だったらエフェクトをヒット時に表示させる
                    for (int i = 0; i < animation_info.member.Length; i++) {
                        MakeHitEffect(enemy_parent.enemy_children[animation_info.target[i]].pos, speed, true, 0);
                    }
                }
                else {
                    // Seeding with the frame count plus i gives each member a different offset,
                    // and the same offsets for the same frame.
                    int seed = Time.frameCount;
                    for (int i = 0; i < animation_info.member.Length; i++) {
                        transform.parent.gameObject.SendMessage("PlaySE", AudioController.SE_ATTACK);	// Hit SE再生
                        Vector3 vec = enemy_parent.enemy_children[animation_info.target[i]].pos;

                        //ヒットエフェクトにちょっとしたズレを加える
                        System.Random rand = new System.Random((seed + i));
                        // The angle is a whole degree from 0 to 359.
                        float ran_angle = rand.Next(0, 360);
                        float randian = ran_angle * Mathf.PI / 180f;
                        // Next(0, 20) returns 0 to 19, so the distance runs from -1.0 to 0.9; a
                        // negative value points the offset the other way. Example: angle 0 and a
                        // draw of 15 give distance 0.5 and an offset of (0.5, 0, 0).
                        float randist = (rand.Next(0, 20) - (10f)) * 0.1f;

                        float rx = randist * Mathf.Cos(randian);
                        float ry = randist * Mathf.Sin(randian);

                        Vector3 random_vec = new Vector3(rx, ry, 0f);
                        Vector3 send_vec = vec + random_vec;
                        MakeHitEffect(send_vec, speed, true, 0f);
                    }
                }
                next_step = STEP.DAMAGING;
                // Damage texts and hits get 0.15s before the members return.
                timer = 0.15f;
                break;
            case STEP.DAMAGING:
                if (timer > 0) {
                    timer -= Time.deltaTime;
                } else {
                    for (int i = 0; i < animation_info.member.Length; i++) {
                        // Each call places a rebirth effect and also starts a 0.17s timer on this
                        // object that sets back_end_flg.
                        MakeBackSabaoAnimation(animation_info.member[i]);
                    }
                    transform.parent.gameObject.SendMessage("PlaySE", AudioController.SE_SABAO_BACK);	// 戻るSE

                    next_step = STEP.ANIMATION_END;
                    break;
                }
                break;
            case STEP.ANIMATION_END:
                if (back_end_flg) {
                    for (int i = 0; i < animation_info.member.Length; i++) {
                        sabao_parent.BackSabao(animation_info.member[i]);
                    }
                    // attackOrder 1 and values of 0 or less notify the parent with
                    // OnAnimationComplete; any order above 1 only destroys this object.
                    if (animation_info.attackOrder == 1) {
                        transform.parent.gameObject.SendMessage("OnAnimationComplete", gameObject);     // アニメーション終了
                    } else if (animation_info.attackOrder > 0) {
                        Destroy(gameObject);
                    } else {
                        transform.parent.gameObject.SendMessage("OnAnimationComplete", gameObject);     // アニメーション終了
                    }
                }
                break;
        }

        if (next_step != STEP.NONE) {
            step = next_step;
            next_step = STEP.NONE;
        }
    }

	/* アニメーション用関数群 */
	// 光玉の演出生成
	public void MakeAttackEffect(int sabao_id, Vector3 enemy_pos, float speed) {//positionは敵
		// Reads the member's colour from the battle JSON, keyed by the id as a string. Red, green,
		// blue and purple pick a suffixed prefab; any other value picks the plain one.
		string attribute_color =  (string) JsonBattleData.json_data["team"]["character"][""+sabao_id]["attribute_color"];//サバオIDから属性を取得
		if(attribute_color == "red"){attribute_color = "_Red";}//属性でゲームオブジェクトを分ける処理
		else if(attribute_color == "green"){attribute_color = "_Green";}
		else if(attribute_color == "blue"){attribute_color = "_Blue";}
		else if(attribute_color == "purple"){attribute_color = "_Purple";}
		else{attribute_color = "";}
		GameObject ball = Instantiate(Resources.Load("Prefab/EffectPrefab/LightBall/AttackBall"+attribute_color)) as GameObject;
		ball_hit_loaded = (GameObject) Resources.Load("Prefab/EffectPrefab/LightBall/HitAttackBall"+attribute_color);
		//光の玉の開始ポジション/////////////////////////////////////////////////////////////////
		Vector3 start = Constants.SABAO_POSITION[sabao_id- 1];
		ball.transform.position = start;
		///////////////////////////////////
		Vector3 end = enemy_pos;//敵の座標
		//変数を作る
		float point_x = Random.Range(start.x, end.x); //始点の座標からランダムにどれだけ進むかを決める
		float point_y = Random.Range(1f, 2f); //真ん中の中継地点となる場所を作る
		Vector3 point3 = new Vector3(point_x, end.y + point_y, -0.75f) ;//subaoのz座標より1つ引くことで手前に持ってきます。

		//配列で通過ポイントと終点をを作る
		Vector3[] array = {point3, end} ;
		// The ball follows the path to the enemy in ATTACK_EFFECT_TIME / speed seconds (0.25s at
		// speed 2); DestroyAttackEffect then removes it and sets attack_end_flg.
		iTween.MoveTo(ball, iTween.Hash("path", array, "time", ATTACK_EFFECT_TIME/speed, "easetype", iTween.EaseType.easeOutSine,
			                                "oncomplete", "DestroyAttackEffect", "oncompleteparams", ball, "oncompletetarget", gameObject));
	}

	// ヒット演出生成
	public void MakeHitEffect(Vector3 pos, float speed, bool is_leader, float delay) {
		// ヒットエフェクト生成
		GameObject hit = Instantiate(hit_loaded) as GameObject;
		// 初期位置設定
		hit.transform.position = pos;

		// アニメーションだけ
		
		if(is_leader) {
			// A zero-distance MoveBy acts as a timer: after 0.5 / speed seconds its callback sends
			// DestroyObject with the hit to the parent.
			iTween.MoveBy(hit, iTween.Hash("x", 0, "time", 0.5f / speed, "easetype", iTween.EaseType.easeInBack, 
			                               "oncomplete", "DestroyObject", "oncompleteparams", hit, "oncompletetarget", transform.parent.gameObject));
		} else {
			// ヒットSE再生
			iTween.ColorFrom(hit, iTween.Hash("a", 0, "delay", delay, "time", 0.01f, 
			                                  "oncomplete", "PlaySE", "oncompleteparams", AudioController.SE_ATTACK, "oncompletetarget", transform.parent.gameObject));
			// For non-leaders both tweens wait delay seconds; the 0.01s ColorFrom above first
			// sends PlaySE with the attack SE to the parent.
			iTween.MoveBy(hit, iTween.Hash("x", 0, "time", 0.5f / speed, "delay", delay, "easetype", iTween.EaseType.easeInBack,
			                               "oncomplete", "DestroyObject", "oncompleteparams", hit, "oncompletetarget", transform.parent.gameObject));
		}
	}

	// 玉の戻る演出生成
	public void MakeBackSabaoAnimation(Vector3 pos, int sabao_id, float speed) {//sabao_idは呼び出し先で文字列に変換されているのでintで良い
		// Flies a return ball from pos through (0, -1.2, 0) to the member's slot in 0.3 / speed
		// seconds; DestroyBackEffect then sets back_end_flg and destroys the ball.
		GameObject ball = Instantiate(Resources.Load("Prefab/EffectPrefab/LightBall/LightBall_Back")) as GameObject;
		//引数の位置へ作る
		ball.transform.position = pos;

		//戻る場所の座標///////////
		Vector3 end = Constants.SABAO_POSITION[sabao_id-1];
		Vector3 start = new Vector3(0,-1.2f,0);
		//変数を作る/////////////////
		//配列で通過ポイントと終点をを作る
		Vector3[] array = {start, end} ;
		iTween.MoveTo(ball, iTween.Hash("path", array, "time", 0.3f/speed, "easetype", iTween.EaseType.linear,//戻る
			                                "oncomplete", "DestroyBackEffect", "oncompleteparams", ball, "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Places a rebirth effect on the member and uses a zero-distance 0.17s MoveBy on this object
	/// as a timer for DestroyBackEffect2.
	/// </summary>
	public void MakeBackSabaoAnimation(int sabao_id) {
		GameObject rev = Instantiate(rebirth_loaded) as GameObject;
		rev.transform.position = sabao_parent.GetSabaoPosition(sabao_id);
		rev.transform.position += new Vector3(0, -0.18f, 0);	// 復活位置調整
		// Example: sabao_id 3 adds 8 to sortingOrder, so higher ids draw above lower ones.
		rev.renderer.sortingOrder += (sabao_id - 1) * 4;	// 浮き出ている↔沈んでいるの見え方調整

		iTween.MoveBy(gameObject, iTween.Hash("x", 0, "time", 0.17f,
			"oncomplete", "DestroyBackEffect2", "oncompletetarget", gameObject));
	}

	private void MakeEnemyDamageText(int damage, Vector3 enemy_position)
	{
		// Each call makes a new copy of the prefab given to Init, which runs its own damage text
		// animation.
		GameObject obj = (GameObject)GameObject.Instantiate(enemy_damage_text);
		obj.GetComponent<EnemyDamageTextClass>().StartDamageTextAnime(damage, enemy_position);

	}

	// 光玉消滅
	private void DestroyAttackEffect(GameObject at_effect) {
		// Any ball completing sets the flag; balls arriving later only destroy themselves.
		attack_end_flg = true;
		Destroy(at_effect);
	}

	// 転身終了通知
	private void ReceiveBurstEnd() {
		burst_flg = true;
	}
		
	// スキルタイプが戻る系の場合に終了させる -------------------------------------
	private void DestroyBackEffect(GameObject back_effect) {
		// Both return callbacks set the same flag, so ANIMATION_END reacts to whichever finishes
		// first.
		back_end_flg = true;
		Destroy(back_effect);
	}
	private void DestroyBackEffect2() {
		back_end_flg = true;
	}
}
