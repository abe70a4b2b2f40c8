/*
 * Owns the team's shared heart gauge and its member bubbles. InitChildren reads hit points and
 * members from JsonBattleData, prepares two eight-digit HP displays and the gauge, then spawns one
 * prefab per member and calls its Init. Damage and Heal keep hp within 0..max_hp and tween the
 * gauge's x scale to max_gauge_length × hp / max_hp, while the digits change only through
 * SetHpCount. The remaining methods set fields that each child acts on in its own FixedUpdate;
 * some take a zero-based index, others a one-based id.
 */
using UnityEngine;
using System.Collections;
using System;


public class SabaoParentClass : MonoBehaviour {

	public int max_hp; // ハートゲージの最大HP対象
	public int hp; // ハートゲージの現在のHP
	public bool dead_flg; // ハートゲージのHPが0になったかどうかの判定
	public GameObject gauge;
	public GameObject meter_w;


	public float gauge_length; // ゲージの今の長さ
	public float max_gauge_length; // 最大ゲージの長さ

	private SpriteRenderer[] max_hp_number;
	private SpriteRenderer[] hp_number;
	private Sprite[] times_numbers;

	private ParticleSystem heal_particle;

	private SabaoParameter[] sabao_children;

	public void InitChildren() {
		times_numbers = GameObject.Find ("GameController")
				.GetComponent<SpriteHolder> ().times_number;

		// Max_HPの各桁の数字
		max_hp_number = new SpriteRenderer[8];
		// 今のHPの各桁の数字
		hp_number = new SpriteRenderer[8];
		// times_numbers and both arrays must exist before ResetHP fills them, and ResetHP must run
		// before the digit setters that index those renderers.
		ResetHP();

		SetMaxHpCount ((int)JsonBattleData.json_data ["team"] ["status"] ["max_total_hitpoint"]);
		SetHpCount ((int)JsonBattleData.json_data ["team"] ["status"] ["total_hitpoint"]);

		// ハートゲージの初期化的なもの
		InitHeartGauge ((int)JsonBattleData.json_data ["team"] ["status"] ["max_total_hitpoint"],
						(int)JsonBattleData.json_data ["team"] ["status"] ["total_hitpoint"]);

		// 子のシャボンたちの初期化
		int member_length = (int)JsonBattleData.json_data ["team"] ["length"];
		sabao_children = new SabaoParameter[member_length];
		for (int i = 0; i < member_length; i++) {
			Vector3 pos = Constants.SABAO_POSITION[i];
			Vector3 scale = Constants.SABAO_SCALE[i];
			// Indexes 0..2 get dir 1 and any later ones dir -1; ids passed to Init are one-based.
			int dir = (i < 3) ? 1 : -1;
			String attribute = (String)JsonBattleData.json_data ["team"] ["character"] ["" + (i + 1)]
				["attribute_color"];
			GameObject sabao_obj = Instantiate(Resources.Load("Prefab/Sabao/SabaoPrefab")) as GameObject;
			sabao_obj.gameObject.name = "Sabao" + (i + 1);
			sabao_obj.transform.parent = transform;
			sabao_children[i] = sabao_obj.GetComponent<SabaoParameter>();
			sabao_obj.GetComponent<SabaoParameter> ()
				.Init (i + 1, attribute, JsonBattleData.small_team_image [i], 
					   JsonBattleData.large_team_image [i], pos, scale, dir);
		}

		heal_particle = transform.Find("HealParticle").particleSystem;
		heal_particle.renderer.sortingLayerName = "SabaoLayer";

		// スキル使用フラグ初期化
		InitSabaoHasSkill ();
	}

	// HPを初期化する
	public void ResetHP() {
		for(int i = 0; i < 8; i++){
			//今回のHP初期化
			max_hp_number[i] = transform.Find("SabaoHp/MaxHp"+i).gameObject.GetComponent<SpriteRenderer>();
			max_hp_number[i].enabled = false;
			hp_number[i] = transform.Find("SabaoHp/Hp"+i).gameObject.GetComponent<SpriteRenderer>();
			hp_number[i].enabled = false;
		}
	}

	// Max_HPの数を決める
	public void SetMaxHpCount(int max_hp){
		int max_hp_num = max_hp;
		// Clamping to eight nines keeps the digit count within the eight renderers.
		if (max_hp_num >= 99999999) max_hp_num = 99999999;
		int len = max_hp_num.ToString().Length;
		// Digits are written left to right: 1200 puts 1 in MaxHp0 and 0 in MaxHp3.
		for(int i = 0; i < len; i ++){
			max_hp_number[i].enabled = true;
			max_hp_number[i].sprite = times_numbers[int.Parse(max_hp_num.ToString ().Substring(i,1))];
		}

	}

