/*
 * Plays battle music and sound effects through the AudioSource on this object, using clip arrays
 * assigned in the inspector. Init reads the battle settings from JsonBattleData: bg_music becomes
 * the stored BGM id (0 means no music), and a bg_effect of 0 silences every SE method. Sound
 * effect ids index audio_se_holder directly from 0, while BGM and burst ids are 1-based and have 1
 * subtracted. Until Init runs, the fields keep their defaults of THEME_OF_DHL and sound on.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
    //=============================
    //public Array
    public AudioClip[] audio_bgm_holder;
    public AudioClip[] audio_se_holder;
    public AudioClip[] audio_sabao_burst_holder;
    public AudioClip[] audio_win_voice_se_holder;
    public AudioClip[] audio_lose_voice_se_holder;

    //=============================
    // Public value

    // BGMの種類
    public const int BGM_1 = 0;
    /// <summary>
    /// A stored bgm_id of 0 makes every PlayBGM overload return without playing.
    /// </summary>
    public const int BGM_OFF = 0;
    public const int THEME_OF_DHL = 1;
    public const int SHOUTING_HL = 2;
    public const int A_DARLING_NIGHT = 3;
    public const int DANCE_DANCE = 4;
    public const int BOSS_BGM = 5;

    // SEの種類
    public const int SE_CARD_DEAL = 0;
    public const int SE_CARD_BLOW = 1;
    public const int SE_ATTACK = 2;
    public const int SE_DAMAGE = 3;
    public const int SE_SABAO_BACK = 4;
    public const int SE_BUBU = 5;
    public const int SE_GAME_CLEAR = 6;
    public const int SE_GAME_OVER = 7;
    public const int SE_HEAL = 8;
    public const int SE_BOOING = 9;
    public const int SE_WARNING = 10;
    public const int SE_SKILL_START = 11;
    public const int SE_SKILL = 12;
    public const int SE_DEAD = 13;
    public const int SE_PERFECT_VOICE = 14;
    public const int SE_PERFECT = 15;
    public const int SE_SHAKE = 16;
    public const int SE_WIND = 17;

    // GameControllerが使うSE・BGMの名前
    public enum SE {
        HEAL = SE_HEAL,
        SKILL = SE_SKILL_START,
        SUGGEST = SE_BUBU,
        HIT_DAMAGE = SE_ATTACK,
        SCRATCH_END = SE_DAMAGE,
        GAME_CLEAR = SE_GAME_CLEAR,
        BOSS_BATTLE = SE_WARNING,
    }

    public enum BGM {
        /// <summary>
        /// Passed through PlayBGM(int), so BGM_6 plays audio_bgm_holder[5].
        /// </summary>
        BGM_6 = 6,
    }

    //=============================
    // Private Value
    private int bgm_id = THEME_OF_DHL;

    //SEを再生するかどうかのフラグ
    private bool is_se_on = true;

    //=== Public Function ==================================

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {
        //設定情報からBGMを取得
        bgm_id = (int)JsonBattleData.json_data["battle"]["bg_music"];

        //設定情報からSEの有無を判定(音なしの場合はfalse)
        if ((int)JsonBattleData.json_data["battle"]["bg_effect"] == 0){
            is_se_on = false;
        }
    }

    /// <summary>
    /// SE情報を引き受ける処理
    /// </summary>
    /// <param name="audio_id">Audio identifier.</param>
    public void PlaySE(int audio_id) {

        if (!is_se_on) {
            return;
        }
        audio.PlayOneShot(audio_se_holder[audio_id]);
    }

    public void PlaySE(SE audio_id) {
        PlaySE((int)audio_id);
    }

    /// <summary>
    /// サバオ絶技SE情報を引き受ける処理
    /// </summary>
    /// <param name="sabao_id">Audio identifier.</param>
    public void PlaySabaoBurstSE(int sabao_id) {

        if (!is_se_on) {
            return;
        }
        // Sabao ids start at 1, so id 1 plays audio_sabao_burst_holder[0].
        audio.PlayOneShot(audio_sabao_burst_holder[sabao_id-1]);
    }

    /// <summary>
    /// 勝利ボイスSEを再生する処理
    /// </summary>
    public void PlayWinVoiceSE() {

        if (!is_se_on) {
            return;
        }
        // The int overload of Random.Range excludes its upper bound, so any clip in the array can
        // be chosen. The array needs at least one clip.
        audio.PlayOneShot(audio_win_voice_se_holder[Random.Range(0, audio_win_voice_se_holder.Length)]);
    }

    /// <summary>
    /// 失敗ボイスSE情報を引き受ける処理
    /// </summary>
    public void PlayLoseVoiceSE() {

        if (!is_se_on) {
            return;
        }
        audio.PlayOneShot(audio_lose_voice_se_holder[Random.Range(0, audio_lose_voice_se_holder.Length)]);
    }

    /// <summary>
    /// Plaies the BGM.
    /// </summary>
    /// <param name="audio_id">Audio identifier.</param>
    public void PlayBGM(int audio_id) {

        // The gate checks the stored setting, not audio_id. Any nonzero setting lets the requested
        // track play, looping on the shared source.
        if (bgm_id == BGM_OFF) {
            return;
        }

        audio.clip = audio_bgm_holder[audio_id-1];
        audio.loop = true;
        audio.Play();
    }

    public void PlayBGM(BGM audio_id) {
        PlayBGM((int)audio_id);
    }

    /// <summary>
    /// 再生したいBGMのIDが格納されている変数を使って再生するメソッド
    /// </summary>
    public void PlayBGM() {

        if (bgm_id == BGM_OFF) {
            return;
        }

        audio.clip = audio_bgm_holder[bgm_id - 1];
        audio.loop = true;
        audio.Play();
    }

    /// <summary>
    /// Stops the BGM.
    /// </summary>
    public void StopBGM() {

        if (audio.isPlaying) {
            audio.Stop();
        }
    }
}
