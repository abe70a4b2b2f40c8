/*
 * Runs the battle rules of a HIGH/LOW card game directly on the shared JsonBattleData.json_data
 * tree. It judges card picks, applies team attacks, skill attacks, enemy attacks and heals, pays
 * rewards for kills and shuffles the deck. Because every method reads and writes that tree,
 * results depend on the order of calls within a turn. Action methods return an AnimationParameter
 * whose status marks the kind of action (0 team attack, 1 enemy attack, 2 team heal, 3 enemy heal,
 * 4 skill attack, 5 skill heal, -1 no target). Slots are 1-based number strings, while
 * AnimationParameter targets are 0-based.
 */
using UnityEngine;
using LitJson;
using System.Globalization;

/// <summary>
/// ゲームの進行制御
/// </summary>
public class Controller : MonoBehaviour {

	/// <summary>
	/// Shared across calls: when true, Judgement may swap a later card in as in a perfect battle,
	/// and every WIN clears it back to false.
	/// </summary>
	public static bool isContinueAfter = false;


    /// <summary>
    /// HIGH/LOW選択の勝敗判定
    /// </summary>
    /// <returns>WIN, LOSE or ERR</returns>
	public static string Judgement( string select, int currentNum ) {


        // currentNum is 1-based, so the face-up card sits at index currentNum - 1 and the card
        // being guessed sits at index currentNum.
        int maxCardNum = JsonBattleData.json_data[ "card" ][ "card_number" ].Count;

        // The deck is copied before any swap so that the swap below can write both positions from
        // original values, without the first write destroying the second value.
        int[] numberOrderBackup = new int[ maxCardNum ];
        for( int i = 0 ; i < maxCardNum ; i++ ) {
            numberOrderBackup[i] = ( int )JsonBattleData.json_data[ "card" ][ "card_number" ][i];
        }

        int num = ( int )JsonBattleData.json_data[ "card" ][ "card_number" ][ currentNum - 1 ];
        // matchNum stays 1 until some later card satisfies the pick; the comparisons are strict,
        // so an equal card never satisfies HIGH or LOW.
        int matchNum = 1;

        // Scans forward from the next card and stops at the first card that satisfies the pick.
        // Example: deck 5,3,9 with currentNum 1 and HIGH: 3 fails, then 9 passes at i 2, so
        // matchNum becomes 0 without an immediate WIN.
        for( int i = currentNum ; i < maxCardNum && matchNum == 1 ; i++ ) {

            if( select == "HIGH" ) {
                if( num < ( int )JsonBattleData.json_data[ "card" ][ "card_number" ][ i ] ) {
                    matchNum = 0;
                }
            }

            if( select == "LOW" ) {
                if( num > ( int )JsonBattleData.json_data[ "card" ][ "card_number" ][ i ] ) {
                    matchNum = 0;
                }
            }

            // Only a hit on the very next card wins outright; a hit further on just ends the scan.
            if( matchNum == 0 && i == currentNum ) {
                /// 次のカードが条件を満たしたので
                /// 後のカード順番入れ替えに行くことなくWIN
                isContinueAfter = false;
                return "WIN";
            }

        }

        // 連続PERFECT＆3連続PERFECT
        if( ( int )JsonBattleData.json_data[ "battle" ][ "is_perfect" ] == 1
                || ( ( int )JsonBattleData.json_data[ "battle" ][ "is_3card_perfect" ] == 1 && currentNum <= 3 )
                || isContinueAfter ) {
            
            // In perfect mode, in 3-card perfect mode on the first three cards, or with
            // isContinueAfter set, the first later card that satisfies the pick is swapped into
            // the next position and the pick wins. In the example the deck becomes 5,9,3.
            for( int i = currentNum + 1 ; i < maxCardNum ; i++ ) {

                if( ( select == "HIGH" && num < ( int )JsonBattleData.json_data[ "card" ][ "card_number" ][ i ] )
                    || ( select == "LOW" && num > ( int )JsonBattleData.json_data[ "card" ][ "card_number" ][ i ] ) ) {

                    JsonBattleData.json_data[ "card" ][ "card_number" ][ currentNum ] = numberOrderBackup[ i ];
                    JsonBattleData.json_data[ "card" ][ "card_number" ][ i ] = numberOrderBackup[ currentNum ];
                    isContinueAfter = false;

                    return "WIN";
                }
            }
        }
        
        // ERR means no later card could satisfy the pick, which includes currentNum being the last
        // card. LOSE means such a card existed but was not next and no swap was allowed.
        if( matchNum == 1 ) {
            return "ERR";
        }

        return "LOSE";

	}


