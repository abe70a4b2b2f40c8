/*
 * Drives the skill icon's remaining-use digits and a pulsing highlight. MagicianSkill calls Init,
 * updates the digits with SetNumberImage, and starts or stops the pulse. Once started, Update
 * fades the light sprite up and down every frame until StopIllumining.
 */
using UnityEngine;

public class MagicianSkillIcon : MonoBehaviour {

    SpriteRenderer myRenderer;
    SpriteRenderer[] children_renderer;
    
    Sprite[] numberSprites;
    SpriteRenderer light_renderer;

    bool can_illumine;
    bool is_light_up = true;
    
    public void Init() {
        myRenderer = GetComponent<SpriteRenderer>();
		children_renderer = new SpriteRenderer[transform.childCount];
		for(int i = 0; i < children_renderer.Length; i++){
			// Digit renderers must be children named "0", "1" and so on, one per digit position,
			// counted from the rightmost digit.
			children_renderer[i] = transform.Find(i.ToString()).GetComponent<SpriteRenderer>();
		}

        numberSprites = GameObject.Find("GameController").GetComponent<SpriteHolder>().times_number;
        light_renderer = transform.parent.Find("MagicianIconLight").GetComponent<SpriteRenderer>();
    }

    public void StartIllumining() {
        // The light starts at full alpha and rising, so the next frame flips it to fading.
        is_light_up = true;
        light_renderer.color = Color.white;
        light_renderer.enabled = true;
        can_illumine = true;
    }

    public void StopIllumining(){
        light_renderer.enabled = false;
        can_illumine = false;
    }

    public void SetVisible(bool is_visible){
        myRenderer.enabled = is_visible;
        light_renderer.enabled = is_visible;
        foreach (SpriteRenderer child_renderer in children_renderer)
            child_renderer.enabled = is_visible;
    }
    

    public void SetNumberImage(int usage_count){
        string number_text = usage_count.ToString();
        for(int i = 0; i < number_text.Length; i++){
            // Reads digits from the right. For 12, child 0 gets sprite 2 and child 1 gets sprite
            // 1. Children past the number's length are hidden by the next loop.
            int num = int.Parse(number_text.Substring(number_text.Length - (i + 1),1));
			children_renderer[i].sprite = numberSprites[num];
			children_renderer[i].enabled = true;
        }
        for(int i = 0; i < children_renderer.Length; i++){
            if(i > number_text.Length - 1)children_renderer[i].enabled = false;
        }
    }

    void Update() {
        if (can_illumine){
            DimmingIllumination();
        }   
    }

    void DimmingIllumination() {
        if (is_light_up) {
            // The alpha changes by one unit per second, so it swings between 1 and 0.2 in about
            // 0.8 s each way.
            light_renderer.color += new Color(0, 0, 0, Time.deltaTime);
            if (light_renderer.color.a > 1) {
                is_light_up = false;
            }
        } else {
            light_renderer.color -= new Color(0, 0, 0, Time.deltaTime);
            if (light_renderer.color.a < 0.2f) {
                is_light_up = true;
            }
        }
    }
}
