/*
 * Shows, fills and hides two dialog panels for the battle screen: a small confirmation panel and a
 * skill-info panel, both children of this object. Init must run first, since it looks up both
 * panels, hides them and stores the count text's starting position that SetSkillCheckSmallModal
 * later restores. The Set methods activate a panel, pick which button set is visible and fill
 * GUIText fields from fixed strings or from JsonBattleData.json_data. modal_flg is shared state:
 * every Set method raises it and only Init and ClearSmallModal lower it.
 */
using UnityEngine;

/// <summary>
/// モーダルの親（まとめて管理する）
/// </summary>
public class ModalParentClass : MonoBehaviour {
	/// <summary>
	/// The values run in declaration order from NONE = 0, so FOLD = 1, SKILL1..SKILL6 = 2..7 and
	/// NUM = 17; SetSmallModal only has cases for FOLD, SKILL1..SKILL6, RETIRE, CONFIRM_RUBY and
	/// REALLY_QUIT, and any other value leaves the title and main text as they were.
	/// </summary>
	public enum MODAL_ID{
		NONE = 0,
		FOLD,
		SKILL1,SKILL2,SKILL3,SKILL4,SKILL5,SKILL6,
		SLILL_CHECK1,SLILL_CHECK2,SLILL_CHECK3,SLILL_CHECK4,SLILL_CHECK5,SLILL_CHECK6,
		RETIRE,
		CONFIRM_RUBY,
		REALLY_QUIT,
		NUM,
	};

	/// <summary>
	/// World position of HowManyText taken in Init, used to undo the downward shift that
	/// SetSkillCheckSmallModal may apply.
	/// </summary>
	private Vector3 ori_skill_count_text_pos;
	private GameObject modal_small;
	private GameObject modal_skill;
	public bool modal_flg;
	/// <summary>
	/// SetSmallModal reads indexes 0, 4 and 5 of this array.
	/// </summary>
	private string[] TITLE = {
		"FOLD確認",
		"DragonHighLow","DragonHighLow","DragonHighLow",
		"リタイア確認",
		"スキル発動確認",
	};
	/// <summary>
	/// SetSmallModal reads indexes 0, 1, 4 and 6 of this array.
	/// </summary>
	private string[] MAIN = {
		"COMBOが消滅します…\nFOLDしますか？\n（※FOLDはシャッフル\nにつき1回のみ！）",
		"FOLDできません…\n（※FOLDはシャッフル\nにつき1回のみ！）",
		
		"ルビィを使って\nコンティニューしますか？",
		"これまでドロップしたものは\n受け取れなくなります。\n本当に諦めますか？",
		"リタイアすると、\nこれまでドロップしたものは\n受け取れなくなります。\nリタイアしますか？",
		"ルビィを使って\nコンティニューしますか？",
		"これまでドロップしたものは\n受け取れなくなります。\n本当に諦めますか？",
		string.Empty,		//end
	};

	/// <summary>
	/// モーダルを初期化する
	/// </summary>
	public void Init () {
		// transform.Find returns null when no child has this name, so .gameObject would throw here
		// if a panel is missing.
		modal_small = transform.Find("ModalSmall").gameObject;
		modal_skill = transform.Find("ModalSkill").gameObject;
		modal_small.SetActiveRecursively(false);
		modal_skill.SetActiveRecursively(false);
		modal_flg = false;
		ori_skill_count_text_pos = modal_skill.transform.Find("HowManyText").transform.position;
	}

	/// <summary>
	/// チュートリアルで使うモーダルを設定する
	/// </summary>
	public void SetSmallModalForTutrial() {
		// モーダルが次に手動で消されるまで操作できないようにする
		modal_flg = true;

		// The shared button objects are looked up with GameObject.Find, which only returns active
		// objects, so each lookup needs that object active at the moment of the call.
		modal_small.SetActiveRecursively(true);
		GUIText title = modal_small.transform.Find("TitleText").gameObject.GetComponent<GUIText>();
		GUIText main = modal_small.transform.Find("MainText").gameObject.GetComponent<GUIText>();

		// 「はい」orいいえボタンにする
		GameObject.Find("YesNoObject").SetActiveRecursively(true);
		GameObject.Find("ButtonBack").SetActiveRecursively(false);

		// Always reads character "1" and always shows yes/no buttons, unlike SetSmallModal where
		// both follow the arguments.
		string skill_detail = GetOrikaeshiText((string)JsonBattleData.json_data["team"]["character"]["1"]["data_default_skill"]["skill_detail"], 15);

		title.text = "スキル発動";
		main.text = "【" + (string)JsonBattleData.json_data["team"]["character"]["1"]["data_default_skill"]["skill_name"] +
					"】\n(" + skill_detail + ")" + 
					"\n\nスキル発動しますか？";
	}

