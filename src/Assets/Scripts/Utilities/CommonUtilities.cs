/*
 * Holds the action_type strings that go to the server with a battle, and a Log wrapper that passes
 * text on to Unity's Debug.Log.
 */
using UnityEngine;

namespace Utilities {
	/// <summary>
	/// 共通の定数とログ
	/// </summary>
	public class CommonUtilities {
		/// <summary>サーバーに送るaction_type</summary>
		public const string WIN_POS = "win";
		public const string LOSE_POS = "lose";
		public const string CANCEL_POS = "cancel";
		public const string CONTINUE_POS = "continue";
		public const string SAVE_POS = "save";
		public const string SHUFFLE_POS = "shuffle";

		/// <summary>
		/// ログ出力
		/// </summary>
		public static void Log(string log_text) {
			Debug.Log(log_text);
		}
	}
}
