/*
 * Passes the game's requests on to the native home screen. Each static method calls
 * NativePlugin.CallNative with its own name as the method and an empty value, except the next-page
 * call, which sends NativePlugin.instance.battle_action. Start only sets game_start_init, which
 * stays true until something static resets it.
 */
using UnityEngine;

/// <summary>
/// ホーム画面のWebView(ネイティブアプリ側)の窓口
/// </summary>
public class WebViewController : MonoBehaviour {
	public static bool game_start_init = false;

	void Start () {
		game_start_init = true;
	}

	/// <summary>
	/// バトルの読み込み完了を伝える
	/// </summary>
	public static void WebViewURLInit() {
		NativePlugin.CallNative("WebViewURLInit", string.Empty);
	}

	/// <summary>
	/// 次のページを開く(battle_actionを渡す)
	/// </summary>
	public static void WebViewOnLoadNextPageURL() {
		NativePlugin.CallNative("WebViewOnLoadNextPageURL", NativePlugin.instance.battle_action);
	}

	/// <summary>
	/// ショップを開く
	/// </summary>
	public static void WindowShopLoad() {
		NativePlugin.CallNative("WindowShopLoad", string.Empty);
	}

	/// <summary>
	/// 課金後のコンティニュー画面
	/// </summary>
	public static void ContinueBillingViewInit() {
		NativePlugin.CallNative("ContinueBillingViewInit", string.Empty);
	}

	/// <summary>
	/// 通信エラーを伝える
	/// </summary>
	public static void IsWwwError() {
		NativePlugin.CallNative("IsWwwError", string.Empty);
	}
}