	// 今のHPの数を決める
	public void SetHpCount(int hp){
		int hp_num = hp;
		if ( hp_num >= 99999999) hp_num = 99999999;

		int len = hp_num.ToString().Length;
		// Renderers at or beyond the digit count are hidden so a shorter value leaves no stale
		// digits.
		for (int i = 0; i < hp_number.Length; i++) {
			if ( len <= i ){
				hp_number[ i ].enabled = false;
			}
		}
		// Here index 0 takes the rightmost digit: 1234 writes 4 to Hp0 and 1 to Hp3.
		for(int i = len - 1 ; i >= 0 ; i --){
			hp_number[i].enabled = true;
			hp_number[i].sprite = times_numbers[int.Parse(hp_num.ToString ().Substring(len - i- 1,1))];
		}
	}

	// ハートゲージの初期化
	public void InitHeartGauge(int max_hp, int hp) {
		this.max_hp = max_hp;
		this.hp = hp;
		this.dead_flg = false;

		Constants.Log ("HP:" + hp);

		gauge = transform.Find ("MeterGauge").gameObject;
		meter_w = transform.Find ("MeterBarWhite").gameObject;
		
		this.max_gauge_length = this.gauge.transform.localScale.x;
		this.gauge_length = GetGaugeLength ();
		
		// The white bar starts invisible and the gauge snaps to zero, then fills to the current
		// ratio over 4 s.
		iTween.ColorTo (meter_w, iTween.Hash ("a", 0f, "time", 0));
		iTween.ScaleTo (gauge, iTween.Hash ("x", 0f, "time", 0f));
		iTween.ScaleTo (gauge, iTween.Hash ("x", this.gauge_length, "time", 4f));

	}

	// ハートゲージの長さを決定
	private float GetGaugeLength() {
		// Example: hp 300 of max_hp 1200 with a full length of 2 gives 0.5; max_hp must be
		// nonzero.
		float rate = (float)this.hp / (float)this.max_hp;
		float length = this.max_gauge_length * rate;
		return length;
	}

	// ハートゲージのHPを減らす
	public void Damage(int value) {
		StopHealing();
		this.hp -= value;
		Constants.Log ("残HP:" + this.hp); 
		// hp never drops below 0, and dead_flg stays set until InitHeartGauge clears it.
		if (this.hp <= 0) {
			if ( !this.dead_flg ){
				this.dead_flg = true;
			}
			this.hp = 0;
		}
		this.gauge_length = GetGaugeLength();
		
		// A dead gauge empties at once, while a surviving one waits Constants.turn_up_time before
		// shrinking.
		if (this.dead_flg) {
			iTween.ScaleTo(gauge, iTween.Hash("x", 0, "time", 2f));
		} else {
			iTween.ScaleTo(gauge, iTween.Hash("x", this.gauge_length, "time", 2f,
				"delay", Constants.turn_up_time));
		}
	}

	// ダメージをくらうタイミングで隠し味的な
	public void Damage(int value, float delay, int hp) {
		StartCoroutine (DamageCoroutine (value, delay, hp));
	}

	/// <summary>
	/// The digits show the hp argument rather than this.hp, so the caller must pass the value to
	/// display.
	/// </summary>
	private IEnumerator DamageCoroutine(int value, float delay, int hp) {
		yield return new WaitForSeconds (delay);
		Damage (value);
		SetHpCount (hp);
	}

	// ハートゲージのHPを回復
	public void Heal(int value) {
		
		
		HealParticleAnimeStart ();
		
		meter_w.GetComponent<SpriteRenderer>().enabled = true;
		
		this.hp += value;
		// Example: hp 900, max 1000, heal 300 ends at 1000.
		this.hp = (this.hp > this.max_hp) ? this.max_hp : this.hp;

		this.gauge_length = GetGaugeLength ();
		
		// When the 2.4 s fill completes, StopHealing resets the white bar, whose alpha pulses
		// pingpong until then.
		iTween.ScaleTo (gauge, iTween.Hash ("x", this.gauge_length, "time", 2.4f, 
		                                    "oncomplete", "StopHealing", "oncompletetarget", gameObject,
		                                    "name","abc"));
		iTween.ColorTo (meter_w, iTween.Hash ("a", 1f, "time", 0.6f, 
		                                    "looptype", "pingpong","name","healing"));
		
	}

	// 回復するタイミングで隠し味的な
	public void Heal(int value, float delay, int hp) {
		StartCoroutine (HealCoroutine (value, delay, hp));
	}
	
	private IEnumerator HealCoroutine(int value, float delay, int hp) {
		yield return new WaitForSeconds (delay);
		Heal (value);
		SetHpCount (hp);
	}

