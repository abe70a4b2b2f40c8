/*
 * Builds and drives the enemy row of a battle from the loaded battle JSON. InitChildren runs
 * first: it creates one enemy prefab per JSON entry, places it and stores its EnemyParameter, and
 * the later methods reach enemies by the 0-based index into enemy_children. A shared "Target"
 * sprite marks the selected enemy, and its renderer's enabled flag is the only record of whether a
 * target is set. Defeated enemies can spawn a drop that later shakes and flies to the treasure
 * box, with iTween completion callbacks chaining each stage. A heal particle plays along a fixed
 * path when enemies heal.
 */
using UnityEngine;
using System.Collections;

public class EnemyParentClass : MonoBehaviour {
    /// <summary>
    /// Filled by InitChildren in JSON order, so index i holds the JSON entry keyed "i+1".
    /// </summary>
    public EnemyParameter[] enemy_children;
    public GameObject target;
    ParticleSystem heal_particle;
    /// <summary>
    /// Set to true when at least one enemy was created with drop == 1; InitChildren never resets it
    /// to false.
    /// </summary>
    public bool dropEndFlag;
    
    public static string[] destroyList = new string[]
    {
        "EnemyBody",
        "EnemyWhite",
        "MeterWhite",
        "MeterGauge",
        "Meter",
        "EnemyAttr"
    };
    
    /// <summary>
    /// Must run before any other method here, since they all use target, heal_particle or
    /// enemy_children, which are set only here.
    /// </summary>
    public void InitChildren()
    {
        target = transform.Find("Target").gameObject;
        // The marker starts hidden; IsTargeted reads this flag as the targeting state.
        target.GetComponent<SpriteRenderer>().enabled = false;
        
        heal_particle = transform.Find("EnemyHealParticle").particleSystem;
        heal_particle.renderer.sortingLayerName = "EnemyLayer";
        
        // The JSON's enemy entries are keyed by the strings "1".."length", so the loop below runs
        // i from 1 and subtracts 1 for every array index.
        int enemyCount = (int)JsonBattleData.json_data["enemy"]["length"];
        enemy_children = new EnemyParameter[enemyCount];
        
        // Chooses the layout by enemy count: with 3 enemies it takes ENEMY_POSITION_LIST[2], and
        // enemy 2 then gets its position [1].
        Vector3[] enemy_positions = Constants.ENEMY_POSITION_LIST[enemyCount-1];
        
        for(int i = 1; i <= enemyCount; i++)
        {
            GameObject enemy_child = null;
            
            // different Enemies
            if((int)JsonBattleData.json_data["enemy"]["character"]["" + i]["whole_image_type"] == 0){
                enemy_child = Instantiate(Resources.Load("Prefab/BossEnemyPrefab")) as GameObject;
            } else {
                enemy_child = Instantiate(Resources.Load("Prefab/EnemyPrefab")) as GameObject;
            }
            
            
            // DropShakeMove and MakeEnemyDrop count on enemies and drops keeping the same 1-based
            // numbering as these names.
            enemy_child.gameObject.name = "Enemy" + i;
            
            //LargeEnemyImage
            Sprite enemy_largeImage = JsonBattleData.large_enemy_image[i-1];
            //SmallEnemyImage
            Sprite enemy_smallImage = JsonBattleData.small_enemy_image[i-1];
            
            //position
            Vector3 enemy_pos = enemy_positions[i-1];
            
            //size
            Vector3 enemy_size = Constants.ENEMY_SIZE_LIST[(int)JsonBattleData.json_data["enemy"]["character"]["" + i]["whole_image_type"]];
            
            int enemy_max_hp = (int)JsonBattleData.json_data["enemy"]["character"]["" + i]["max_hitpoint"];
            int enemy_hp = (int)JsonBattleData.json_data["enemy"]["character"]["" + i]["hitpoint"];
            int enemy_drop = (int)JsonBattleData.json_data["enemy"]["character"]["" + i]["drop"];
            string attrColor = ((string)JsonBattleData.json_data["enemy"]["character"]["" + i]["attribute_color"]);
            
            int enemy_defeat_exp =  (int)JsonBattleData.json_data["enemy"]["character"]["" + i]["defeat_money"];
            
            // Parenting under this object keeps the enemies inside this object's transform
            // hierarchy.
            enemy_child.transform.parent = this.transform;
            enemy_children[i-1] = enemy_child.GetComponent<EnemyParameter>();
            enemy_child.GetComponent<EnemyParameter>().Init(i, enemy_largeImage, enemy_smallImage, enemy_pos, enemy_size, attrColor, enemy_max_hp, enemy_hp, enemy_drop, enemy_defeat_exp);
            
            // Reads drop after Init, so it checks the value that Init stored on the
            // EnemyParameter.
            if(enemy_children[i-1].drop == 1){
                dropEndFlag = true;
            }
        }                         
    }
    
