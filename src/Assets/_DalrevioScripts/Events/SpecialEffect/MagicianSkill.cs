/*
 * Plays a one-shot magician cut-in that turns a "miss" into a "hit", and tracks how many uses
 * remain. Init caches child objects and their starting transforms, so it must run before
 * StartAnimation. From there each step is an iTween tween whose oncomplete calls the next method
 * by its string name on this GameObject. Renaming any of these methods therefore silently breaks
 * the chain. MagicianMove takes one use off the count partway through. DeleteFade ends the chain:
 * it restores the cached state through ResetAnimation, so the effect can play again, and raises
 * on_end_animation.
 */
using UnityEngine;

public class MagicianSkill : MonoBehaviour {

    /// <summary>
    /// Raised by DeleteFade once the whole sequence has finished and the objects are reset.
    /// </summary>
    public delegate void OnEndMagicianAnimation();
    public event OnEndMagicianAnimation on_end_animation;

    /// <summary>
    /// Indexes into magician_images: open eyes and closed eyes, used for the wink.
    /// </summary>
    const int MAGICIAN_EYE_OPEN = 0;
    const int MAGICIAN_EYE_CLOSE = 1;

    /// <summary>
    /// Indexes into stick_images: STICK_OFF is shown once no uses remain.
    /// </summary>
    const int STICK_ON = 0;
    const int STICK_OFF = 1;

    public int UsageCount { get; private set; }

    MagicianSkillIcon icon;
    [SerializeField]
    Sprite[] magician_images;
    [SerializeField]
    Sprite[] stick_images;
    /// <summary>
    /// Each object is looked up by child name or path in Init, so the prefab hierarchy must keep
    /// these names.
    /// </summary>
    GameObject miss, hit, hit2, magician, kirakira1, kirakira2, cut_in_text, cut_in_glow;
    /// <summary>
    /// Starting transforms captured in Init so ResetAnimation can undo the tweens.
    /// </summary>
    Vector3 miss_pos, hit_pos, magician_pos, cut_in_text_pos, cut_in_glow_pos, miss_scale, hit_scale, hit2_scale;
    Quaternion hit_rotation, hit2_rotation;
    Color hit2_color;
    ParticleSystem particle_magic;
    SpriteRenderer fade_mask;
    SpriteRenderer white;

    public void Init(int usage_count){
        UsageCount = usage_count;

        icon = GetComponentInChildren<MagicianSkillIcon>();
        icon.Init();
        icon.SetNumberImage(UsageCount);
        // With a count of 0, index 1 (STICK_OFF) is chosen, so an exhausted skill starts with the
        // off sprite.
        int index = 0;
        if(UsageCount == 0) index = 1;
        icon.GetComponent<SpriteRenderer>().sprite = stick_images[index];

        hit = transform.Find("HitText").gameObject;
        hit2 = transform.Find("HitText2").gameObject;
        miss = transform.Find("MissParent").GetChild(0).gameObject;
        magician = transform.Find("MagicianImage").gameObject;
        fade_mask = transform.Find("FadeObject").GetComponent<SpriteRenderer>();
        white = transform.Find("White").GetComponent<SpriteRenderer>();
        kirakira1 = transform.Find("Kirakira1").gameObject;
        kirakira2 = transform.Find("Kirakira2").gameObject;
        cut_in_text = transform.Find("CutInText").gameObject;
        cut_in_glow = transform.Find("CutInGlow").gameObject;
        particle_magic = transform.Find("MagicianImage/MagicParticle").particleSystem;
        // The particle system and its first child are moved to the sorting layer named here so
        // they draw over the cut-in sprites.
        particle_magic.renderer.sortingLayerName = "AbusoluteLayer";
        particle_magic.transform.GetChild(0).renderer.sortingLayerName = "AbusoluteLayer";
        particle_magic.transform.GetChild(0).renderer.sortingOrder = 4;

        // These snapshots must be taken before any tween runs; ResetAnimation writes them back.
        miss_pos = miss.transform.position;
        miss_scale = miss.transform.localScale;
        magician_pos = magician.transform.position;
        cut_in_text_pos = cut_in_text.transform.position;
        cut_in_glow_pos = cut_in_glow.transform.position;
        hit_pos = hit.transform.position;
        hit_scale = hit.transform.localScale;
        hit_rotation = hit.transform.rotation;
        hit2_scale = hit2.transform.localScale;
        hit2_rotation = hit2.transform.rotation;
        hit2_color = hit2.renderer.material.color;

    }

