/*
 * Holds per-user effect entries as an array indexed by order and answers lookups by effect type.
 * When a magician effect is present, it creates the MagicianSkill prefab and plays it.
 * IsPlayingMagicianEffectAnime is set for the length of the animation, and the end event is passed
 * on to subscribers. Init must run before SetEffectData, since it allocates the array.
 */
using UnityEngine;

public class SpecialEffectManager : MonoBehaviour {

    public delegate void OnEndMagicEffectAnimation();
    public event OnEndMagicEffectAnimation on_end_magic_effect_animation;

    public int MagicStartComboPoint { get; set; }
    public const int EFFECT_POINT_REVISING = 1;
    public const int EFFECT_MAGICIAN = 3;
    /// <summary>
    /// Unset slots keep the default effect_type 0, so a lookup for type 0 would match empty slots.
    /// </summary>
    struct EffectData{
        public double effect;
        public int effect_type;
    }
    EffectData[] user_effect_data;
    MagicianSkill magician;

    public void Init(int effect_data_count)
    {
        SetObjectName();
        DestroyChildren();
        user_effect_data = new EffectData[effect_data_count];
        IsPlayingMagicianEffectAnime = false;
    }

    void SetObjectName()
    {
        name = GetType().ToString();
    }

    void DestroyChildren()
    {

        // Destroy is deferred until the end of the frame, so childCount stays constant and every
        // child is reached.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public void SetEffectData(int order, double effect, int effect_type)
    {
        EffectData effect_data;
        effect_data.effect = effect;
        effect_data.effect_type = effect_type;
        user_effect_data[order] = effect_data;
    }

    public void SetMagicianSkill(){
        // The magician effect value is the usage count, truncated to int, e.g. 3.0 gives 3.
        if(hasEffectOf(EFFECT_MAGICIAN)) SetMagicianSkill((int)GetEffect(EFFECT_MAGICIAN));
    }

    public bool hasEffectOf(int effect_type){
        foreach(EffectData effect_data in user_effect_data){
            if(effect_data.effect_type == effect_type) return true;
        }
        return false;
    }

    public float GetEffect(int effect_type){
        foreach(EffectData effect_data in user_effect_data){
            // Returns the first matching entry's value, or 0 when no entry has that type.
            if(effect_data.effect_type == effect_type) return (float)effect_data.effect;
        }
        return 0;
    }

    public int GetEffectIndex(int effect_type){
        // When no entry matches, the loop finishes and the array length is returned.
        int index = 0;
        foreach(EffectData effect_data in user_effect_data){
            if(effect_data.effect_type == effect_type) break;
            index++;
        }
        return index;
    }

    public bool IsPlayingMagicianEffectAnime { get; set; }

    public void SetMagicianSkill(int usage_count){
        // Loaded from Resources and parented here, so DestroyChildren in a later Init removes it.
        var instance = Instantiate(Resources.Load("Prefab/Event/SpecialEffect/MagicianSkill")) as GameObject;
        instance.name = "MagicianSkill";
        instance.transform.parent = transform;
        magician = instance.GetComponent<MagicianSkill>();
        magician.Init(usage_count);
        magician.on_end_animation += OnEndMagicianAnimation;
    }

    public int GetUsageCount(){
        return magician.UsageCount;
    }

    public void StartMagicianAnimation(){
        IsPlayingMagicianEffectAnime = true;
        // Keeps the stored effect value in step with the use that MagicianSkill subtracts during
        // the animation.
        user_effect_data[GetEffectIndex(EFFECT_MAGICIAN)].effect--;
        magician.StartAnimation();
    }

    void OnEndMagicianAnimation(){
        // Cleared before the event is raised, so handlers already see the animation as finished.
        IsPlayingMagicianEffectAnime = false;
        on_end_magic_effect_animation();
    }
}
