/*
 * Loads one battle's JSON from the native plugin, coerces its numeric fields to integers,
 * downloads the background and character images, and keeps the parsed data in static fields for
 * other classes to read. Start first copies the plugin's JSON into j_data and clears the plugin
 * flags, then the GetJsonServer coroutine parses it through LitJsonDataInit and fetches the
 * sprites. Update polls the plugin every frame and reloads all the data, or only the battle
 * section, when the plugin raises json_flag. BattleDataPost and SerializeJsonBattleData push the
 * battle section back to the native side.
 */
using UnityEngine;
using System.Collections;
using Utilities;
using LitJson;
using System.IO;
using System.Collections.Generic;
public class JsonBattleData : MonoBehaviour {
	/// <summary>
	/// Parsed battle data shared through static fields; it is replaced on every reload and changed
	/// in place by the conversion and post methods.
	/// </summary>
	public static JsonData json_data;
	public static Sprite background;
	/// <summary>
	/// The four image arrays are indexed from zero, while the JSON character keys run "1" to
	/// "length", so key "i" fills slot i-1.
	/// </summary>
	public static Sprite[] large_team_image;
	public static Sprite[] small_team_image;
	public static Sprite[] large_enemy_image;
	public static Sprite[] small_enemy_image;
	public static int teamLength;
	public static int enemyLength;
	/// <summary>
	/// Set to true only after every image download has finished and the cards have been shuffled.
	/// </summary>
	public static bool wwwFlag;
	public static bool continueFlag;
	/// <summary>
	/// File name added to Application.temporaryCachePath when the JSON is written locally.
	/// </summary>
	string local_json = "/unity_data.json";
	/// <summary>
	/// Keys under "battle" that are turned into ints when they arrive as strings.
	/// </summary>
	string[] battle_key_names = new string[]{
		"attribute_powerdown",
		"attribute_powerup",
		"battle_count",
		"current_number",
		"card_select",
		"combo",
		"combo_point",
		"continue_need_money_item_count",
		"exp",
		"is_3card_perfect",
		"is_continue_possible",
		"is_get_perfect_bonus",
		"is_perfect",
		"is_start_battle",
		"max_battle_count",
		"money",
		"money_item_count",
		"perfect_count",
		"treasure_count",
		"quest_type",
		"quest_id",
		"quest_story_id",
		"quest_battle_id",
		"helper_user_id",
		"team_id",
		"is_last_battle",
		"fixed_deck_team_id",
		"fixed_deck_helper_id",
		"defeat_point_summary",
		"total_defeat_point_summary",
		"bg_effect",
		"bg_music",
		"local_version"
	};
	/// <summary>
	/// Keys of each enemy entry that are turned into ints in the same way.
	/// </summary>
	string[] enemy_key_names = new string[]{
		"attack",
		"defeat_exp",
		"defeat_money",
		"defense",
		"drop",
		"hitpoint",
		"max_hitpoint",
		"whole_image_type",
		"enemy_id",
		"enemy_group_id",
		"character_id",
		"appear_probability",
		"drop_probability",
		"drop_exp",
		"hitpoint_plus_level",
		"attack_plus_level",
		"heal_plus_level",
		"default_skill_level",
		"attribute_id",
		"character_type"
	};
    /// <summary>
    /// Keys of a team character's data_default_skill object that are turned into ints.
    /// </summary>
    string[] team_skill_key_names = new string[]{
        "base_attribute",
        "card_select_count",
        "effect",
        "motion_limit_count",
        "effect_type",
        "motion_limit_type",
        "motion_timing",
        "target",
        "default_skill_level"
    };
	//UnityからPostするjson_dataを格納
	public static string j_data = string.Empty;

	/// <summary>
	/// BattleDataInit has to run before the coroutine, because LitJsonDataInit parses j_data, which
	/// is empty until BattleDataInit copies the plugin's JSON into it.
	/// </summary>
	public void Start () {
		BattleDataInit();
		StartCoroutine(GetJsonServer());
	}

