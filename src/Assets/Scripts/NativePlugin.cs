/*
 * Holds the one instance shared by the game and the native side: state comes in through the public
 * fields, and calls go out through CallNative to whatever handlers are on the static
 * on_call_native event. Awake must run before the static save methods, since they write through
 * instance. The two saved flags are stored in PlayerPrefs as strings and copied into fields.
 */
using UnityEngine;

/// <summary>
/// ネイティブアプリとの窓口
/// <br>ネイティブ側がフィールドに書き込み、Unity側の呼び出しはon_call_nativeで受け取る</br>
/// </summary>
public class NativePlugin : MonoBehaviour {
	public static NativePlugin instance;

	public delegate void OnCallNative(string method, string value);
	public static event OnCallNative on_call_native;

	const string FOLD_KEY = "fold_flag";
	const string CONTINUE_AFTER_KEY = "continue_after_flag";

	public string battle_json = string.Empty;
	public string battle_action = string.Empty;
	public bool json_flag;
	public bool fold_flag;
	public bool continue_after_flag;
	public bool continue_billing;
	public bool bgm_init;
	public bool se_fadeout;
	public int ruby;
	public int bgm_id;
	public int se_id;
	public int tutorial_num;

	void Awake () {
		instance = this;
		DontDestroyOnLoad(gameObject);
		// Anything but the exact string "true", including a key never saved, reads as false.
		fold_flag = PlayerPrefs.GetString(FOLD_KEY) == "true";
		continue_after_flag = PlayerPrefs.GetString(CONTINUE_AFTER_KEY) == "true";
	}

	/// <summary>
	/// ネイティブアプリを呼び出す
	/// </summary>
	public static void CallNative(string method, string value) {
		// With no handler attached, the call is simply dropped.
		if (on_call_native != null) {
			on_call_native(method, value);
		}
	}

	/// <summary>
	/// バトルデータをネイティブ経由でサーバーに送る
	/// </summary>
	public static void SetJsonData(string json) {
		CallNative("SetJsonData", json);
	}

	/// <summary>
	/// FOLD済みかを保存する("true"/"false")
	/// </summary>
	public static void FoldSaveLocalData(string flag) {
		PlayerPrefs.SetString(FOLD_KEY, flag);
		instance.fold_flag = flag == "true";
	}

	/// <summary>
	/// コンティニュー直後かを保存する("true"/"false")
	/// </summary>
	public static void ContinueAfterSaveLocalData(string flag) {
		PlayerPrefs.SetString(CONTINUE_AFTER_KEY, flag);
		instance.continue_after_flag = flag == "true";
	}
}