	// rebornしたのを回復
	public void Reborn(){
		// Healing by max_hp from any hp of 0 or more reaches the clamp, so this refills the gauge.
		Heal (max_hp);
		SetHpCount (max_hp);
	}

	private void StopHealing() {
		iTween.Init (meter_w);
		iTween.ColorTo (meter_w, iTween.Hash ("a", 0f, "time", 0));
	}
	
	private void HealParticleAnimeStart() {
		// Particles draw at order 0 until the 0.7 s scale tween ends and SortingOrderChange sets
		// 4; the 1.5 s path ends with emission stopped.
		heal_particle.renderer.sortingOrder = 0;
		heal_particle.transform.position = Constants.SABAO_HEAL_ANIME_PATH [0];
		heal_particle.Play ();
		
		iTween.MoveTo (heal_particle.gameObject, iTween.Hash("path", Constants.SABAO_HEAL_ANIME_PATH, "time", 1.5f, 
		                                                    "easetype", iTween.EaseType.easeInQuad, 
		                                                    "oncomplete", "HealParticleAnimeEnd",
		                                                    "oncompletetarget", gameObject));
		
		iTween.ScaleTo (heal_particle.gameObject, iTween.Hash ("x", 1f, "time", 0.7f, 
		                                       "oncomplete", "SortingOrderChange",
		                                       "oncompletetarget", gameObject));
		
	}
	
	private void SortingOrderChange() {
		heal_particle.renderer.sortingOrder = 4;
	}
	
	private void HealParticleAnimeEnd() {
		heal_particle.Stop ();
	}

	// LeaderSkillのフラグをセットする
	public void InitSabaoHasSkill() {
		for (int i = 0; i < JsonBattleData.teamLength; i ++) {
			sabao_children[i].has_skill = Controller.SkillPtnChk(i + 1);
		}
	}

	// スキルが使えるかどうかの初期化フラグ
	public void InitSabaoCanMoveSkill() {

		for (int i = 0; i < JsonBattleData.teamLength; i ++) {
			// Only sets true: a member qualifies once card_select_count reaches its skill_limit,
			// such as 5 of 5, and it has a skill.
			if ((int)JsonBattleData.json_data["team"]["character"]["" + (i + 1)]
			    ["card_select_count"] >= (int)JsonBattleData.json_data["battle"]["skill_limit"][i] &&
			    sabao_children[i].has_skill) {
				sabao_children[i].can_move_skill = true;
			}
		}

	}
	/* スキルの発動が発生した側で宣言 */
	public void SetSabaoCanMoveSkillOrNot(int id, bool can_use_flg) {
		// Requests for members without a skill are ignored, so their can_move_skill stays
		// unchanged.
		if (this.sabao_children[id].has_skill) {
			this.sabao_children[id].can_move_skill = can_use_flg;
		}
	}

	public bool CheckSabaoHasSkill(int id) {
		return this.sabao_children [id].has_skill;
	}

	public bool CheckSabaoCanMoveSkill(int id) {
		return this.sabao_children [id].can_move_skill;
	}
	
	/* スキルの発動が終わったら宣言 */
	public void SkillAttackEnd(int sabao_id) {
		// Converts the one-based id to the zero-based index the setter expects.
		SetSabaoCanMoveSkillOrNot (sabao_id - 1, false);
	}

	public void BurstSabao(int sabao_num, GameObject caller, float speed) {
		// Only sets fields; the child starts bursting on its next FixedUpdate in Wait and later
		// sends ReceiveBurstEnd to caller.
		this.sabao_children [sabao_num].start_burst = true;
		this.sabao_children [sabao_num].send_obj = caller;
		this.sabao_children [sabao_num].speed = speed;
	}

	public void SetSabaoAttackEnd(int sabao_num) {
		this.sabao_children [sabao_num].is_attacking = false;
	}

	public void BackSabao(int sabao_id) {
		// Restores what the burst hid and hides the body again; takes a one-based id.
		this.sabao_children [sabao_id - 1].bubble.enabled = true;
		this.sabao_children [sabao_id - 1].head.enabled = true;
		this.sabao_children [sabao_id - 1].attr.enabled = true;
		this.sabao_children [sabao_id - 1].body.gameObject.GetComponent<SpriteRenderer> ().enabled = false;
	}

	public void SetSabaoClearOrNot(bool is_battle_clear) {
		for (int i = 0; i < this.sabao_children.Length; i ++) {
			this.sabao_children[i].is_battle_clear = is_battle_clear;
		}
	}

	public Vector3 GetSabaoPosition(int sabao_id) {
		return this.sabao_children [sabao_id - 1].transform.position;
	}

}