    /// <summary>
    /// For each team slot whose skill passes SkillPtnChk, sets skill_limit to card_select_count
    /// minus (default_skill_level - 1): a count of 5 at level 3 gives 3. A card_select_count of -1
    /// gives 0, and skill_limit is indexed from 0 while slots start at 1.
    /// </summary>
    public static void SkillLevelSub() {

        for( int i = 1 ; i <= JsonBattleData.teamLength ; i++ ) {
            if( SkillPtnChk( i ) ) {
                if( ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + i ][ "data_default_skill" ][ "card_select_count" ] != -1 ) {
                    int checkSelectCount = ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + i ][ "data_default_skill" ][ "card_select_count" ];
                    int defaultLevel = ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + i ][ "data_default_skill" ][ "default_skill_level" ];
                    JsonBattleData.json_data[ "battle" ][ "skill_limit" ][ i - 1 ] = checkSelectCount - ( defaultLevel - 1 );
                } else {
                    JsonBattleData.json_data[ "battle" ][ "skill_limit" ][ i - 1 ] = 0;
                }
            }
        }
    }


    /// <summary>
    /// True only when the slot has a skill, its motion_timing, motion_limit_type and
    /// motion_limit_count are all 1, and its target is 0, 4 or 5.
    /// </summary>
    public static bool SkillPtnChk( int sabao ) {
        string jsonSkillCheck = JsonMapper.ToJson( JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ] );

        // A skill stored as the JSON string "null" serializes to a quoted null and counts as no
        // skill.
        if( jsonSkillCheck == "\"null\"" ) {
            return false;
        }

        if( (int)JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "motion_timing" ] == 1
        &&  (int)JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "motion_limit_type" ] == 1 
        &&  (int)JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "motion_limit_count" ] == 1
        ) {
            if( ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "target" ] == 0
            || ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "target" ] == 4
            || ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "target" ] == 5
            ) {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Returns 1 for target 4 or 5 and 2 for any other target value; it reads target directly,
    /// without the null-skill check that SkillPtnChk makes.
    /// </summary>
    public static int SklKindChk( int sabao ) {
        if( ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "target" ] == 4
        ||  ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "target" ] == 5) {
            return 1;
        }

        return 2;


    }

    // 単体の攻撃参加
	public static int[] ASearch( string current_color ) {

        // Collects the 1-based team slots whose color matches current_color or is purple, packed
        // from the front. For pink no slot joins, and an empty array results.
        int[] attackTable = new int[ JsonBattleData.teamLength ];

        int index = 0;

        if( current_color != "pink" ) {
            for( int i = 1 ; i <= attackTable.Length ; i++ ) {
                if( ( string )JsonBattleData.json_data[ "team" ][ "character" ][ "" + i ][ "attribute_color" ] == current_color
                ||  ( string )JsonBattleData.json_data[ "team" ][ "character" ][ "" + i ][ "attribute_color" ] == "purple" ) {
                    attackTable[ index ] = i;
                    index++;
                }
            }
        }

        // Trims the array to the number of matches. Since matches were packed from index 0, every
        // nonzero entry lies below index.
        int[] attackTable2 = new int[ index ];

        for( int i = 0 ; i < attackTable.Length ; i++ ) {
            if ( attackTable[ i ] != 0 ) {
                attackTable2[ i ] = attackTable[ i ];
            }
        }

        string log = "攻撃参加Sabao:";
        for( int i = 0 ; i < attackTable2.Length ; i++ ) {
            log = log + attackTable2[ i ] + ",";
        }
        
        Constants.Log( "[Controller]", log );

        return attackTable2;
	}

    /// <summary>
    /// Applies one team attack: each slot in attackTBL hits the locked-on enemy in turn, with
    /// damage from TAttackPT taken off that enemy's hitpoint in json_data. When the target dies and
    /// other enemies live, later attackers switch to the lowest-numbered live enemy, and
    /// GameController.enemy_lock_on follows.
    /// </summary>
    public static AnimationParameter TSearch( int[] attackTBL , int combo , int E_LOCKON ) {

        AnimationParameter aParam = new AnimationParameter( attackTBL.Length );
        aParam.status = 0; //通常攻撃
        
        aParam.combo = combo;
        aParam.member = attackTBL;

        int atkPt = 0;
        int baseAtkPt = 0;
        int liveEnemyCount = -1;

        int getMedal = 0;
        bool redMedalEffect = false;

        // If the target was already dead before the attack, a new target is chosen first. With no
        // live enemy, status -1 tells the caller that nothing was attacked.
        if( Controller.IsEnemyDead( E_LOCKON ) ) {
            liveEnemyCount = Controller.CountLiveEnemy();
            
            if( liveEnemyCount != 0 ) {
                int[ ] searchLiveEnemy = Controller.LiveEnemyIndex();//生きている敵の索引
                E_LOCKON = searchLiveEnemy[ 0 ];
                GameController.enemy_lock_on = searchLiveEnemy[ 0 ];
            } else {
                aParam.status = -1;
                return aParam;
            }
        }



        // Each attacker fills the entry at its own index in atkPt, target and isDead.
        for( int i = 0 ; i < attackTBL.Length ; i++ ) {//攻撃参加サバオ(Multi)

            baseAtkPt = ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" +attackTBL[ i ] ][ "attack" ];
            atkPt = TAttackPT( attackTBL[ i ], E_LOCKON, baseAtkPt, combo );
            aParam.atkPt[ i ] =  atkPt;

            int hpTemp = ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + E_LOCKON ][ "hitpoint" ];
            aParam.target[ i ] =  E_LOCKON - 1;//敵番号0インデックスへ
            
            int beforeHP = hpTemp;
            hpTemp -= atkPt;
            
            JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + E_LOCKON ][ "hitpoint" ] = hpTemp;

            Constants.Log("Sabao" + aParam.member[ i ] + "の攻撃:基本攻撃力" + baseAtkPt + "/今回の攻撃力" + atkPt +
                          "_Enemy"+ E_LOCKON +"HP:攻撃前" + beforeHP + "/攻撃後" + hpTemp );

            aParam.isDead[ i ] =  0;
            
            // A kill with enemies remaining records the death, pays rewards through
            // EnemyDeadItemDrop and moves the lock-on before the next attacker.
            if( Controller.IsEnemyDead( E_LOCKON ) ) {
                liveEnemyCount = Controller.CountLiveEnemy();
                
                if( liveEnemyCount != 0 ) {
                    aParam.isDead[ i ] =  1;
                    // medal is set to the money total after the drop, not to the amount gained,
                    // and only when that total changed.
                    getMedal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                    
                    Controller.EnemyDeadItemDrop( E_LOCKON );
                    
                    if( getMedal != ( int )JsonBattleData.json_data[ "battle" ][ "money" ] ) {
                        aParam.medal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                    }
                    
                    int[] searchLiveEnemy = Controller.LiveEnemyIndex();//生きている敵の索引
                    E_LOCKON = searchLiveEnemy[ 0 ];
                    GameController.enemy_lock_on = searchLiveEnemy[ 0 ];
                } else {
                    // When no enemy remains, the dead target stays locked on, so later attackers
                    // in this loop hit it again; redMedalEffect lets only the first killing blow
                    // record the death and pay rewards.
                    if( !redMedalEffect ) {
                        aParam.isDead[ i ] =  1;
                        getMedal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                        
                        Controller.EnemyDeadItemDrop( E_LOCKON );
                        
                        if( getMedal != ( int )JsonBattleData.json_data[ "battle" ][ "money" ] ) {
                            aParam.medal =  ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                        }
                        redMedalEffect = true;
                    }
                }
            }
        }
        return aParam;
    }



    // 単体攻撃力算出
    private static int TAttackPT( int sabao, int enemy, int atkPt, int combo ) {
        // Example with a neutral color multiplier of 1: attack 100, combo 3 with attack_effect 1.5
        // and defense 20 give 150 - 20 = 130. The per-hit value 130 / 3 = 43.3 rounds to 43, so
        // the total is 129.
        double baseAtkPt = 0;
        double calcAtkPt = 0;

        //基本攻撃力 * 属性補正値 = 補正後攻撃力
        baseAtkPt = atkPt * ChkAtrEffect( ( string )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "attribute_color" ],
                                         ( string )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "attribute_color" ] );

        //補正後攻撃力 * 連撃倍率 - 防御力(均等割り) = 物理攻撃力
        double calcTmpAtkPt = 0;
        int calcInt = 0;
        if( combo > 0 ) {
            
            // The combo table is keyed by the combo number as a string. attack_effect may be an
            // int, a double or text; text is parsed with the invariant culture, and if it parses
            // as neither, the damage stays unscaled.
            switch( JsonBattleData.json_data[ "combo" ][ "" + combo ][ "attack_effect" ].GetJsonType() ) {
            case JsonType.Int:
                baseAtkPt = baseAtkPt * ( int )JsonBattleData.json_data[ "combo" ][ "" + combo ][ "attack_effect" ];
                break;
            case JsonType.Double:
                baseAtkPt = baseAtkPt * (double)JsonBattleData.json_data[ "combo" ][ "" + combo ][ "attack_effect" ];
                break;
            default:
                if( double.TryParse( JsonBattleData.json_data[ "combo" ][ "" + combo ][ "attack_effect" ].ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out calcTmpAtkPt ) ) {
                    baseAtkPt = baseAtkPt * calcTmpAtkPt;
                } else if( int.TryParse( JsonBattleData.json_data[ "combo" ][ "" + combo ][ "attack_effect" ].ToString(), out calcInt ) ) {
                    baseAtkPt = baseAtkPt * calcInt;
                }
                break;
            }
            
            // Defense is subtracted once from the combo total. A result of zero or less becomes
            // combo, which is 1 per hit.
            baseAtkPt -= ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "defense" ];
            if( baseAtkPt <= 0 ) {
                baseAtkPt = combo;
            }
            

            // Rounding the per-hit value and multiplying back keeps the total an exact multiple of
            // combo, so each hit carries the same amount.
            calcAtkPt = baseAtkPt / combo;
            calcAtkPt = Mathf.Round( ( float )calcAtkPt ); 
            baseAtkPt = calcAtkPt * combo;

        } else {
            // Without a combo, damage is attack times the color multiplier minus defense, and at
            // least 1.
            baseAtkPt = baseAtkPt - (int)JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "defense" ];
            if( baseAtkPt <= 0 ) {
                baseAtkPt = 1;
            }
        }
        
        int atkPtInt = Mathf.RoundToInt( ( float )baseAtkPt );
        
        return atkPtInt;
        
    }



    /// <summary>
    /// Applies a skill attack from one slot. It resets the slot's card_select_count, takes the
    /// absolute value of the skill effect, and damages either the locked-on enemy (target 4) or
    /// every live enemy. Every hit carries the skill's base_attribute.
    /// </summary>
    public static AnimationParameter SklTSearch( int sabao, int eLive, int E_LOCKON ) {
        //AttackStackのリセット//
        JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "card_select_count" ] = 0;

        AnimationParameter aParam = new AnimationParameter( 1 );
        aParam.status = 4;
        
        aParam.member[ 0 ] = sabao;
        int effect = ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "effect" ];
        
        int atkPt = 0;
        int getMedal = 0;
        bool redMedalEffect = false;
        
        if( effect < 0 ) {
            effect *= -1;
        }
        
        // A dead lock-on is replaced by the first live enemy. eLive is refreshed only in this
        // case; otherwise the caller's value is used.
        if( Controller.IsEnemyDead( E_LOCKON ) ) {
            eLive = Controller.CountLiveEnemy();
            if( eLive != 0 ) {
                int[ ] searchLiveEnemy = Controller.LiveEnemyIndex();//生きている敵の索引
                E_LOCKON = searchLiveEnemy[ 0 ];
                GameController.enemy_lock_on = searchLiveEnemy[ 0 ];
            }
            
        }

        int atAtr = ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "base_attribute" ];

        /// スキルの対象が一体
        if( ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "target" ] == 4 ) {
            
            atkPt = SklAttackPT( sabao, E_LOCKON, effect );

            int hpTemp = ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + E_LOCKON ][ "hitpoint" ];
            hpTemp -= atkPt;
            JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + E_LOCKON ][ "hitpoint" ] = hpTemp;

            aParam.target[ 0 ] =  E_LOCKON - 1;//enemyIndexCnt
            aParam.atkPt[ 0 ] =  atkPt;
            aParam.atkAtr[ 0 ] =  atAtr;

            aParam.isDead[ 0 ] =  0;
            
            if( Controller.IsEnemyDead( E_LOCKON ) ) {
                int liveEnemyCount = Controller.CountLiveEnemy();
                
                if( liveEnemyCount != 0 ) {
                    aParam.isDead[ 0 ] =  1;
                    
                    getMedal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                    Controller.EnemyDeadItemDrop( E_LOCKON );
                    if( getMedal != ( int )JsonBattleData.json_data[ "battle" ][ "money" ] ) {
                        aParam.medal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                    }
                    
                    int[] searchLiveEnemy = Controller.LiveEnemyIndex();//生きている敵の索引
                    // Only the shared lock-on moves here; the local target is not used again in
                    // this branch.
                    GameController.enemy_lock_on = searchLiveEnemy[ 0 ];
                    
                } else {
                    if( !redMedalEffect ) {
                        
                        aParam.isDead[ 0 ] =  1;
                        
                        getMedal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                        
                        Controller.EnemyDeadItemDrop( E_LOCKON );
                        
                        if( getMedal != ( int )JsonBattleData.json_data[ "battle" ][ "money" ] ) {
                            aParam.medal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                        }
                        redMedalEffect = true;
                    }
                }
            }
            
        } else {//敵全体or味方対象
            
            // Any other target replaces the single-entry result with one entry per live enemy. The
            // first eLive entries of LiveEnemyIndex are hit in ascending slot order.
            aParam = new AnimationParameter( eLive );
            aParam.status = 4;

            int[] searchLiveEnemy = Controller.LiveEnemyIndex();//生きている敵の索引
            
            for( int j = 0 ; j < eLive ; j++) {
                
                aParam.member[ j ] =  sabao;
                
                atkPt = SklAttackPT( sabao, searchLiveEnemy[ j ], effect );

                int hpTemp = ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ j ] ][ "hitpoint" ];
                hpTemp -= atkPt;
                JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ j ] ][ "hitpoint" ] = hpTemp;

                aParam.target[ j ] =  searchLiveEnemy[ j ] - 1;//enemyIndexCnt
                aParam.atkPt[ j ] =  atkPt;
                aParam.atkAtr[ j ] =  atAtr;

                aParam.isDead[ j ] =  0;
                
                if( Controller.IsEnemyDead( searchLiveEnemy[ j ] ) ) {
                    int liveEnemyCount = Controller.CountLiveEnemy();
                    
                    if( liveEnemyCount > 0 ) {
                        aParam.isDead[ j ] =  1;
                        getMedal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                        
                        Controller.EnemyDeadItemDrop( searchLiveEnemy[ j ] );
                        
                        if( getMedal != ( int )JsonBattleData.json_data[ "battle" ][ "money" ] ) {
                            aParam.medal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                        }
                        
                        int[] searchLiveEnemy2 = Controller.LiveEnemyIndex();//生きている敵の索引
                        GameController.enemy_lock_on = searchLiveEnemy2[ 0 ];
                        
                    } else {
                        // Once no enemy remains, redMedalEffect lets only the first kill in this
                        // loop pay rewards.
                        if( !redMedalEffect ) {
                            aParam.isDead[ j ] =  1;
                            getMedal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                            
                            Controller.EnemyDeadItemDrop( searchLiveEnemy[ j ] );
                            
                            if( getMedal != ( int )JsonBattleData.json_data[ "battle" ][ "money" ] ) {
                                aParam.medal = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
                            }
                            redMedalEffect = true;
                        }
                    }
                }
            }
        }
        
        // Skill results carry combo -1, whichever branch ran.
        aParam.combo = -1;
        return aParam;
        
    }



    // スキル攻撃力算出
    private static int SklAttackPT( int sabao, int enemy, int atkPt ) {
        double sklAtkPT = 0;
        double calcAtkPt = 0;
        
        // An effect of 0 gives random damage from 1 to 1999, because the int overload of
        // Random.Range excludes its upper bound.
        if( atkPt == 0 ) {
            sklAtkPT = UnityEngine.Random.Range( 1, 2000 );
        } else if( atkPt == 9999 || atkPt == 99999 ) {
            sklAtkPT = atkPt;
        } else {
            // effect_type 1 deals a percentage of the target's max_hitpoint and ignores defense: a
            // max of 5000 with effect 20 gives 1000.
            if( ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "data_default_skill" ][ "effect_type" ] == 1 ) {
                
                float maxHp = ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "max_hitpoint" ];
                sklAtkPT = Mathf.RoundToInt( maxHp * ( atkPt / 100f ) );
                
            } else {
                //スキルダメージ*属性
                sklAtkPT = atkPt * ChkAtrEffect( ( string )JsonBattleData.json_data[ "team" ][ "character" ][ "" + sabao ][ "attribute_color" ],
                                                ( string )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "attribute_color" ] );
                
                // Other skills subtract defense after the color multiplier, with a floor of 1.
                sklAtkPT -= ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "defense" ];
                if( sklAtkPT <= 0 ) {
                    sklAtkPT = 1;
                }
            }
        }

        int atkPtInt = Mathf.RoundToInt( ( float )sklAtkPT );

        return atkPtInt;
    }

    
    // 敵への属性効果係数
    public static double ChkAtrEffect( string sabao_color, string enemy_color ) {

        // Red beats green, blue beats red and green beats blue. The winning side gets
        // attribute_powerup read as a percent, so 150 gives 1.5.
        if( ( sabao_color == "red" && enemy_color == "green" )
        ||  ( sabao_color == "blue" && enemy_color == "red" )
        ||  ( sabao_color == "green" && enemy_color == "blue" )
        ) {
            float powerup  = (int)JsonBattleData.json_data[ "battle" ][ "attribute_powerup" ];
            return ( powerup / 100 );
        }
        
        // The reverse pairings use attribute_powerdown as a percent in the same way.
        if( ( sabao_color == "red" && enemy_color == "blue" )
        ||  ( sabao_color == "blue" && enemy_color == "green" )
        ||  ( sabao_color == "green" && enemy_color == "red" )
        ) {
            float powerdown = (int)JsonBattleData.json_data[ "battle" ][ "attribute_powerdown" ];
            return ( powerdown / 100 );
        }

        // Same colors and every other pairing, including purple or pink, keep a multiplier of 1.
        return 1;
        
    }

    /// <summary>
    /// Applies the enemy side's attack with status 1. The summed attack of every living enemy is
    /// taken off the team's shared total_hitpoint, multiplied by combo when combo is positive.
    /// </summary>
    public static AnimationParameter ESearch( int currentNum ,int combo ) {
        AnimationParameter aParam = new AnimationParameter( 1 );
        aParam.status = 1;
        
        aParam.combo = combo;
        
        int enemyAtk = 0;
        for( int i = 1 ; i <= JsonBattleData.enemyLength ; i++ ) {
            if( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + i ][ "hitpoint" ] > 0 ) {
                enemyAtk += ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + i ][ "attack" ];
            }
        }
        
        if( combo > 0 ) {
            int totalHp = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ];
            totalHp -= enemyAtk * combo;
            JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] = totalHp;
            // atkPt[0] records the full damage even when the hitpoint is then clamped to 0.
            // Example: live enemies with attack 30 and 50 at combo 2 deal 160.
            aParam.atkPt[ 0 ] =  enemyAtk * combo;
            
        } else {
            int totalHp = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ];
            totalHp -= enemyAtk;
            JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] = totalHp;
            aParam.atkPt[ 0 ] =  enemyAtk;
        }
        
        
        if( ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] < 0) {
            JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] = 0;
        }
        
        return aParam;
    }



    //回復
    private static double ComboHealPt( int combo ) {
        // Returns total_heal scaled by the combo's heal_effect when combo is positive, or
        // total_heal unchanged otherwise. A heal_effect that parses as neither number leaves the
        // result at 0.
        double returnHeal = 0;
        
        double tmpHeal = 0;
        int calcInt = 0;
        
        if( combo > 0 ) {
            
            switch( JsonBattleData.json_data[ "combo" ][ "" + combo ][ "heal_effect" ].GetJsonType() ) {
            case JsonType.Int:
                returnHeal = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_heal" ] * ( int )JsonBattleData.json_data[ "combo" ][ "" + combo ][ "heal_effect" ];
                break;
            case JsonType.Double:
                returnHeal = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_heal" ] * ( double )JsonBattleData.json_data[ "combo" ][ "" + combo ][ "heal_effect" ];
                break;
            default:

                if( double.TryParse( JsonBattleData.json_data[ "combo" ][ "" + combo ][ "heal_effect" ].ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpHeal ) ) {
                    returnHeal = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_heal" ] * tmpHeal;
                } else if( int.TryParse( JsonBattleData.json_data[ "combo" ][ "" + combo ][ "heal_effect" ].ToString(), out calcInt ) ) {
                    returnHeal = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_heal" ] * calcInt;
                }
                break;
            }
            
        } else {
            return ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_heal" ];
        }
        return returnHeal;
    }
    
    /// <summary>
    /// Heals the team's shared hitpoint by the floored combo heal, capped at max_total_hitpoint,
    /// with status 2.
    /// </summary>
    public static AnimationParameter MyHealPt( int combo ) {
        
        AnimationParameter aParam = new AnimationParameter( 1 );
        aParam.status = 2;
        aParam.combo = combo;
        
        int heal = Mathf.FloorToInt( ( float )ComboHealPt( combo ) );
        
        //回復量の記録
        int tmpHeal = heal;
        int beforeHP = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ];
        
        heal += ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ];
        JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] = heal;
        JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] = ( ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] > ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ]
                                                                              ? ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ]  
                                                                              : ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] );
        
        // healHp reports the amount actually gained: at HP 900 of 1000, a heal of 250 caps at 1000
        // and records 100.
        aParam.healHp[ 0 ] =  ( ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] == ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ] ? ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ] - beforeHP : tmpHeal );
        
        return aParam;
    }
    
    /// <summary>
    /// Heals the team from one slot's skill with status 5 after resetting that slot's
    /// card_select_count. effect_type 0 heals effect points; any other effect_type heals effect
    /// percent of max_total_hitpoint, truncated, so 15 of 2000 gives 300.
    /// </summary>
    public static AnimationParameter SkillHealPt( int no ) {
        JsonBattleData.json_data[ "team" ][ "character" ][ "" + no ][ "card_select_count" ] = 0;
        
        AnimationParameter aParam = new AnimationParameter( 1 );
        aParam.status = 5;
        
        aParam.member[ 0 ] = no;
        
        int heal = ( ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + no ][ "data_default_skill" ][ "effect_type" ] == 0
                   ? ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + no ][ "data_default_skill" ][ "effect" ]
                   : ( int )( ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ]*( ( int )JsonBattleData.json_data[ "team" ][ "character" ][ "" + no ][ "data_default_skill" ][ "effect" ] / 100f ) ) );
        
        //回復量の記録
        int tmpHeal = heal;
        int beforeHP = ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ];
        
        heal += ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ];
        JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] = heal;
        // Capping at the maximum and reporting healHp work as in MyHealPt.
        JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] = ( ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] > ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ] ? ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ]  : ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] );
        
        aParam.healHp[ 0 ] =  ( ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] == ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ] ? ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "max_total_hitpoint" ] - beforeHP : tmpHeal );
        return aParam;
    }



    
    /// <summary>
    /// Heals every live enemy with status 3 by splitting the combo heal evenly and flooring the
    /// share: 100 over 3 enemies gives 33 each.
    /// </summary>
    public static AnimationParameter EHealPt( int combo ) {
        
        int[] searchLiveEnemy = Controller.LiveEnemyIndex();//生きている敵の索引
        
        AnimationParameter aParam = new AnimationParameter( searchLiveEnemy.Length );
        aParam.status = 3;
        aParam.combo = 0;
        
        
        // This second LiveEnemyIndex call yields a separate array, which is converted in place to
        // 0-based targets.
        aParam.target = LiveEnemyIndex() ;
        int index = 0 ;
        foreach( int i in aParam.target ) {
            aParam.target[ index ] =  i - 1 ;
            index ++ ;
        }
        
        int heal = UnityEngine.Mathf.FloorToInt( ( float )( ComboHealPt( combo ) / searchLiveEnemy.Length ) );
        for( int i = 0 ; i < searchLiveEnemy.Length ; i++ ) {
            int tmpHeal = heal;
            int beforeHP = ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "hitpoint" ];
            int healedHP = tmpHeal + ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "hitpoint" ];
            
            JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "hitpoint" ] = healedHP;
            // Each enemy is capped at its own max_hitpoint, and healHp records the real gain.
            JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "hitpoint" ] = ( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "hitpoint" ] >  ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "max_hitpoint" ] ? ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "max_hitpoint" ] : ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "hitpoint" ] );
            
            aParam.healHp[ i ] =  ( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "hitpoint" ] == ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "max_hitpoint" ] ? ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + searchLiveEnemy[ i ] ][ "max_hitpoint" ] - beforeHP : tmpHeal );
        }
        
        return aParam;
    }



    //敵の数カウント
    public static int CountLiveEnemy() {
        // Counts enemies with hitpoint above 0. A count of 0 also sets GameController.clear_flag,
        // so any survivor check can raise it as a side effect.
        int cnt = 0;
        
        for( int i = 1 ; i <= JsonBattleData.enemyLength ; i++ ) {
            if( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + i ][ "hitpoint" ] > 0 ) {
                cnt++;
            }
        }

        if( cnt == 0 ) {
            GameController.clear_flag = true;
        }

        return cnt;
    }

    //敵のHP > 0 の索引
    public static int[] LiveEnemyIndex() {
        // Returns the 1-based slots of live enemies in ascending order, sized to the live count.
        // The result is empty when none live, so callers index [0] only after confirming a
        // survivor.
        int cnt = 0;
        int n = JsonBattleData.enemyLength;
        
        int[] enemies = new int[ n ];

        for( int i = 1 ; i <= n; i++ ) {
            if( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + i ][ "hitpoint" ] > 0 ) {
                enemies[ cnt ] = i;
                cnt++;
            }
        }

        int[] liveEnemies = new int[ cnt ];
        for( int i = 0 ; i < cnt; i++ ) {
            liveEnemies[ i ] = enemies[ i ];
        }

        return liveEnemies;
    }



    //敵が死んだか判定
    public static bool IsEnemyDead( int enemy ) {
        // A hitpoint at or below 0 is reset to 0, and GameController.enemy_end_next is set on
        // every such call, so checking an already dead enemy repeats both.
        if( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "hitpoint" ] <= 0 ) {
            JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "hitpoint" ] = 0;
            GameController.enemy_end_next = true;
            return true;
        }
        return false;
    }

    //撃破情報更新
    public static void EnemyDeadItemDrop( int enemy ) {

        // Adds one to treasure_count when the enemy's drop flag is 1, then adds its defeat_money
        // and defeat_exp to the battle totals. Each call adds them again.
        if( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "drop" ] == 1 ) {
            int CNT = ( int )JsonBattleData.json_data[ "battle" ][ "treasure_count" ];
            JsonBattleData.json_data[ "battle" ][ "treasure_count" ] = ( CNT + 1 );
        }

        int tmp = ( int )JsonBattleData.json_data[ "battle" ][ "money" ];
        int dtmp = ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "defeat_money" ];
        JsonBattleData.json_data[ "battle" ][ "money" ] = ( tmp + dtmp );

        tmp = ( int )JsonBattleData.json_data[ "battle" ][ "exp" ];
        dtmp = ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + enemy ][ "defeat_exp" ];
        JsonBattleData.json_data[ "battle" ][ "exp" ] = ( tmp + dtmp );

        Constants.Log( "Enemy" + enemy +"is dead...AllDropCount:" + JsonBattleData.json_data[ "battle" ][ "treasure_count" ] +
                       "/Money:" + JsonBattleData.json_data[ "battle" ][ "money" ] + "/Exp:" + JsonBattleData.json_data[ "battle" ][ "exp" ] );
    }


    //戦闘結果判定
    public static bool IsBattleClear() {
        // True when no enemy has hitpoint above 0, including when there are no enemies.
        for( int i = 1 ; i <= JsonBattleData.enemyLength ; i++ ) {
            if( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + i ][ "hitpoint" ] > 0 ) {
                return false;
            }
        }
        return true;
    }

    public static bool IsBattleEnd() {

        // The battle ends when the team's hitpoint is 0 or below, or when every enemy is down.
        if( ( int )JsonBattleData.json_data[ "team" ][ "status" ][ "total_hitpoint" ] <= 0 ) {
            return true;
        }

        for( int i = 1 ; i <= JsonBattleData.enemyLength ; i++ ) {
            if( ( int )JsonBattleData.json_data[ "enemy" ][ "character" ][ "" + i ][ "hitpoint" ] > 0 ) {
                return false;
            }
        }
        return true;
    }


    // 13枚シャッフル
    public static bool CardShuffle() {
        // シャッフル順にカードを並び替えていく
        bool isChanged = false;
        // Fisher-Yates over the first 13 positions: Random.Range(i, 13) picks from i to 12.
        // Numbers and attributes use separate swap indices, so a card number does not keep its
        // attribute.
        for( int i = 0 ; i < 13 ; i++ ) {
            
            // カードの交換
            int num = (int)JsonBattleData.json_data["card"]["card_number"][i];
            
            int swapIndex = Random.Range( i, 13 );
            JsonBattleData.json_data[ "card" ][ "card_number" ][ i ] = (int)JsonBattleData.json_data[ "card" ][ "card_number" ][ swapIndex ];
            JsonBattleData.json_data[ "card" ][ "card_number" ][ swapIndex ] = num;
            
            // 属性カードの交換
            string attr = ( string )JsonBattleData.json_data[ "card" ][ "card_attribute" ][ i ];
            
            int swapIndex2 = Random.Range( i, 13 );
            JsonBattleData.json_data[ "card" ][ "card_attribute" ][ i ] = ( string )JsonBattleData.json_data[ "card" ][ "card_attribute" ][ swapIndex2 ];
            JsonBattleData.json_data["card"]["card_attribute"][swapIndex2] = attr;
            
            // The loop always reaches i 12, so the method returns true.
            if( i == 12 ) {
                isChanged = true;
            }
        }
        return isChanged;
    }


    public static void CardShuffle( int current_number ) {
        // Returns without shuffling when the loaded scene index is 1.
        if( Application.loadedLevel == 1 ) {//FalseTest様
            return;
        }
        // シャッフル順にカードを並び替えていく
        for( int i = current_number ; i < 13 ; i++ ) {
            
            // カードの交換
            int num = (int)JsonBattleData.json_data["card"]["card_number"][i];
            
            // Only positions from current_number to 12 are reshuffled; earlier cards keep their
            // order, and a current_number of 13 or more leaves the deck unchanged.
            int swapIndex = Random.Range( i, 13 );
            JsonBattleData.json_data[ "card" ][ "card_number" ][ i ] = (int)JsonBattleData.json_data[ "card" ][ "card_number" ][ swapIndex ];
            JsonBattleData.json_data[ "card" ][ "card_number" ][ swapIndex ] = num;
            
            // 属性カードの交換
            string attr = ( string )JsonBattleData.json_data[ "card" ][ "card_attribute" ][ i ];
            
            int swapIndex2 = Random.Range( i, 13 );
            JsonBattleData.json_data[ "card" ][ "card_attribute" ][ i ] = ( string )JsonBattleData.json_data[ "card" ][ "card_attribute" ][ swapIndex2 ];
            JsonBattleData.json_data[ "card" ][ "card_attribute" ][ swapIndex2 ] = attr;
        }
    }
}
