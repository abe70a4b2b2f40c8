/*
 * Plays web view sound effects and music by polling request fields on NativePlugin.instance every
 * frame once WebViewController.game_start_init is true. Each field is cleared after it is handled,
 * so one request plays once. The static init_flag makes the first Start only record that it ran;
 * later Starts resume the plugin's current nonzero BGM.
 */
using UnityEngine;
using System.Collections;

public class WebViewSEController : MonoBehaviour {

    //public

    public AudioClip[] audio_bgm_holder;
    public AudioClip[] audio_se_holder;

    //private

    private static int bgm_id;
    private int first_se_id = 36;

    static bool init_flag = false;

	void Start () {
        bgm_id = 0;
        if(init_flag) {
            if(NativePlugin.instance.bgm_id != 0){
                if (NativePlugin.instance.bgm_id != bgm_id) {
                    Utilities.CommonUtilities.Log("START_BGM : " + NativePlugin.instance.bgm_id);
                    AudioLoopPlayer(NativePlugin.instance.bgm_id -1);
                    bgm_id = NativePlugin.instance.bgm_id;
                }
            }
        }else
        {
            init_flag = true;
        }
    }
	
	void Update () {
      if(WebViewController.game_start_init){

            if(NativePlugin.instance.se_id != 0){
                // Plugin SE ids are offset by first_se_id: id 36 plays clip 0 and id 40 plays clip
                // 4. Ids outside 36 to 50 are ignored but still cleared.
                int se_index = NativePlugin.instance.se_id -first_se_id;
                if(-1<se_index && se_index < 15){
                    audio.PlayOneShot(audio_se_holder[se_index]);
                }

                NativePlugin.instance.se_id = 0;
            }

            if(NativePlugin.instance.bgm_init) {
                // A BGM id of 0 clears the clip and looping. Other ids are 1-based and play only
                // when they differ from the current one.
                if (NativePlugin.instance.bgm_id == 0){
                    audio.clip = null;
                    audio.loop = false;
                    bgm_id = 0;
                } else if (NativePlugin.instance.bgm_id != bgm_id) {
                    AudioLoopPlayer(NativePlugin.instance.bgm_id -1);
                    bgm_id = NativePlugin.instance.bgm_id;
                }

                NativePlugin.instance.bgm_init = false;
            }

            if(NativePlugin.instance.se_fadeout){
                SceneNextOffBGM();
                NativePlugin.instance.se_fadeout = false;
            }
        }
    }

    void AudioLoopPlayer(int audio_id){
        audio.clip = audio_bgm_holder[audio_id];
        audio.loop = true;
        audio.Play();
    }

    public void SceneNextOffBGM(){
        StartCoroutine("Fadeout", 1.0f);
    }

    /// <summary>
    /// With duration 1.0, the volume steps every 0.15 seconds through 7 values, from the starting
    /// volume down to a tenth of it. Playback then stops and the volume is set to 1.0 rather than
    /// the starting value.
    /// </summary>
    IEnumerator Fadeout(float duration){
        float currentTime = 0;
        float waitTime = 0.15f;
        float firstVol = audio.volume;

        while (duration > currentTime)
        {
            audio.volume = Mathf.Lerp(firstVol, 0.0f, currentTime / duration);
            yield return new WaitForSeconds(waitTime);
            currentTime += waitTime;
        }

        audio.Stop();
        audio.volume = 1.0f;
    }
}
