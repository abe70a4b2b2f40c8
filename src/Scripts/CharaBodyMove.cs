/*
 * Drives one team member's bubble on the battle screen. Init finds the child sprites, picks images
 * by attribute and direction, and offsets sorting orders by id. FixedUpdate then switches each
 * physics step between idle floating, a burst sequence and post-battle jumping. A burst is
 * requested from outside by setting start_burst, send_obj and speed, and the burst Animator's
 * current state advances a flag handshake. Init must run before the first FixedUpdate, because
 * burst_animator and the renderers are only assigned there.
 */
using UnityEngine;
using System;

public class SabaoParameter : MonoBehaviour {

    public int id;
    public Vector3 home_pos;
    public Vector3 home_scale;
    public int rx;
    public int ry;
    public String attribute;
    public Sprite img;
    public int dir;
    public bool is_battle_clear = false;
    public bool has_skill;
    public bool can_move_skill;
    public bool start_burst = false;
    public bool end_burst;
    public bool is_attacking = false;
    public bool start_attack = false;
    public bool end_attack;

    private Animator burst_animator;
    private Animator skill_ready_animator;

    public float speed;
    public GameObject send_obj;

    public SpriteRenderer bubble;
    public SpriteRenderer burst;
    public SpriteRenderer head;
    public SpriteRenderer attr;
    public GameObject body;

    /// <summary>
    /// Expects child objects named CharaBubble, SabaoBurst, CharaHead, CharaAttr, CharaBody and
    /// SabaoSkillReady, and a scene object named GameController with a SpriteHolder. end_burst and
    /// end_attack start true so the first burst request can pass the check in FixedUpdate.
    /// </summary>
    public void Init(int id, String attribute, Sprite img, Sprite body_img, 
                     Vector3 pos, Vector3 scale, int dir) {
        this.id = id;
        this.transform.position = pos;
        this.transform.localScale = scale;
        home_pos = pos;
        this.attribute = attribute;
        this.img = img;
        this.dir = dir;
        is_battle_clear = false;
        start_burst = false;
        end_burst = true;
        is_attacking = false;
        start_attack = false;
        end_attack = true;
        can_move_skill = false;

        // Sabao毎に位置をずらす
        System.Random rnd = new System.Random(id);
        this.rx = rnd.Next(0,100);
        this.ry = rnd.Next(0,100);

        // シャボンのBubble等の各画像のゲット
        bubble = transform.Find("CharaBubble").gameObject.GetComponent<SpriteRenderer>();
        burst = transform.Find("SabaoBurst").gameObject.GetComponent<SpriteRenderer>();
        head = transform.Find("CharaHead").gameObject.GetComponent<SpriteRenderer>();
        attr = transform.Find("CharaAttr").gameObject.GetComponent<SpriteRenderer>();
        body = transform.Find("CharaBody").gameObject;

        home_scale = bubble.transform.localScale;

        SetCharaImage(img, dir);
        SetCharaBodyImage(body_img);
        SetAttributeImage(attribute);
        SetBubbleImage(attribute);

        // Shifting every renderer by four orders per id puts id 1 at +0, id 2 at +4 and id 3 at
        // +8, so later members draw above earlier ones.
        bubble.sortingOrder += (this.id - 1) * 4;
        burst.sortingOrder += (this.id - 1) * 4;
        head.sortingOrder += (this.id - 1) * 4;
        attr.sortingOrder += (this.id - 1) * 4;
        body.GetComponent<SpriteRenderer>().sortingOrder += (this.id - 1) * 4 ;

        body.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        burst.enabled = false;

        burst_animator = burst.gameObject.GetComponent<Animator>();

        skill_ready_animator = transform.Find("SabaoSkillReady").GetComponent<Animator>();
        skill_ready_animator.renderer.enabled = false;
    }