    void ResetAnimation(){
        // Puts the moved, scaled and faded objects back to their Init values and hides the sparkle
        // and hit sprites, so the next StartAnimation begins from the same layout.
        miss.renderer.material.color = new Color(1, 1, 1, 1);
        miss.transform.position = miss_pos;
        miss.transform.localScale = miss_scale;
        magician.transform.position = magician_pos;
        cut_in_text.transform.position = cut_in_text_pos;
        cut_in_glow.transform.position = cut_in_glow_pos;
        kirakira1.renderer.enabled = false;
        kirakira1.renderer.material.color = new Color(1, 1, 1, 1);
        kirakira2.renderer.enabled = false;
        kirakira2.renderer.material.color = new Color(1, 1, 1, 1);
        hit.renderer.enabled = false;
        hit.transform.position = hit_pos;
        hit.transform.localScale = hit_scale;
        hit.transform.rotation = hit_rotation;
        hit2.transform.localScale = hit2_scale;
        hit2.transform.rotation = hit2_rotation;
        hit2.renderer.material.color = hit2_color;
    }

    public void StartAnimation(){
        MissTextMoveUp();
    }

    void MissTextMoveUp(){
        // Waits Constants.turn_up_time, then raises the miss text to y = 0 over 0.6 s before
        // handing off to MagicianMove.
        iTween.MoveTo(miss, iTween.Hash("y", 0, "time", 0.6f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "MagicianMove", "oncompletetarget",this.gameObject, "delay", Constants.turn_up_time));
    }

    void FadeOut(){
        fade_mask.enabled = true;
    }
    void MagicianMove(){
        icon.StartIllumining();
        // Shows the remaining count before the decrement, e.g. 3 uses shows 2, then UsageCount
        // becomes 2.
        icon.SetNumberImage(UsageCount - 1);
        UsageCount--;
        FadeOut();
        // The fade mask is enabled first so the magician's slide-in plays over a dimmed scene.
        iTween.MoveTo(magician, iTween.Hash("x", 0.17f, "time", 0.025f, "delay", .1f, "oncomplete", "MoveCutInObjects", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeOutQuad));
    }

    void MoveCutInObjects(){
        // Only the glow tween carries the oncomplete, so the chain advances once per step even
        // though the text moves alongside it.
        iTween.MoveTo(cut_in_glow, iTween.Hash("x", 0.25f, "time", .15f, "delay", 0.1f, "oncomplete", "MoveSlowCutInObjects", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeOutQuint));
        iTween.MoveTo(cut_in_text, iTween.Hash("x", -.25f, "time", .15f, "delay", 0.1f, "easetype", iTween.EaseType.easeOutQuint));
    }

