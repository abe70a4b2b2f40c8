/// <summary>
/// サーバーに送るバトルデータ
/// </summary>
public class Data {
	/// <summary>
	/// JsonMapper.ToJson writes this class through its public fields; a battle_data left null is
	/// written as null.
	/// </summary>
	public BattleData battle_data;

	/// <summary>
	/// json_data["battle"]の送る項目
	/// </summary>
	public class BattleData {
		/// <summary>
		/// When read back with JsonMapper.ToObject, a key with no field of exactly that name is
		/// skipped, and a field with no key keeps its default of 0 or null.
		/// </summary>
		public int attribute_powerdown;
		public int attribute_powerup;
		public int battle_count;
		public int current_number;
		public int card_select;
		public int combo;
		public int combo_point;
		public int continue_need_money_item_count;
		public int exp;
		public int is_3card_perfect;
		public int is_continue_possible;
		public int is_get_perfect_bonus;
		public int is_perfect;
		public int is_start_battle;
		public int max_battle_count;
		public int money;
		public int money_item_count;
		public int perfect_count;
		public int treasure_count;
		public int quest_type;
		public int quest_id;
		public int quest_story_id;
		public int quest_battle_id;
		public int helper_user_id;
		public int team_id;
		public int is_last_battle;
		public int fixed_deck_team_id;
		public int fixed_deck_helper_id;
		public int defeat_point_summary;
		public int total_defeat_point_summary;
		public int bg_effect;
		public int bg_music;
		public int local_version;
		/// <summary>
		/// App.OnCallNative reads battle.action_type from every SetJsonData post; "win" makes it
		/// answer with the next queued battle instead of echoing the post.
		/// </summary>
		public string action_type;
		public string quest_background_path;
		public int[] skill_limit;
		public DropEnemy[] drop_enemy_list;
	}

	/// <summary>
	/// ドロップした敵
	/// </summary>
	public class DropEnemy {
		public int enemy_id;
		public int character_id;
		public int drop_exp;
		public int hitpoint_plus_level;
		public int attack_plus_level;
		public int heal_plus_level;
		public int default_skill_level;
	}
}