    // chara_headに画像を貼る
    private void SetCharaImage(Sprite img, int dir) {
        head.sprite = img;
        // A negative dir mirrors the head by turning it 180 degrees around Y.
        if (dir < 0) {
            head.transform.localEulerAngles += new Vector3(0, 180, 0);
        }
    }

    private void SetCharaBodyImage(Sprite body_img) {
        body.GetComponent<SpriteRenderer>().sprite = body_img;
    }

    private void SetAttributeImage(String attribute) {
        int attribute_id = Constants.ChangeAttrFromStrToInt(attribute);
        attr.sprite = GameObject.Find("GameController")
            .GetComponent<SpriteHolder>().attr_holder[attribute_id];
        if (dir < 0) {
            // Adding x * -2 negates x, mirroring the badge across the parent: 0.3 becomes -0.3.
            attr.transform.localPosition += 
                    new Vector3(attr.transform.localPosition.x * -2, 0, 0);
        }
    }

    private void SetBubbleImage(String attribute) {
        int attribute_id = Constants.ChangeAttrFromStrToInt(attribute);
        bubble.sprite = GameObject.Find("GameController")
            .GetComponent<SpriteHolder>().sabao_holder[attribute_id];
    }

    // ・シャボンのバースト時のアニメ・シャボン本体の挙動
    private void StartCharaBodyAnimation1Of3(float speed) {
        Vector3[] add_pos = { 
            new Vector3(home_pos.x, home_pos.y + 0.05f, home_pos.z - 0.05f), 
            new Vector3(home_pos.x, home_pos.y + 0.1f, home_pos.z - 0.1f), 
            new Vector3(home_pos.x, home_pos.y + 0.3f, home_pos.z - 0.2f) 
        };
        body.GetComponent<SpriteRenderer>().enabled = true;
        body.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        // ScaleFrom starts x at 0.1 and grows to the 1.1 just set; both tweens last 0.4 / speed
        // seconds, so speed 2 gives 0.2 s, and speed must be positive. On completion iTween calls
        // phase two on this object, which waits 0.1 s and shrinks the body to zero over 0.2 /
        // speed seconds.
        iTween.ScaleFrom (body, iTween.Hash("x", 0.1, "time", 0.4f / speed, 
                                            "easetype", iTween.EaseType.easeOutExpo));

        iTween.MoveTo (body, iTween.Hash("path", add_pos, "time", 0.4f / speed, 
                                         "easetype", iTween.EaseType.easeOutExpo, 
                                         "oncomplete", "StartCharaBodyAnimation2Of3", 
                                         "oncompleteparams", speed, 
                                         "oncompletetarget", gameObject));
    }