	/// <summary>
	/// Takes the pending JSON from the plugin and clears json_flag and continueFlag, so each Update
	/// branch that tests those flags runs only once per delivery.
	/// </summary>
	public void BattleDataInit(){
		j_data = NativePlugin.instance.battle_json;
		NativePlugin.instance.json_flag = false;
		NativePlugin.instance.battle_json = string.Empty;
		wwwFlag = false;
		continueFlag = false;
	}

	IEnumerator GetJsonServer(){

		// Parsing comes first, because teamLength and enemyLength, which size the arrays below,
		// are set while parsing.
		LitJsonDataInit();

		large_team_image = new Sprite[teamLength];
		small_team_image = new Sprite[teamLength];
		large_enemy_image = new Sprite[enemyLength];
		small_enemy_image = new Sprite[enemyLength];

		//エラーカウント
		int error_cnt = 1;

		//背景の読み込み&チームキャラクターの読み込み
		WWW w;
		//初期化
		if(background == null){
			// Builds a zero-filled skill_limit array of team length and stores it in the battle
			// data; for example, teamLength 3 gives [0,0,0].
			int[] skill_limit = new int[teamLength];
			for (int i = 0; i < teamLength; i++) {
				skill_limit[i] = 0;
			}
			string skill_str = ToJson(skill_limit);
			json_data["battle"]["skill_limit"] = JsonMapper.ToObject(skill_str.ToString());
			// Each download retries until WWW reports no error. error_cnt starts at 1 and rises
			// after each attempt, so the error is reported only once, after the second failed
			// attempt (count 3); a third failure makes the count 4 and logs nothing.
			do{
				w = new WWW((string)json_data["battle"]["quest_background_path"]);
				yield return w;
				error_cnt ++;
				if(error_cnt == 3 && !string.IsNullOrEmpty(w.error)){
					MissingDownloadFromWWW(w.error);
				}
			}while(!string.IsNullOrEmpty(w.error));
			background = Sprite.Create(w.texture, new Rect(0f, 0f, 640f, 475f), new Vector2(0.5f, 0.5f), 100);
			// Team keys are 1-based strings, so i runs from 1 up to and including length.
			for(int i=1; i<=(int)json_data["team"]["length"]; i++){
				error_cnt = 1;
				do{
					w = new WWW((string)json_data["team"]["character"][string.Empty + i]["large_image_path"]);
					yield return w;
					error_cnt ++;
					if(error_cnt == 3 && !string.IsNullOrEmpty(w.error)){
						MissingDownloadFromWWW(w.error);
					}
				}while(!string.IsNullOrEmpty(w.error));
				large_team_image[i-1] = Sprite.Create(w.texture, new Rect(0f, 0f, 560f, 350f), new Vector2(0.5f, 0.5f), 100);
				error_cnt = 1;
				do{
					w = new WWW((string)json_data["team"]["character"][string.Empty + i]["small_image_path"]);
					yield return w;
					error_cnt ++;
					if(error_cnt == 3 && !string.IsNullOrEmpty(w.error)){
						MissingDownloadFromWWW(w.error);
					}
				}while(!string.IsNullOrEmpty(w.error));
				small_team_image[i-1] = Sprite.Create(w.texture, new Rect(0f, 0f, 250f, 250f), new Vector2(0.5f, 0.5f), 100);
			}
		}
		for(int i=1; i<=(int)json_data["enemy"]["length"]; i++){
			error_cnt = 1;
			do{
				w = new WWW((string)json_data["enemy"]["character"][string.Empty + i]["large_image_path"]);
				yield return w;
				error_cnt ++;
				if(error_cnt == 3 && !string.IsNullOrEmpty(w.error)){
					MissingDownloadFromWWW(w.error);
				}
			}while(!string.IsNullOrEmpty(w.error));
			large_enemy_image[i-1] = Sprite.Create(w.texture, new Rect(0f, 0f, 560f, 350f), new Vector2(0.5f, 0.5f), 100);
			// The small enemy sprite is loaded from the small_image_path with "bubble" replaced by
			// "white".
			string enemy_white_path = (string)json_data["enemy"]["character"][string.Empty + i]["small_image_path"];
			enemy_white_path = enemy_white_path.Replace("bubble", "white");
			error_cnt = 1;
			do{
				w = new WWW(enemy_white_path);
				yield return w;
				error_cnt ++;
				if(error_cnt == 3 && !string.IsNullOrEmpty(w.error)){
					MissingDownloadFromWWW(w.error);
				}
			}while(!string.IsNullOrEmpty(w.error));
			small_enemy_image[i-1] = Sprite.Create(w.texture, new Rect(0f, 0f, 560f, 350f), new Vector2(0.5f, 0.5f), 100);
		}


		// These steps run only after all downloads have succeeded; the shuffle is seeded from the
		// battle's current_number.
		Controller.CardShuffle((int)json_data["battle"]["current_number"]);
		WebViewController.WebViewURLInit();
			wwwFlag = true;
		w = null;
		j_data = string.Empty;
	}