    void MoveSlowCutInObjects(){
        // The 1 s linear drift sets when HideCutInObjects runs. The wink below runs in parallel
        // with it.
        iTween.MoveTo(cut_in_glow, iTween.Hash("x", -.25, "time", 1f, "oncomplete", "HideCutInObjects", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(cut_in_text, iTween.Hash("x", .25, "time", 1f, "easetype", iTween.EaseType.linear));

        // Scaling to Vector3.one over 0.01 s serves as a timer whose callback starts the wink.
        iTween.ScaleTo(cut_in_glow, iTween.Hash("scale", Vector3.one, "time", 0.01f, "oncomplete", "MagicianWink", "oncompletetarget",this.gameObject));
    }

    void MagicianWink(){
        magician.GetComponent<SpriteRenderer>().sprite = magician_images[MAGICIAN_EYE_CLOSE];
        // This second scale tween only times how long the eyes stay closed, 0.5 s, before
        // MagicianOpenEye.
        iTween.ScaleTo(cut_in_glow, iTween.Hash("scale", Vector3.one, "time", 0.5f, "oncomplete","MagicianOpenEye", "oncompletetarget",this.gameObject));
    }

    void MagicianOpenEye(){
        magician.GetComponent<SpriteRenderer>().sprite = magician_images[MAGICIAN_EYE_OPEN];
    }
    void HideCutInObjects(){
        // Pushes both cut-in objects far off-screen in opposite directions, then continues to
        // HideMagician.
        iTween.MoveTo(cut_in_glow, iTween.Hash("x", -10, "time", 0.1f, "oncomplete", "HideMagician", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(cut_in_text, iTween.Hash("x", 10, "time", 0.1f, "easetype", iTween.EaseType.linear));
    }


    void HideMagician(){
        particle_magic.Play(true);
        // The 0.8 s delay lets the particle burst play before the magician leaves and the miss
        // text starts shaking.
        iTween.MoveTo(magician, iTween.Hash("x", 10f, "time", 0.025f, "delay", .8f, "oncomplete", "MissTextShake", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "easetype", iTween.EaseType.easeOutQuad));        

    }

    /// <summary>
    /// The argument picks the shake stage. Stage 1 re-enters this method with 2. Stage 2 moves on
    /// to MissTextFlyAway. Any other value ends the chain.
    /// </summary>
    void MissTextShake(int num){
        if(num == 1){
            iTween.ShakePosition(miss, iTween.Hash("x", 0.4f, "y", 0.3f, "time", 0.3f, "delay",.7f,"oncomplete","MissTextShake", "oncompletetarget",this.gameObject, "oncompleteparams", 2));
        }else if(num == 2){
            iTween.ShakePosition(miss, iTween.Hash("x", 0.5f, "y", 0.2f, "time",0.7f, "delay",.8f, "islocal",true, "oncomplete","MissTextFlyAway", "oncompletetarget", this.gameObject));
        }
    }

    void MissTextFlyAway(){
        // Acts mainly as a 0.6 s pause before the text blows up.
        iTween.ScaleTo(miss, iTween.Hash("scale", Vector3.one, "time", 0.05f, "delay", 0.6f, "oncomplete", "MissTextFly", "easetype", iTween.EaseType.linear, "oncompletetarget", this.gameObject));

    }

    void MissTextFly(){
        // Grows the miss text to 15x while fading it out over 0.2 s. The fade's oncomplete starts
        // the sparkles.
        iTween.ScaleTo(miss, iTween.Hash("scale", new Vector3(15,15,1), "time", 0.2f, "easetype", iTween.EaseType.easeInCubic));
        iTween.FadeTo(miss, iTween.Hash("alpha", 0, "time", .2f, "easetype", iTween.EaseType.easeInCubic, "oncomplete","Kirakira", "oncompletetarget",this.gameObject));
    }

    void Kirakira(){

        // The sparkles start at zero scale so they burst outward from nothing.
        kirakira1.transform.localScale = Vector3.zero;
        kirakira2.transform.localScale = Vector3.zero;
        kirakira1.renderer.enabled = true;
        kirakira2.renderer.enabled = true;
        float delay = 0.1f;
        iTween.ScaleTo(kirakira1, iTween.Hash("scale", new Vector3(6, 6, 1), "time", 1.8f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
        iTween.FadeTo(kirakira1, iTween.Hash("alpha", 0, "time", 1.8f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(kirakira2, iTween.Hash("scale", new Vector3(6, 6, 1), "time", 1.8f, "delay", delay + .1f, "easetype", iTween.EaseType.easeOutBack));
        // Only this second fade calls DeleteFade. Its 0.2 s start plus 1.4 s length ends it before
        // the other sparkle tweens finish.
        iTween.FadeTo(kirakira2, iTween.Hash("alpha", 0, "time", 1.4f, "delay", delay + .1f, "easetype", iTween.EaseType.easeOutBack, "oncomplete","DeleteFade", "oncompletetarget", this.gameObject));
        // A zero-distance, zero-time MoveBy acts as a 0.1 s delayed call to HitMoveFront.
        iTween.MoveBy(hit, iTween.Hash("x", 0, "time", 0f, "delay", delay, "oncomplete", "HitMoveFront", "oncompletetarget", this.gameObject));
    }

    // hit文字のアニメーション開始
    void HitMoveFront(){
        hit.renderer.enabled = true;

        iTween.ScaleTo(hit, iTween.Hash("scale", new Vector3(9, 9, 1), "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "HitMoveBack", "oncompletetarget", this.gameObject));
        iTween.RotateTo(hit, iTween.Hash("z", 15, "time", 0.2f, "easetype", iTween.EaseType.linear));
        iTween.ScaleTo(hit2, iTween.Hash("scale", new Vector3(10, 10, 1), "time", 0.4f, "easetype", iTween.EaseType.easeInCubic));
        iTween.RotateTo(hit2, iTween.Hash("z", 20, "time", 0.2f, "easetype", iTween.EaseType.linear));
        iTween.FadeTo(hit2, iTween.Hash("alpha", 0, "time", 0.7f, "easetype", iTween.EaseType.linear));

    }

    // hit文字のアニメーション継続
    void HitMoveBack(){
        iTween.ScaleTo(hit, iTween.Hash("scale", new Vector3(2.0f, 2.0f, 1), "time", 0.1f, "delay", 0.4f, "easetype", iTween.EaseType.linear, "oncomplete", "HitShake", "oncompletetarget", this.gameObject));
    }

    // hit文字のアニメーション終了
    void HitShake(){
        iTween.ShakePosition(hit, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 0.2f));

    }

    void DeleteFade(){
        // Switches to the off sprite once the last use has been spent in MagicianMove.
        if(UsageCount == 0){
            icon.GetComponent<SpriteRenderer>().sprite = stick_images[STICK_OFF];
        }
        fade_mask.enabled = false;
        icon.StopIllumining();
        ResetAnimation();
        on_end_animation();
    }

    void WhiteOut(){
        white.enabled = true;
        iTween.ColorTo(white.gameObject, iTween.Hash("a", 0.9, "time", 0.07f, "easetype", iTween.EaseType.linear, "oncomplete","WhiteIn", "oncompletetarget", this.gameObject));
    }

    void WhiteIn(){
        iTween.ColorTo(white.gameObject, iTween.Hash("a", 0, "time", 0.07f, "easetype", iTween.EaseType.linear, "oncomplete", "HitMoveFront", "oncompletetarget", this.gameObject));
    }

}