    private void StartCharaBodyAnimation2Of3(float speed) {
        body.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        iTween.ScaleTo (body, iTween.Hash("y", 0, "x", 0, "z", 0, "delay", 0.1f, 
                                          "easetype", iTween.EaseType.easeInCirc, 
                                          "time", 0.2f / speed, 
                                          "oncomplete", "StartCharaBodyAnimation3Of3", 
                                          "oncompleteparams", speed, 
                                          "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Clearing is_attacking lets FixedUpdate leave its attacking branch; send_obj must have been
    /// set through BurstSabao before the burst began.
    /// </summary>
    private void StartCharaBodyAnimation3Of3() {
        is_attacking = false;
        send_obj.SendMessage("ReceiveBurstEnd");
    }

    // ・Bubbleが跳ねる
    private void JumpSabaoBubble1Of2() {
        // Returning while any tween runs here lets each jump finish its bounce back before the
        // next starts.
        if (iTween.Count(gameObject) > 0) return;

        skill_ready_animator.renderer.enabled = false;

        int time = Time.frameCount;
        System.Random rnd = new System.Random(time + this.id);
        // Next(5,11) yields 5..10, so the rise is 1.0 to 2.0 in steps of 0.2 and the delay is a
        // fifth of it: drawing 7 gives 1.4 after 0.28 s. Adding id to the seed keeps members out
        // of unison.
        float f_rnd = rnd.Next(5,11) * 0.2f;
        float delay_time = f_rnd * 0.2f;

        iTween.MoveBy(gameObject, iTween.Hash("y", f_rnd, "time", 0.3f, "delay", delay_time, 
                                              "easetype", iTween.EaseType.easeInOutQuad,
                                              "oncomplete", "JumpSabaoBubble2Of2",
                                              "oncompleteparams", gameObject,
                                              "oncompletetarget", gameObject));
    }

    private void JumpSabaoBubble2Of2() {
        iTween.MoveTo(gameObject, iTween.Hash("position", home_pos, "time", 0.6f,
                                              "easetype", iTween.EaseType.easeOutBounce));
    }

    // 常時呼ばれる
    private void FixedUpdate() {
        if (is_battle_clear) {
            JumpSabaoBubble1Of2();
            return;
        }
        // The Animator state is the phase marker: Wait means idle or finished, SabaoBurstAnime
        // means the burst clip is playing.
        var state = burst_animator.GetCurrentAnimatorStateInfo (0);
        if (state.IsName("Base Layer.Wait")) {
            if (is_attacking) {
                // Reaching Wait while attacking means the burst clip ended: end_burst re-arms
                // bursting and the sprite hides, while is_attacking waits for the body sequence or
                // SetSabaoAttackEnd.
                if (start_attack) {
                    end_burst = true;
                    start_attack = false;
                    burst.enabled = false;
                }
            } else {
                // A new burst starts only when requested and the previous one has ended; end_burst
                // false blocks repeats until the animator cycles back to Wait.
                if (start_burst && end_burst) {
                    bubble.enabled = false;
                    head.enabled = false;
                    attr.enabled = false;
                    burst.enabled = true;
                    burst_animator.Play("SabaoBurstAnime");
                    StartCharaBodyAnimation1Of3(speed);
                    end_burst = false;
                }
                if (!start_burst && !end_attack) {
                    end_attack = true;
                }
                // The skill-ready indicator shows only while the skill is usable and the bubble is
                // visible, so it stays hidden during a burst.
                if (can_move_skill && bubble.enabled) {
                    if (!skill_ready_animator.renderer.enabled) {
                        skill_ready_animator.renderer.enabled = true;
                    }
                    if (!skill_ready_animator.GetBool ("SkillReadyFlag")) {
                        skill_ready_animator.SetBool ("SkillReadyFlag", true);
                        skill_ready_animator.renderer.enabled = true;
                    }
                } else if (skill_ready_animator.GetBool ("SkillReadyFlag")) {
                    skill_ready_animator.renderer.enabled = false;
                    skill_ready_animator.SetBool ("SkillReadyFlag", false);
                }


                // 上下に動かす
                float time = 0.017453292f * Time.frameCount % (2f * Mathf.PI);
                float pos_x = (float)(Math.Cos(time + rx));
                float pos_y = (float)(Math.Sin(time + ry));

                this.transform.position = new Vector3(home_pos.x + pos_x / 50, home_pos.y + pos_y / 50, 0);

                // 風船をゆらゆらさせる
                pos_x = (float)(Math.Cos(time * 7 + rx));
                pos_y = (float)(Math.Sin(time * 7 + ry));
                bubble.transform.Rotate (0, 0, pos_x / 3);
                bubble.transform.localScale = new Vector3(home_scale.x + pos_x / 150, home_scale.y + pos_y / 150, 0);

                
            }
        } else if (state.IsName("Base Layer.SabaoBurstAnime")) {
            // While the clip plays the request is consumed and the member is marked attacking,
            // which the Wait branch later uses to re-arm end_burst.
            start_burst = false;
            end_attack = false;
            is_attacking = true;
            start_attack = true;
            skill_ready_animator.renderer.enabled = false;
            skill_ready_animator.SetBool ("SkillReadyFlag", false);
        }
    }
}