	/// <summary>
	/// Converts numeric fields that arrive as strings into ints in place. An empty string becomes
	/// 0, a value that is already an int is left as is, and any other non-numeric text makes
	/// int.Parse throw.
	/// </summary>
	void LitJsonDataInit(){

		//LitJsonとして格納
		json_data = null;
		json_data = JsonMapper.ToObject(j_data);

		teamLength = (int)json_data["team"]["length"];
		enemyLength = (int)json_data["enemy"]["length"];

		//データ変換処理-------------------------------------------
		//バトル全般
		for(int i = 0; i < battle_key_names.Length; i++){
			if(!json_data["battle"][battle_key_names[i]].IsInt){
				if((string)json_data["battle"][battle_key_names[i]] == string.Empty){
					json_data["battle"][battle_key_names[i]] = "0";
				}
				json_data["battle"][battle_key_names[i]] = int.Parse(string.Empty + json_data["battle"][battle_key_names[i]]);
			}
		}
		//ドロップ敵のデータ
		if(ToJson(json_data["battle"]["drop_enemy_list"]) != "[]"){
			string[] drop_enemy_name = new string[]{"enemy_id", "character_id", "drop_exp", "hitpoint_plus_level", "attack_plus_level", "heal_plus_level", "default_skill_level"};
			int drop_index = 0;
			IList drop_list = json_data["battle"]["drop_enemy_list"];
			foreach(IDictionary drop_enemy in drop_list){
				for(int j = 0; j < drop_enemy_name.Length; j++){
					if(!json_data["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]].IsInt){
						if((string)json_data["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]] == string.Empty){
							json_data["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]] = "0";
						}
						// drop_enemy is the same entry as the indexed path, so after the empty
						// value has been replaced this reads "0".
						json_data["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]] = int.Parse(string.Empty + drop_enemy[drop_enemy_name[j]]);
					}
				}
				drop_index++;
			}
		}
		//敵のデータ
		for(int i=1; i<=enemyLength; i++){
			for(int j = 0; j < enemy_key_names.Length; j++){
				if(!json_data["enemy"]["character"][string.Empty + i][enemy_key_names[j]].IsInt){
					if((string)json_data["enemy"]["character"][string.Empty + i][enemy_key_names[j]] == string.Empty){
						json_data["enemy"]["character"][string.Empty + i][enemy_key_names[j]] = "0";
					}
					json_data["enemy"]["character"][string.Empty + i][enemy_key_names[j]] = int.Parse(string.Empty + json_data["enemy"]["character"][string.Empty + i][enemy_key_names[j]]);
				}
			}
		}

		//チームキャラ
		for(int i=1; i<=teamLength; i++){
			// attack and card_select_count are parsed without the empty-to-zero step, so an empty
			// value throws FormatException here.
			json_data["team"]["character"][string.Empty + i]["attack"] = int.Parse(string.Empty + json_data["team"]["character"][string.Empty + i]["attack"]);
			json_data["team"]["character"][string.Empty + i]["card_select_count"] = int.Parse(string.Empty + json_data["team"]["character"][string.Empty + i]["card_select_count"]);
			//対応チームスキルのデータ
            string team_skill_check = ToJson(json_data["team"]["character"][string.Empty + i]["data_default_skill"]);
			// Skill fields are converted only when data_default_skill does not serialize to the
			// quoted text "null".
			if(team_skill_check != "\"null\""){
	            for (int j = 0; j < team_skill_key_names.Length; j++) {
	                if (!json_data["team"]["character"][string.Empty + i]["data_default_skill"][team_skill_key_names[j]].IsInt) {
	                    if ((string)json_data["team"]["character"][string.Empty + i]["data_default_skill"][team_skill_key_names[j]] == string.Empty) {
	                        json_data["team"]["character"][string.Empty + i]["data_default_skill"][team_skill_key_names[j]] = "0";
	                    }
	                    json_data["team"]["character"][string.Empty + i]["data_default_skill"][team_skill_key_names[j]] = int.Parse(string.Empty + json_data["team"]["character"][string.Empty + i]["data_default_skill"][team_skill_key_names[j]].ToString());
	                }
	            }
        	}
		}

		// The version is bumped after conversion, so each parse of new plugin data raises
		// local_version by one.
		JsonDataVersionUp();
		j_data = string.Empty;
	}

	//ローカルバージョンを上げる
	void JsonDataVersionUp(){
		// Concatenating with an empty string gives the value's text whether it is stored as an int
		// or as a string; for example, 5 is parsed and stored back as 6.
		int local_version = int.Parse(string.Empty + json_data["battle"]["local_version"]);
		CommonUtilities.Log("local_version: " + json_data["battle"]["local_version"]);
		json_data["battle"]["local_version"] = local_version + 1;
		CommonUtilities.Log("local_version: " + json_data["battle"]["local_version"]);
	}

	//ローカルストレージ
	public void LocalStorage(){
		StartCoroutine(JsonLocalStorage(ToJson(json_data)));
	}

	/// <summary>
	/// Overwrites the cache file rather than appending, then requests the same file through WWW and
	/// waits for it.
	/// </summary>
	IEnumerator JsonLocalStorage(string json_text){
		StreamWriter sw = new StreamWriter(Application.temporaryCachePath + local_json, false);
		sw.Write(json_text);
		sw.Flush();
		sw.Close();
		WWW web = new WWW("file://" + Application.temporaryCachePath + local_json);
		yield return web;
	}

	/// <summary>
	/// Stamps the action type and start state onto the battle section before it is normalized and
	/// sent.
	/// </summary>
	public void BattleDataPost(string action, int is_start){
		json_data["battle"]["action_type"] = action;
		json_data["battle"]["is_start_battle"] = is_start;

		SerializeJsonBattleData();
	}

    /// <summary>
    /// Round-trips the battle section through Data.BattleData, so json_data["battle"] is replaced
    /// by whatever that typed object serializes to, and then the whole document is handed to the
    /// native plugin.
    /// </summary>
    public void SerializeJsonBattleData() {
		string dataToJson = ToJson(json_data["battle"]);
		CommonUtilities.Log("SerializeJsonBattleData：" + dataToJson);
		Data data_json = new Data();
		data_json.battle_data = JsonMapper.ToObject<Data.BattleData>(dataToJson);
		CommonUtilities.Log("Data data_json：" + data_json.battle_data.perfect_count);
		dataToJson = ToJson(data_json.battle_data);
		json_data["battle"] = JsonMapper.ToObject(dataToJson);
		CommonUtilities.Log("perfect_count：" + json_data["battle"]["perfect_count"]);

		NativePlugin.SetJsonData(ToJson(json_data));
    } 
//---------------------------------------------------
	T ToObject<T>(string json){
        return JsonMapper.ToObject<T>(json);
    }

    string ToJson(object obj){
        return JsonMapper.ToJson(obj);
    }

	/// <summary>
	/// Logs the WWW error and tells the web view about it; the caller's retry loop keeps running
	/// after this.
	/// </summary>
	void MissingDownloadFromWWW(string error_text){
		Debug.LogError("WWW Error:" + error_text);
		WebViewController.IsWwwError();
	}
//---------------------------------------------------
	// Update is called once per frame
	void Update () {
        // Save branch: reloads and fully reparses all data, then appends "_end" to battle_action
        // so that this comparison fails on later frames.
        if (NativePlugin.instance.battle_action == CommonUtilities.SAVE_POS && NativePlugin.instance.json_flag == true) {
			CommonUtilities.Log("DataInit : " + json_data["csrf_test_name"]);
			BattleDataInit();
			LitJsonDataInit();
			CommonUtilities.Log("DataInit_End: " + json_data["csrf_test_name"]);
			NativePlugin.instance.battle_action = NativePlugin.instance.battle_action + "_end";
			CommonUtilities.Log("battle_action: " + NativePlugin.instance.battle_action);
        }

        // Shuffle branch: parses the new JSON into a separate object and replaces only
        // json_data["battle"], keeping the team and enemy data already loaded.
        if (NativePlugin.instance.battle_action == CommonUtilities.SHUFFLE_POS && NativePlugin.instance.json_flag == true) {
			json_data["battle"]["action_type"] = "!!!!!!!!!!!!!!!!!!!!!!";
			CommonUtilities.Log("DataInit : " + json_data["battle"]["action_type"]);
			BattleDataInit();
			//LitJsonとして格納
			JsonData json_battle = JsonMapper.ToObject(j_data);
			//データ変換処理-------------------------------------------
			//バトル全般
			for(int i = 0; i < battle_key_names.Length; i++){
				if(!json_battle["battle"][battle_key_names[i]].IsInt){
					if((string)json_battle["battle"][battle_key_names[i]] == string.Empty){
						json_battle["battle"][battle_key_names[i]] = "0";
					}
					json_battle["battle"][battle_key_names[i]] = int.Parse(string.Empty + json_battle["battle"][battle_key_names[i]]);
				}
			}
			//ドロップ敵のデータ
			if(ToJson(json_battle["battle"]["drop_enemy_list"]) != "[]"){
				string[] drop_enemy_name = new string[]{"enemy_id", "character_id", "drop_exp", "hitpoint_plus_level", "attack_plus_level", "heal_plus_level", "default_skill_level"};
				int drop_index = 0;
				IList drop_list = json_battle["battle"]["drop_enemy_list"];
				foreach(IDictionary drop_enemy in drop_list){
					for(int j = 0; j < drop_enemy_name.Length; j++){
						if(!json_battle["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]].IsInt){
							if((string)json_battle["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]] == string.Empty){
								json_battle["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]] = "0";
							}
							json_battle["battle"]["drop_enemy_list"][drop_index][drop_enemy_name[j]] = int.Parse(string.Empty + drop_enemy[drop_enemy_name[j]]);
						}
					}
					drop_index++;
				}
			}

			// Applies the same Data.BattleData round-trip as SerializeJsonBattleData, so the new
			// battle section takes that type's shape.
			string dataToJson = ToJson(json_battle["battle"]);
			Data data_json = new Data();
			data_json.battle_data = JsonMapper.ToObject<Data.BattleData>(dataToJson);
			dataToJson = ToJson(data_json.battle_data);
			json_data["battle"] = JsonMapper.ToObject(dataToJson);
			CommonUtilities.Log("DataInit_End: " + json_data["battle"]["action_type"]);
			NativePlugin.instance.battle_action = NativePlugin.instance.battle_action + "_end";
			CommonUtilities.Log("battle_action: " + NativePlugin.instance.battle_action);
			// The increment applies to the local_version of the incoming battle section that was
			// just stored.
			JsonDataVersionUp();
        }


        // Continue branch: runs once per delivery because BattleDataInit clears continueFlag, and
        // it resumes the battle unless the reloaded action_type equals SAVE_POS.
        if(continueFlag == true && NativePlugin.instance.json_flag == true){
        	//初期化
        	BattleDataInit();
        	//データを格納する
        	LitJsonDataInit();
			if((string)json_data["battle"]["action_type"] != CommonUtilities.SAVE_POS){
	        	GameController.continueBattle = true;
			}
        }
	}
}
