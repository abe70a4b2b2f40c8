/*
 * Sequences battle animations. Callers enqueue AnimationParameter entries, and StartAnimation,
 * which is called repeatedly and reads Time.deltaTime, looks at the head of the queue on each call
 * and either discards it, leaves it waiting, or spawns an animation prefab for it. The
 * is_anime_playing flag gates the queue: it is set when an entry starts and cleared either at once
 * for the types that spawn nothing, or when OnAnimationComplete is called with the finished
 * object. Consecutive team attack hits may start while an earlier hit is still playing, with
 * next_anime_speed and skip_time carried between them. Init must run first, since it creates the
 * queue and loads the prefabs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utilities;

public class AnimationController : MonoBehaviour {

    //=== Public Const Value ==================================

    public const int NONE = -1;

    /// <summary>
    /// Values for AnimationParameter.status. Each one selects a case in the StartAnimation switch,
    /// and NONE marks an entry to be dropped without playing.
    /// </summary>
    public const int TEAM_ATTACK = 0;
    public const int ENEMY_ATTACK = 1;
    public const int TEAM_HEAL = 2;
    public const int ENEMY_HEAL = 3;
    public const int SKILL_ATTACK = 4;
    public const int SKILL_TEAM_HEAL = 5;

    //=== Private Const Value ==================================

    const float DEFAULT_SPEED = 1.8f;
    const float SKIP_SPEED = 1.8f;

    //=== Private Value ==================================
    private Queue<AnimationParameter> animations_queue;

    /// <summary>
    /// Status of the most recently started entry. It is compared with the next head so that team
    /// attack hits can overlap.
    /// </summary>
    private int last_anime_status;
    private bool is_anime_playing;

    //並列アニメーション用
    private float next_anime_speed;
    /// <summary>
    /// Seconds that the first hit of a new team attack chain spent waiting behind a running team
    /// attack. It is handed to that chain's entries as skipTime and reset to 0 once the chain's
    /// last hit is dequeued.
    /// </summary>
    private float skip_time;

    //==プレハブ参照変数==============================
    GameObject   team_attack_animation_obj;
    GameObject   enemy_attack_animation_obj;
    GameObject   team_skill_heal_animation_obj;

    GameObject   enemy_damage_text;

    //=== Public Function ==================================

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init () {

        animations_queue = new Queue<AnimationParameter>();
        is_anime_playing = false;

        last_anime_status = NONE;

        next_anime_speed = DEFAULT_SPEED;
        skip_time = 0.0f;

        //プレハブ
        team_attack_animation_obj = Resources.Load<GameObject>("Prefab/AnimationPrefab/TeamAttackAnimation");
        enemy_attack_animation_obj = Resources.Load<GameObject>("Prefab/AnimationPrefab/EnemyAttackAnimation");
        team_skill_heal_animation_obj = Resources.Load<GameObject>("Prefab/AnimationPrefab/TeamSkillHealAnimation");
        // Each loaded prefab is instantiated once per started animation in StartAnimation.
        enemy_damage_text = Resources.Load<GameObject>("Prefab/EffectPrefab/EnemyDamageText");
    }

    /// <summary>
    /// パラメーターをキューに格納
    /// </summary>
    /// <param name="animation_info">Animation info.</param>
    public void EnqueueAnimation (AnimationParameter animation_info) {
        animations_queue.Enqueue(animation_info);
    }

    public AnimationParameter DequeueAnimation () {
        // Queue.Dequeue throws InvalidOperationException on an empty queue, so check GetQueueCount
        // first, as StartAnimation does.
        return animations_queue.Dequeue();
    }

    /// <summary>
    /// アニメーションを再生
    /// </summary>
    /// <param name="card_parent">カードデータ</param>
    /// <param name="sabao_parent">サバオデータ</param>
    /// <param name="enemy_parent">エネミーデータ</param>
    /// <param name="header_parent">ヘッダーデータ</param>
    /// <param name="footer_parent">フッターデータ</param>
    /// <param name="effect_parent">エフェクトデータ</param>
    public void StartAnimation (AllCardsParentClass card_parent, SabaoParentClass sabao_parent, EnemyParentClass enemy_parent, HeaderParentClass header_parent, FooterParentClass footer_parent, EffectParentClass effect_parent) {

        if (GetQueueCount() == 0) {
            return;
        }

        float anime_speed = DEFAULT_SPEED;
        AnimationParameter animation_info;

        // Peek rather than Dequeue, so that an entry which has to wait stays at the head for the
        // next call.
        animation_info = animations_queue.Peek();
        //送りウインドウで先送りしてたら
        if (animation_info.status == NONE) {
            // An entry with status NONE is removed without playing, one per call.
            DequeueAnimation();

            return;
        }
        //チーム攻撃場合は
        if((last_anime_status==TEAM_ATTACK) && (animation_info.status == TEAM_ATTACK) && (IsAnimationPlaying())){
            //通常攻撃なら
            if(animation_info.attackOrder==1)
            {
                //次スキル攻撃には通常スピード
                next_anime_speed = DEFAULT_SPEED;
                skip_time += Time.deltaTime;

                return;
            }

        }else {
            //アニメして無ければ
            if(IsAnimationPlaying()) {         //少しでも早くしたいので、アニメ再生中は処理を返す
                return;
            }
        }

        //再生するアニメ情報格納
        animation_info = DequeueAnimation();

        // An entry with attackOrder 0 is not part of a chain and plays at DEFAULT_SPEED. Example:
        // with allAttackCount 3, orders 1, 2 and 3 each take next_anime_speed and the current
        // skip_time, and dequeuing order 3 resets both for the next chain.
        if(animation_info.attackOrder > 0)
        {
            anime_speed = next_anime_speed;

            animation_info.skipTime = skip_time;

            if(animation_info.allAttackCount==animation_info.attackOrder) {
                next_anime_speed = DEFAULT_SPEED;
                skip_time = 0.0f;
            }
        }

        // Set before the switch so that only the cases which spawn an object leave it true.
        is_anime_playing = true;
        last_anime_status = animation_info.status;

        switch(animation_info.status) {

            //[チーム攻撃]

            case TEAM_ATTACK :
            {
                GameObject t_attack_animation_obj = Instantiate(team_attack_animation_obj) as GameObject;
                // The spawned object is parented under this controller, so it moves with the
                // controller and is destroyed along with it.
                t_attack_animation_obj.transform.parent = transform;
                t_attack_animation_obj.GetComponent<TeamAttackAnimationClass>().Init(animation_info, sabao_parent, enemy_parent, header_parent, footer_parent, effect_parent, anime_speed, enemy_damage_text);
            }
            break;

            //[敵攻撃]

            case ENEMY_ATTACK :
            {
                // This type has no visual, so the flag is cleared at once and the next entry can
                // start on the next call.
                is_anime_playing = false;
            }
            break;

            //[チーム回復]

            case TEAM_HEAL :
            {
                is_anime_playing = false;
            }
            break;

            //[敵回復]

            case ENEMY_HEAL :
                is_anime_playing = false;
                break;

            //[スキル攻撃]

            case SKILL_ATTACK :
            {

                // Skill attacks reuse the team attack prefab and component with the same
                // arguments. Because last_anime_status becomes SKILL_ATTACK, a following team
                // attack waits instead of overlapping.
                GameObject t_attack_animation_obj = Instantiate(team_attack_animation_obj) as GameObject;
                t_attack_animation_obj.transform.parent = transform;
                t_attack_animation_obj.GetComponent<TeamAttackAnimationClass>().Init(animation_info, sabao_parent, enemy_parent, header_parent, footer_parent, effect_parent, anime_speed, enemy_damage_text);
            }
            break;

            //[スキル回復]　全体

            case SKILL_TEAM_HEAL :
            {
                GameObject t_skill_animation_object = Instantiate(team_skill_heal_animation_obj) as GameObject;
                t_skill_animation_object.transform.parent = transform;
                t_skill_animation_object.GetComponent<TeamSkillHealAnimationClass>().Init(animation_info, sabao_parent, effect_parent, anime_speed);
            }
                break;
        }

    }

    /// <summary>
    /// アニメーション再生終了後のコールバック関数
    /// </summary>
    public void OnAnimationComplete (GameObject animation_obj) {
        // Destroys the given object and clears the single playing flag, which lets StartAnimation
        // proceed on its next call.
        Destroy(animation_obj);

        is_anime_playing = false;
    }

    /// <summary>
    /// アニメーションキューの数を取得
    /// </summary>
    /// <returns>The queue count.</returns>
    public int GetQueueCount () {
        return animations_queue.Count;
    }

    /// <summary>
    /// アニメーションが発生しているかどうか
    /// </summary>
    /// <returns><c>true</c>, if animation playing was ised, <c>false</c> otherwise.</returns>
    public bool IsAnimationPlaying () {
        return is_anime_playing;
    }

    /// <summary>
    /// アニメーションの全シークエンスが終了したかどうか
    /// </summary>
    /// <returns><c>true</c>, if animation all ended was ised, <c>false</c> otherwise.</returns>
    public bool IsAllAnimationEnd () {
        // Entries with status NONE still count as queued until a StartAnimation call discards
        // them.
        if (GetQueueCount() == 0 && IsAnimationPlaying() == false) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Destoroy 関数
    /// アニメーション中のオブジェクトをアウトリファレンスエラーでたら各々の関数で
    /// </summary>
    /// <param name="obj">Object.</param>
    public void DestroyObject(GameObject obj)
    {
        Destroy(obj);
    }
}