	/// <summary>
	/// 小モーダルを設定する
	/// @param btn_num : ボタンの数 0なしモーダルを起動して操作不可にする
	/// @param select : MODAL_ID
	/// </summary>
	public void SetSmallModal(int btn_num, MODAL_ID select) {
		string wrapped_detail;
		modal_flg = true;
		modal_small.SetActiveRecursively(true);
		GUIText title = modal_small.transform.Find("TitleText").gameObject.GetComponent<GUIText>();
		GUIText main = modal_small.transform.Find("MainText").gameObject.GetComponent<GUIText>();
		// ボタンの種類
		// 0:なし
		// 1:Backボタンのみ
		// 2:はい/いいえボタン
		if (btn_num == 1) {
			GameObject.Find("YesNoObject").SetActiveRecursively(false);
			GameObject.Find("ButtonBack").SetActiveRecursively(true);
		}
		else if (btn_num == 2) {
			GameObject.Find("YesNoObject").SetActiveRecursively(true);
			GameObject.Find("ButtonBack").SetActiveRecursively(false);
		}
		else {
			GameObject.Find("YesNoObject").SetActiveRecursively(false);
			GameObject.Find("ButtonBack").SetActiveRecursively(false);
		}

		// Width for the single break that GetOrikaeshiText inserts into every SKILLn detail.
		int line = 15;
		// モーダル内の表示を変更
		switch(select) {
		// With btn_num 1 only Back is shown, so the panel shows the message that FOLD is not
		// possible; any other btn_num shows the confirm-FOLD message.
		case MODAL_ID.FOLD:
			if (btn_num == 1) {
				title.text = TITLE[0];
				main.text = MAIN[1];
			} else {
				title.text = TITLE[0];
				main.text = MAIN[0];
			}
			break;
		// The character key is the skill number as a string, so SKILL1 reads "1" and SKILL6 reads
		// "6".
		case MODAL_ID.SKILL1:
			// スキル内容が見きれてしまうので改行を入れる
			wrapped_detail = GetOrikaeshiText((string)JsonBattleData.json_data["team"]["character"]["1"]["data_default_skill"]["skill_detail"], line);
			
			title.text = TITLE[5];
			main.text = "【" + (string)JsonBattleData.json_data["team"]["character"]["1"]["data_default_skill"]["skill_name"] +
						"】\n(" + wrapped_detail + ")" + 
						"\n\nスキル発動しますか？";
			break;
		case MODAL_ID.SKILL2:
			// スキル内容が見きれてしまうので改行を入れる
			wrapped_detail = GetOrikaeshiText((string)JsonBattleData.json_data["team"]["character"]["2"]["data_default_skill"]["skill_detail"], line);
			
			title.text = TITLE[5];
			main.text = "【" + (string)JsonBattleData.json_data["team"]["character"]["2"]["data_default_skill"]["skill_name"] +
				"】\n(" + wrapped_detail + ")" + 
				"\n\nスキル発動しますか？";
			break;
		case MODAL_ID.SKILL3:
			// スキル内容が見きれてしまうので改行を入れる
			wrapped_detail = GetOrikaeshiText((string)JsonBattleData.json_data["team"]["character"]["3"]["data_default_skill"]["skill_detail"], line);
			
			title.text = TITLE[5];
			main.text = "【" + (string)JsonBattleData.json_data["team"]["character"]["3"]["data_default_skill"]["skill_name"] +
						"】\n(" + wrapped_detail + ")" + 
						"\n\nスキル発動しますか？";
			break;
		case MODAL_ID.SKILL4:
			// スキル内容が見きれてしまうので改行を入れる
			wrapped_detail = GetOrikaeshiText((string)JsonBattleData.json_data["team"]["character"]["4"]["data_default_skill"]["skill_detail"], line);
			
			title.text = TITLE[5];
			main.text = "【" + (string)JsonBattleData.json_data["team"]["character"]["4"]["data_default_skill"]["skill_name"] +
						"】\n(" + wrapped_detail + ")" + 
						"\n\nスキル発動しますか？";
			break;
		case MODAL_ID.SKILL5:
			// スキル内容が見きれてしまうので改行を入れる
			wrapped_detail = GetOrikaeshiText((string)JsonBattleData.json_data["team"]["character"]["5"]["data_default_skill"]["skill_detail"], line);
			
			title.text = TITLE[5];
			main.text = "【" + (string)JsonBattleData.json_data["team"]["character"]["5"]["data_default_skill"]["skill_name"] +
						"】\n(" + wrapped_detail + ")" + 
						"\n\nスキル発動しますか？";
			break;
		case MODAL_ID.SKILL6:
			// スキル内容が見きれてしまうので改行を入れる
			wrapped_detail = GetOrikaeshiText((string)JsonBattleData.json_data["team"]["character"]["6"]["data_default_skill"]["skill_detail"], line);
			
			title.text = TITLE[5];
			main.text = "【" + (string)JsonBattleData.json_data["team"]["character"]["6"]["data_default_skill"]["skill_name"] +
						"】\n(" + wrapped_detail + ")" + 
						"\n\nスキル発動しますか？";
			break;
		// RETIRE and REALLY_QUIT share the same title but show different body text.
		case MODAL_ID.RETIRE:
			title.text = TITLE[4];
			main.text = MAIN[4];
			break;
		case MODAL_ID.CONFIRM_RUBY:
			title.text = "コンティニュー確認";
			// For example, a cost of 5 with 0 owned gives only the question; with 3 owned a second
			// line states the 3.
			main.text = "ルビィ" + (int)JsonBattleData.json_data["battle"]["continue_need_money_item_count"] + "個を使って\nコンティニューしますか？\n\n";
			if ((int)JsonBattleData.json_data["battle"]["money_item_count"] > 0) {
				main.text += "ルビィを" + (int)JsonBattleData.json_data["battle"]["money_item_count"] + "個持っています";
			}
			break;
		case MODAL_ID.REALLY_QUIT:
			title.text = TITLE[4];
			main.text = MAIN[6];
			break;
		}
	}
	

