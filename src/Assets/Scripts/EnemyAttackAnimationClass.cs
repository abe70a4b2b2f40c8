/*
 * Runs an enemy scratch attack as a small step machine driven by Update. Init stores the
 * references and speed, sets the timer to turn_up_time and queues SCRATCH. SCRATCH plays the
 * scratch sound when the timer runs out, SCRATCHING waits until EndScratchAnimation sets the flag,
 * and ANIMATION_END sends OnAnimationComplete with this object to the parent.
 */
using UnityEngine;
using LitJson;

public class EnemyAttackAnimationClass : MonoBehaviour {
  /// <summary>
  /// 状態
  /// </summary>
  public enum STEP : int {
    /// <summary>
    /// NONE means no step is pending; until Init runs, the machine stays in NONE and Update does
    /// nothing.
    /// </summary>
    NONE = -1,
    INIT,
    SCRATCH,        // 爪あと
    SCRATCHING,     // 爪あと途中
    ANIMATION_END,
    NUM
  }
  private STEP step = STEP.NONE;
  private STEP next_step = STEP.NONE;

  // オブジェクト
  private AnimationParameter animation_info;
  private SabaoParentClass sabao_parent;
  private EnemyParentClass enemy_parent;
  private HeaderParentClass header_parent;
  private FooterParentClass footer_parent;
  private EffectParentClass effect_parent;
  // アニメ速度
  private float speed;
  private bool scratch_end_flg;
  // タイマー
  private float timer;

  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="animation_info">アニメーション情報</param>
  /// <param name="sabao_parent">サボテンの親クラス</param>
  /// <param name="enemy_parent">敵の親クラス</param>
  /// <param name="header_parent">ヘッダーの親クラス</param>
  /// <param name="footer_parent">フッターの親クラス</param>
  /// <param name="effect_parent">エフェクトの親クラス</param>
  /// <param name="speed">アニメ速度</param>
  public void Init ( AnimationParameter animation_info, SabaoParentClass sabao_parent, EnemyParentClass enemy_parent, HeaderParentClass header_parent,	FooterParentClass footer_parent, EffectParentClass	effect_parent, float speed ) {
    this.animation_info = animation_info;
    this.sabao_parent = sabao_parent;
    this.enemy_parent = enemy_parent;
    this.header_parent = header_parent;
    this.footer_parent = footer_parent;
    this.effect_parent = effect_parent;
    this.speed = speed;
    this.next_step = STEP.SCRATCH;
    this.scratch_end_flg = false;

    this.timer = Constants.turn_up_time;
  }

  /// <summary>
  /// 攻撃アニメーション
  /// </summary>
  void Update () {
    switch ( this.step ) {
      case STEP.SCRATCH: {
        // SE再生用タイマー
        this.timer -= Time.deltaTime;
        // A speed above 1 skips the wait and plays the sound on the first SCRATCH frame.
        if ( this.timer < 0 || this.speed > 1) {
          GameObject.Find( "GameController" ).SendMessage( "PlaySE", SE_Counter.scratch_SE.scratch );
          this.next_step = STEP.SCRATCHING;
        }

        break;
      }
      // スクラッチ途中
      case STEP.SCRATCHING:
        if ( this.scratch_end_flg ) this.next_step = STEP.ANIMATION_END;
        
        break;
      // スクラッチアニメーション終了
      case STEP.ANIMATION_END: 
        this.transform.parent.gameObject.SendMessage( "OnAnimationComplete", gameObject );
        break;
    }

    // 新しいステップがあるなら次へ
    if ( next_step != STEP.NONE ) {
      // Steps change only at the end of Update, so a new step first runs on the next frame.
      step = next_step;
      next_step = STEP.NONE;
    }
  }

  // スクラッチアニメーション終了時
  private void EndScratchAnimation ( GameObject scratch ) {
    // Sets the flag that SCRATCHING polls. Because this method is private, it can only be reached
    // through Unity messaging such as SendMessage.
    this.scratch_end_flg = true;
  }
}
