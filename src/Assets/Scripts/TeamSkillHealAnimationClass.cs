/*
 * Plays a team heal skill as a frame-driven step machine: the members burst, the team is healed by
 * the first healHp value and the HP display is set from the battle JSON total, then each member
 * gets a rebirth effect and the parent is notified. Init must run first. BURSTING waits on
 * burst_flg from ReceiveBurstEnd. ANIMATION_END waits on back_end_flg, which is set either by
 * DestroyBackEffect, registered with the rebirth object's DestroyObjectClass, or by
 * DestroyBackEffect2 from a 0.25s tween timer.
 */
using UnityEngine;

public class TeamSkillHealAnimationClass : MonoBehaviour {
	public enum STEP : int{
		NONE = -1,
		
		INIT,
		BURST,
		BURSTING,
		HEAL,
		BACK,
		ANIMATION_END,
		
		NUM,
	};
	//演出ステップ
	private STEP step = STEP.NONE;
	private STEP next_step = STEP.NONE;

	public AnimationParameter animation_info;	// アニメーション内容
	private SabaoParentClass sabao_parent = null;
	private EffectParentClass effect_parent = null;
	private float speed = 0.0f;
	     
	private AnimationController anime_ctrl;
	private bool burst_flg = false;		// 転身完了フラグ
	private bool attack_end_flg = false;	// 攻撃完了フラグ
	private bool back_end_flg = false;		// 戻り完了フラグ
	private GameObject rebirth_loaded;
    // 初期化
    public void Init(AnimationParameter animation_info, SabaoParentClass sabao_parent, EffectParentClass effect_parent, float speed) {
        this.animation_info = animation_info;
        this.sabao_parent = sabao_parent;
        this.effect_parent = effect_parent;
        this.speed = speed;
        this.burst_flg = false;
        this.attack_end_flg = false;
        this.back_end_flg = false;
        anime_ctrl = transform.parent.GetComponent<AnimationController>();
        rebirth_loaded = (GameObject)Resources.Load("Prefab/Sabao/SabaoRebirth");

        // There is no start delay: BURST runs on the frame after this step is committed.
        next_step = STEP.BURST;//初期か次へ
    }

    void Update() {
        switch (step) {
            case STEP.BURST:
                for (int i = 0; i < animation_info.member.Length; i++) {
                    transform.parent.gameObject.SendMessage("PlaySabaoBurstSE", animation_info.member[i]);	// 転身SE再生
                    // member ids are 1-based: BurstSabao gets id - 1.
                    sabao_parent.BurstSabao(animation_info.member[i] - 1, gameObject, speed);	// 表示中サバオの転身画像表示&Goodの星演出
                }
                next_step = STEP.BURSTING;//次へ
                break;
            case STEP.BURSTING:	// サバオの各画像演出終了を待機中
                if (burst_flg) {
                    next_step = STEP.HEAL;//次へ
                }
                break;
            case STEP.HEAL:
                // Only healHp[0] is used, however many members there are.
                sabao_parent.Heal(animation_info.healHp[0]);
                transform.parent.GetComponent<GameController>().PlaySE(AudioController.SE_HEAL);	// 回復 SE再生
                // The HP count comes from the JSON total_hitpoint, not from the heal amount.
                sabao_parent.SetHpCount((int)JsonBattleData.json_data["team"]["status"]["total_hitpoint"]);
                next_step = STEP.BACK;//次へ
                break;
            case STEP.BACK:
                for (int i = 0; i < animation_info.member.Length; i++) {
                    MakeBackSabaoAnimation(animation_info.member[i]);
                    // The return SE plays once per member.
                    transform.parent.gameObject.SendMessage("PlaySE", AudioController.SE_SABAO_BACK);	// 戻るSE
                }
                next_step = STEP.ANIMATION_END;
                break;
            case STEP.ANIMATION_END:
                // Once back_end_flg is set, members are returned and the parent is told with
                // OnAnimationComplete; this class never destroys itself.
                if (back_end_flg) {
                    for (int i = 0; i < animation_info.member.Length; i++) {
                        sabao_parent.BackSabao(animation_info.member[i]);
                    }
                    transform.parent.gameObject.SendMessage("OnAnimationComplete", gameObject);     // アニメーション終了
                }
                break;
        }
        if (next_step != STEP.NONE) {
            step = next_step;
            next_step = STEP.NONE;
        }
    }

	// 玉の戻る演出生成
	public void MakeBackSabaoAnimation(int sabao_id) {
		GameObject reb = Instantiate(rebirth_loaded) as GameObject;
		reb.transform.position = sabao_parent.GetSabaoPosition(sabao_id);
		reb.transform.position += new Vector3(0, -0.15f, 0);	// 復活位置調整
		// Example: sabao_id 4 adds 12 to sortingOrder.
		reb.renderer.sortingOrder += (sabao_id - 1) * 4;	// 浮き出ている↔沈んでいるの見え方調整
		// The rebirth object is given this object and DestroyBackEffect as its callback.
		reb.GetComponent<DestroyObjectClass>().SetCallerAndMessageName(gameObject, "DestroyBackEffect");

		// A zero-distance 0.25s MoveBy on this object acts as a timer; whichever of it and the
		// callback above comes first sets back_end_flg.
		iTween.MoveBy(gameObject, iTween.Hash("x", 0, "time", 0.25f,
			"oncomplete", "DestroyBackEffect2", "oncompletetarget", gameObject));
	}
	// 転身終了通知
	private void ReceiveBurstEnd() {
		burst_flg = true;
	}
		
	// スキルタイプが戻る系の場合に終了させる -------------------------------------
	private void DestroyBackEffect(GameObject back_effect) {
		back_end_flg = true;
		Destroy(back_effect);
	}
	private void DestroyBackEffect2() {
		back_end_flg = true;
	}
}