    /// <summary>
    /// Returns a snapshot of current hp values in enemy_children order.
    /// </summary>
    public int[] GetEnemiesHp()
    {
      int[] return_values = new int[enemy_children.Length];
      for(int i =0 ; i < enemy_children.Length ; i++)
        {
            return_values[i] = enemy_children[i].hp;
        }
        return return_values;
    }

    /// <summary>
    /// True when no enemy has hp above zero, so hp of 0 or below counts as dead; an empty enemy
    /// list also returns true.
    /// </summary>
    public bool IsAllEnemyDead()
    {
      for(int i =0 ; i < enemy_children.Length ; i++)
        {
            if(enemy_children[i].hp > 0)
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Moves the shared marker onto enemy id and copies that enemy's gauge sorting order so the
    /// marker draws at the same depth as the gauge.
    /// </summary>
    public void SetTarget(int id)
    {
        target.GetComponent<SpriteRenderer>().enabled = true;
        target.transform.position = enemy_children[id].transform.position;
        target.GetComponent<SpriteRenderer>().sortingOrder =enemy_children[id].gauge.GetComponent<SpriteRenderer>().sortingOrder;
    }
    public void ClearTarget()
    {
        target.GetComponent<SpriteRenderer>().enabled = false;
    }
    
    public bool IsTargeted()
    {
        if(target.GetComponent<SpriteRenderer>().enabled)
        {
            return true;
        }else
        {
            return false;
        }
    }
    
    
    /// <summary>
    /// The drop coroutine is started before the death animation; when the enemy has a drop it first
    /// waits 0.5 s, so the drop appears after the animation has begun.
    /// </summary>
    public void EnemyDeadAnimation(int id)
    {
        this.StartCoroutine(MakeEnemyDrop(id));
        enemy_children[id].IsDeadAnimation();
    }
    
    public void EnemyDeadAnimationForPerfect(int id)
    {
        this.StartCoroutine(MakeEnemyDrop(id));
        enemy_children[id].IsDeadAnimationForPerfect();
    }
    
    /// <summary>
    /// Spawns the drop again without replaying a death animation.
    /// </summary>
    public void RestartMakeDrop(int id)
    {
        this.StartCoroutine(MakeEnemyDrop(id));
    }
    
    /// <summary>
    /// Does nothing unless the enemy's drop is 1; DropShakeMove sets drop to -1, so a later call
    /// after that creates no drop.
    /// </summary>
    IEnumerator MakeEnemyDrop(int id)
    {
        if(enemy_children[id].drop == 1){
            
            yield return new WaitForSeconds(0.5f);
            
            Vector3 drop_pos = enemy_children[id].transform.position;
            GameObject enemy_child_drop = Instantiate(Resources.Load("Prefab/DropPrefab")) as GameObject;

            enemy_child_drop.GetComponent<SpriteRenderer>().sprite = GameObject.Find("GameController").gameObject.GetComponent<SpriteHolder>().drop_holder[Constants.ChangeAttrFromStrToInt(enemy_children[id].attribute)];
            // Named with the 1-based enemy number so DropShakeMove can find it with
            // GameObject.Find.
            enemy_child_drop.gameObject.name = "EnemyDrop" + (id+1);  
            enemy_child_drop.transform.position = drop_pos;
            // Parenting to the enemy makes the drop follow that enemy's transform.
            enemy_child_drop.transform.parent = enemy_children[id].transform;
            enemy_child_drop.renderer.sortingOrder = enemy_children[id].gauge.renderer.sortingOrder;
            
            enemy_child_drop.renderer.enabled = true;
            
            // Drops 0.5 units below the enemy over 0.8 s with a bounce ease.
            iTween.MoveTo( enemy_child_drop, iTween.Hash(
                "y", enemy_children[id].transform.position.y - 0.5f,
                "time", 0.8f,
                "easetype", iTween.EaseType.easeOutBounce
            ));
        }
    }
    
    /// <summary>
    /// For each enemy that still holds a drop, shakes the drop for 0.3 s and then hands it to
    /// DropMoveToTreasureAnime. Every enemy's drop is then set to -1, so each drop is collected
    /// only once.
    /// </summary>
    public void DropShakeMove()
    {
        for(int i=0; i < enemy_children.Length; i++){
            if(enemy_children[i].drop == 1){
                GameObject enemy_child_drop_move = GameObject.Find ("EnemyDrop" + (i+1)).gameObject;
                
                // Sent as a message, so it reaches any component on the drop that has a
                // StartKirakira method.
                enemy_child_drop_move.SendMessage("StartKirakira");
                iTween.ShakePosition(
                    enemy_child_drop_move,
                    iTween.Hash(
                        "x", -0.1f,
                        "y", -0.1f,
                        "time", 0.3,
                        "oncomplete", "DropMoveToTreasureAnime",
                        "oncompleteparams", enemy_child_drop_move,
                        "oncompletetarget", this.gameObject
                    )
                );
            }
            enemy_children[i].drop = -1;
        }
    }
    
    void DestroyEffect(GameObject effect)
    {
        Destroy(effect);
    }
    
    /// <summary>
    /// Runs as the shake's oncomplete with the drop object as its parameter, once per drop.
    /// </summary>
    void DropMoveToTreasureAnime(GameObject drop_move){
        
        GameObject game_controller = GameObject.Find("GameController").gameObject;
        game_controller.SendMessage("OpenTreasureBox");

        // Cancels any tweens still running on the drop so they do not fight the path move below.
        iTween.Stop(drop_move);
        
        Vector3 start_point = drop_move.transform.position;
        
        Vector3 end_pos = new Vector3(HeaderParentClass.tresure_home_pos.x, HeaderParentClass.tresure_home_pos.y, 0);
        
        const int BEZIER_NUM = 1;
        // With BEZIER_NUM at 1 the path has two points: one control point and the end. For a drop
        // at (0,0) the control point is (1,0.5), so the drop arcs up and right before it heads to
        // the treasure position.
        Vector3[] bezierPathParams = new Vector3[BEZIER_NUM+1];   
        
        for( int i = 0; i < BEZIER_NUM; ++i )
        {
            bezierPathParams[i] = new Vector3(start_point.x + 1 + i, start_point.y + 0.5f +( 0.25f*i), 0);
        }
        bezierPathParams[BEZIER_NUM] = end_pos;
        
        iTween.MoveTo( drop_move, iTween.Hash(
            "path", bezierPathParams,
            "time", 0.9f,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", "StopKirakira",
            "oncompletetarget", drop_move
        ));
        
        // The fade and the shrink both start at 0.8 s, just before the 0.9 s move ends, so the
        // drop vanishes as it arrives.
        iTween.ColorTo(drop_move, iTween.Hash(
            "a", 0,
            "time", 0.1f,
            "delay", 0.8f,
            "includechildren", false
        ));
        
        // Its completion calls DropInAnimationEnd on GameController, so that method is called once
        // for each drop.
        iTween.ScaleTo(drop_move, iTween.Hash(
            "x", 0,
            "y", 0,
            "time", 0.3f,
            "delay", 0.8f,
            "includechildren", false,
            "easetype", iTween.EaseType.easeInExpo,
            "oncomplete", "DropInAnimationEnd",
            "oncompletetarget", game_controller
        ));
    }
    
    public void HealParticleAnimeStart(float delay)
    {
        this.StartCoroutine(HealParticleAnime(delay));
    }
    
    /// <summary>
    /// Waits for the delay, plays sound effect 9 and flies the particle along ENEMY_HEAL_ANIME_PATH
    /// from its first point for 1.5 s.
    /// </summary>
    public IEnumerator HealParticleAnime(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject.Find("GameController").GetComponent<GameController>().PlaySE (9);
        // Resets the order to 0 because SortingOrderChange left it at 100 on the previous run.
        heal_particle.renderer.sortingOrder = 0;
        heal_particle.transform.position = Constants.ENEMY_HEAL_ANIME_PATH[0];
        heal_particle.Play();
        
        iTween.MoveTo( heal_particle.gameObject, iTween.Hash(
            "path", Constants.ENEMY_HEAL_ANIME_PATH,
            "time", 1.5f,
            "easetype", iTween.EaseType.easeInQuad,
            "oncomplete", "HealParticleAnimeEnd",
            "oncompletetarget", this.gameObject
        ));
        
        // Used as a 1.2 s timer: its completion raises the sorting order for the last 0.3 s of the
        // 1.5 s path.
        iTween.ScaleTo( heal_particle.gameObject, iTween.Hash(
                    "x", 1.0f,
                    "time", 1.2f,
                    "oncomplete", "SortingOrderChange",
                    "oncompletetarget", this.gameObject
                    
                ));
                
    }
    
    void SortingOrderChange()
    {
        heal_particle.renderer.sortingOrder = 100;
    }
    
    void HealParticleAnimeEnd()
    {
        heal_particle.Stop();
    }
}
