/*
 * Holds shared static configuration for the battle: log tags and logging helpers, card turn-up and
 * fold waypoint lists, positions and scales for sabao and enemies, integer action codes, result
 * strings, and a mapping from attribute names to numbers. touch_ok_flg and turn_up_time are plain
 * static fields that any code can change at run time. Every logging helper ends up in
 * CommonUtilities.Log.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;

public class Constants : MonoBehaviour {

    private static bool is_test = false;

    //ログ用タグ
    public const string LOG_ANIME = "[Anime]";
    public const string LOG_CTRL = "[Controller]";
    public const string LOG_WEB = "[UniNative]";

    static public bool touch_ok_flg = false;
    /// <summary>
    /// Starts at the same 0.8 as BASE_TURN_UP_TIME, but as a static field it can be changed at run
    /// time.
    /// </summary>
    static public float turn_up_time = 0.8f;

    //物理パス
    static public Vector3[] turn_up_path = new Vector3[4]{

    new Vector3(0.0f, -0.8f, 0.0f),
    new Vector3(0.0f, 0.6f, -1.0f),
    new Vector3(0.0f, 3.3f, -0.4f),
    new Vector3(0.05f, -1.2f, 0.0f)
    };

    static public Vector3[] turn_up_path_high = new Vector3[5]{
    new Vector3(0.0f, -0.7f, 0.0f),
    new Vector3(0.0f, 0.6f, 0.9f),
    new Vector3(0.0f, 3.9f, -0.5f),
    new Vector3(0f, 1.2f, -0.7f),
    new Vector3(0f, -1.11f, -0.3f)
    };

    static public Vector3[] turn_up_path_low = new Vector3[4]{
    new Vector3(0.0f, -0.7f, 0.0f),
    new Vector3(0, -1.6f, -1.5f),
    new Vector3(0, 3.7f, -1.2f),
    new Vector3(0, -1.11f, -0.3f)
    };

    static public Vector3[] turn_up_path_fold = new Vector3[4]{
    new Vector3(0.0f, -0.7f, 0.0f),
    new Vector3(-0.7f, 0.6f, -1.0f),
    new Vector3(0.0f, 3.3f, -0.4f),
    new Vector3(0, -1.11f, -0.3f)
    };

    static public Vector3[] FOLD_PATH = new Vector3[3] {

    new Vector3(0.0f, -0.38f, 0.0f),
    new Vector3(2.2f, 0.96f, 0.0f),
    new Vector3(3.4f, -0.38f, 0.0f)
    };

    //サバオの配置
    static public Vector3[] SABAO_POSITION = new Vector3[6] {

    new Vector3(-2.0f, 0.07f, 0.0f),
    new Vector3(-2.4f, -1.1f, 0.0f),
    new Vector3(-2.4f, -2.5f, 0.0f),
    new Vector3(2.1f, 0.07f, 0.0f),
    new Vector3(2.5f, -1.15f, 0.0f),
    new Vector3(2.4f, -2.5f, 0.0f)
    };

    static public Vector3[] SABAO_SCALE = new Vector3[6] {

    new Vector3(0.6f, 0.6f, 0.6f),
    new Vector3(0.62f, 0.62f, 0.62f),
    new Vector3(0.65f, 0.65f, 0.65f),
    new Vector3(0.6f, 0.6f, 0.6f),
    new Vector3(0.62f, 0.62f, 0.62f),
    new Vector3(0.65f, 0.65f, 0.65f)
    };

    static public Vector3 SABAO_HIT_CENTER_POS = new Vector3(0.0f, -1.2f, 0.0f);

    /// <summary>
    /// Jagged array in which row i holds i + 1 positions, covering layouts for one to five enemies.
    /// </summary>
    static public Vector3[][] ENEMY_POSITION_LIST = new Vector3[5][] {

    new Vector3[1] {
        new Vector3(0.0f,2.0f,0.0f)
    },

    new Vector3[2] {
        new Vector3(-1.2f,2.0f,0.0f),
        new Vector3(1.2f,2.0f,0.0f)
    },
  
    new Vector3[3] {
        new Vector3(-1.5f,2.5f,0.0f),
        new Vector3(1.5f,2.5f,0.0f),
        new Vector3(0.0f,2.0f,0.0f)
    },
 
    new Vector3[4] {
        new Vector3(-0.9f,2.8f,0.0f),
        new Vector3(0.9f,2.8f,0.0f),
        new Vector3(-1.6f,2.0f,0.0f),
        new Vector3(1.6f,2.0f,0.0f)
    },
    
    new Vector3[5] {
        new Vector3(-0.9f,3.1f,0.0f),
        new Vector3(0.9f,3.1f,0.0f),
        new Vector3(-1.8f,2.2f,0.0f),
        new Vector3(1.8f,2.2f,0.0f),
        new Vector3(0.0f,2.0f,0.0f)
    }

    };

    static public Vector3[] ENEMY_SIZE_LIST = new Vector3[2] {

    new Vector3(1.0f,1.0f,1.0f),
    new Vector3(0.5f,0.5f,0.5f)
    };

    static public Vector3[] SABAO_HEAL_ANIME_PATH = new Vector3[6] {

    new Vector3(-1.77f,-3.2f,0.0f),
    new Vector3(-1.11f,-3f,0.0f),
    new Vector3(1.08f,-3f,0.0f),
    new Vector3(1.86f,-3.22f,0.0f),
    new Vector3(1.0f,-3.4f,0.0f),
    new Vector3(-1.35f,-3.3f,0.0f)

    };


    static public Vector3[] ENEMY_HEAL_ANIME_PATH = new Vector3[5] {

    new Vector3(-3f,1.66f,0.0f),
    new Vector3(-0.93f,1.91f,0.0f),
    new Vector3(2.65f,1.75f,0.0f),
    new Vector3(0.0f,1.43f,0.0f),
    new Vector3(-2.2f,1.56f,0.0f)

    };

    public const int NONE = -1;

    /// <summary>
    /// Action codes run contiguously. FOLD, HIGH and LOW are 0 to 2, SKILL1 to SKILL6 are 3 to 8,
    /// SKILL_CONF1 to SKILL_CONF6 are 9 to 14, and RETIRE is 15. So SKILL_CONFn equals SKILLn + 6.
    /// </summary>
    public const int FOLD = 0;
    public const int HIGH = 1;
    public const int LOW = 2;

    public const int SKILL1 = 3;
    public const int SKILL2 = 4;
    public const int SKILL3 = 5;
    public const int SKILL4 = 6;
    public const int SKILL5 = 7;
    public const int SKILL6 = 8;

    public const int SKILL_CONF1 = 9;
    public const int SKILL_CONF2 = 10;
    public const int SKILL_CONF3 = 11;
    public const int SKILL_CONF4 = 12;
    public const int SKILL_CONF5 = 13;
    public const int SKILL_CONF6 = 14;

    //リタイア
    public const int RETIRE = 15;



    public const string CON_HIGH = "HIGH";
    public const string CON_LOW = "LOW";
    public const string CON_FOLD = "FOLD";
    public const string CON_WIN = "WIN";
    public const string CON_LOSE = "LOSE";
    public const string CON_ERR = "ERR";


    public const float BASE_TURN_UP_TIME = 0.8f;

    static Dictionary<string, int> ap;

    public static void Log(string log_text) {
        CommonUtilities.Log(log_text);
    }

    /// <summary>
    /// Concatenates with no separator, so Log(LOG_ANIME, "start") writes "[Anime]start".
    /// </summary>
    public static void Log(string title, string log_text)
    {
        Constants.Log(title + log_text);
    }
    
    public static void EventLog(string log_text)
    {
        CommonUtilities.Log ("EventTest:"+ log_text);

    }
  
    /// <summary>
    /// Any string other than the four listed, including null, returns 0, the same as purple.
    /// </summary>
    public static int ChangeAttrFromStrToInt(string attribute)
    {
        int ans = 0;
        switch (attribute)
        {
            case "purple":
                ans = 0;
                break;
            case "red":
                ans = 1;
                break;
            case "blue":
                ans = 2;
                break;
            case "green":
                ans = 3;
                break;
        }
        return ans;
    }

}