	/// <summary>
	/// スキル内容が見きれてしまうので改行を入れる
	/// </summary>
	private string GetOrikaeshiText(string text,int count) {
		// Only one break is inserted, so any text longer than twice count still has an over-long
		// second line. Example: a 20-character text with count 15 becomes 15 characters, a
		// newline, then 5 characters. A null text throws on .Length.
		if (text.Length > count) {
			text = text.Insert(count, "\n");
		}
		return text;
	}

	/// <summary>
	/// スキルの小モーダルを設定する
	/// </summary>
	public void SetSkillCheckSmallModal(int sabao_id , SabaoParentClass sabao_parent) {
		// sabao_id is 1-based here: it becomes the string key of team.character (3 gives "3"),
		// while CheckSabaoHasSkill and skill_limit take sabao_id - 1 (3 gives 2).
		modal_skill.SetActiveRecursively(true);
		modal_flg = true;
		GUIText member_name = modal_skill.transform.Find("MemberNameText").gameObject.GetComponent<GUIText>();
		GUIText skill_name = modal_skill.transform.Find("SkillNameText").gameObject.GetComponent<GUIText>();
		GUIText skill_detail = modal_skill.transform.Find("SkillDetailText").gameObject.GetComponent<GUIText>();
		GUIText count_text = modal_skill.transform.Find("HowManyText").gameObject.GetComponent<GUIText>();
		// Without this reset, each call with a long detail would add another -0.015 in y, so two
		// such calls would leave the text 0.03 lower.
		count_text.transform.position = ori_skill_count_text_pos;	// スキルモーダルの位置取りが原因でズレるので戻しておく
		string attri = (string)JsonBattleData.json_data["team"]["character"][string.Empty + sabao_id]["attribute_color"];
		// Attributes other than the four named below keep white; the code goes into a rich-text
		// color tag around the name.
		string attri_color_code = "#FFFFFF";
		if (attri == "red") {
			attri_color_code = "#d54430";
		}
		else if (attri == "blue") {
			attri_color_code = "#188cfb";
		}
		else if (attri == "green") {
			attri_color_code = "#7ed539";
		}
		else if (attri == "purple") {
			attri_color_code = "#922ad0";
		}
		member_name.text = "<color=" + attri_color_code + ">" + (string)JsonBattleData.json_data["team"]["character"][string.Empty + sabao_id]["character_name"] + "</color>";
		
		
		// スキルがなければスキルがない旨を表示する
		if (sabao_parent.CheckSabaoHasSkill(sabao_id - 1)) {
			string skill_name_ = "【" + (string)JsonBattleData.json_data["team"]["character"][string.Empty + sabao_id]["data_default_skill"]["skill_name"] + "】\n";
			string skill_detail_ = "(" + (string)JsonBattleData.json_data["team"]["character"][string.Empty + sabao_id]["data_default_skill"]["skill_detail"] + ")";
			
			bool shift_up_flg = false;
			// スキルの枠と見きれてカーソルの場所がちょうど合ってしまったので調整用にちょっと上に上げる
			if (skill_detail_.Length > 19) {
				skill_detail_ = skill_detail_.Insert(19, "\n");
				shift_up_flg = true;
			}
			skill_name.text = skill_name_;
			skill_detail.text = skill_detail_;
			// スキルの枠と見きれてカーソルの場所がちょうど合ってしまったので調整用にちょっと上に上げる
			if(shift_up_flg) {
				count_text.transform.position += new Vector3(0.0f,-0.015f,0.0f);
			}
			

			// スキル発動可能回数の表示
			int rest_skill_count = (int)JsonBattleData.json_data["battle"]["skill_limit"][sabao_id - 1] - 
									(int)JsonBattleData.json_data["team"]["character"][string.Empty + sabao_id]["card_select_count"];
			string btn_count = string.Empty;
			if (rest_skill_count > 0) {
				btn_count = "\nあと<color=#d54430>" + rest_skill_count + "回</color>で発動可能";
			} else {
				btn_count = "\nタッチでスキル発動！！";
			}
			count_text.text = btn_count;
		} else {
			// スキルがない時の表示
			skill_name.text = string.Empty;
			skill_detail.text = string.Empty;
			count_text.text = "スキルがないメンバーです";
		}
	}

	/// <summary>
	/// 小モーダルを全部外す
	/// </summary>
	public void ClearSmallModal() {
		// Hides both panels whichever one was opened.
		modal_flg = false;
		modal_small.SetActiveRecursively(false);
		modal_skill.SetActiveRecursively(false);
	}
}
