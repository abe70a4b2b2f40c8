/*
 * Builds and animates a stack of card sprites for a battle, using the GameController object and
 * the card and battle data in JsonBattleData. Init caches the GameController and calls MakeCards,
 * which spawns cards named PreCard<n> under this object. DealTheCards renames them to Card<n> and
 * drops them into place, and every later method finds a card by that Card<n> name. The flip, fold,
 * blow-off and fade methods run iTween animations whose oncomplete callbacks are named as strings
 * and come back here to restore layers, destroy cards or send EndTurnUpCardMessage to the
 * GameController.
 */
using UnityEngine;
using LitJson;

public class AllCardsParentClass : MonoBehaviour {
  /// <summary>
  /// Highest card number: cards run from the starting number up to this, so starting at 1 gives 13
  /// cards.
  /// </summary>
  private const int MAX_NUMBER = 13;
  /// <summary>
  /// Tilt in degrees applied on X to the whole stack once it is built.
  /// </summary>
  private const int CARD_ANGLE = 45;
  /// <summary>
  /// Id handed through iTween to OnCompleteTween; only this id makes it forward
  /// EndTurnUpCardMessage.
  /// </summary>
  private const int TWEEN_TUNEUP = 1;
  /// <summary>
  /// Set by Init, so any method that plays sounds or reads sprites through it needs Init to have
  /// run first.
  /// </summary>
  private GameObject gc_obj;
  /// <summary>
  /// Parts of the card that SetNextCardObject looked up last; each call to it replaces all five.
  /// </summary>
  private GameObject next_card_obj;
  private SpriteRenderer next_card_back;
  private SpriteRenderer next_card_front;
  private SpriteRenderer next_card_number_upper;
  private SpriteRenderer next_card_number_lower;

  // 初期化
  public void Init ( int currentNum ) {
    // GameControllerオブジェクト
    this.gc_obj = GameObject.Find( "GameController" );
    // カードを生成
    this.MakeCards( currentNum );
  }

  // カードを生成
  public void MakeCards( int currentNum ) {
    // AllCardsParentのオブジェクトを移動
    this.transform.position = new Vector3 ( 0, 0, 0 );

    // AllCardsParentのオブジェクトを回転
    this.transform.rotation = Quaternion.Euler( 0, 0, 0 );

    // AllCardsParentのオブジェクトのスケールを変更
    this.transform.localScale = new Vector3 ( 1, 1, 1 );

    // 属性の配列限度
    int attr_num = 1;

    // プレハブを取得
    GameObject card_pref = Resources.Load<GameObject>( "Prefab/CardPrefab" );

    // カードの枚数だけ生成する
    for (var num = currentNum; num <= MAX_NUMBER; num++) {
      // プレハブを生成
      GameObject card = Instantiate( card_pref ) as GameObject;

      // 生成したオブジェクトに名前を設定
      card.gameObject.name = "PreCard" + num;

      // 属性の名前を取得
      int attr_number = this.GetAttributeNumber( (string)JsonBattleData.json_data["card"]["card_attribute"][(MAX_NUMBER -attr_num)] );
      // attr_num counts 1, 2, 3 and so on, so the first card spawned reads card_attribute[12] and
      // each later one reads one index lower. With currentNum 5, PreCard5 reads index 12 and
      // PreCard13 reads index 4. DealTheCards renames PreCard<currentNum+c> to Card<13-c>, so each
      // Card<k> ends up with card_attribute[k-1], which matches card_number[k-1] in
      // SetNextCardObject.
      attr_num++;

      // SpriteHolderクラスのインスタンスを取得
      SpriteHolder spr_store = this.gc_obj.GetComponent<SpriteHolder>();

      // カード表面を取得
      SpriteRenderer card_f_sprite_rend = (card.transform.Find ( "CardFront" ).gameObject).renderer.GetComponent<SpriteRenderer>();
      // Adding num to the sorting order puts later-spawned cards above earlier ones in the same
      // layer. PreCard13 draws on top, so after renaming, Card<currentNum> is the top card.
      card_f_sprite_rend.sortingOrder += num;
      // The front and back sprite arrays are indexed by attribute: pink 0, red 1, blue 2, green 3.
      card_f_sprite_rend.sprite = spr_store.card_f_holder[attr_number];
      // 数値を取得
      SpriteRenderer card_f_lower_num_sp_ren = (card_f_sprite_rend.transform.Find ( "CardLowerNumber" ).gameObject).GetComponent<SpriteRenderer>();
      card_f_lower_num_sp_ren.sortingOrder += num;
      // Both number children start with number_holder[0]; SetNextCardObject assigns the card's own
      // number before the card is turned up.
      card_f_lower_num_sp_ren.sprite = (spr_store.number_holder[0]);
      // 数値を取得
      SpriteRenderer card_f_upper_num_sp_ren = (card_f_sprite_rend.transform.Find ( "CardUpperNumber" ).gameObject).GetComponent<SpriteRenderer>();
      card_f_upper_num_sp_ren.sortingOrder += num;
      card_f_upper_num_sp_ren.sprite = (spr_store.number_holder[0]);

      // カード裏面を取得
      SpriteRenderer card_b_sprite_rend = (card.transform.Find ( "CardBack" ).gameObject).renderer.GetComponent<SpriteRenderer>();
      card_b_sprite_rend.sortingOrder += num;
      // The back uses the same attribute index as the front. The parent assignment below keeps
      // each card's world pose, which is why the parent is reset to identity before the loop and
      // only moved, tilted and scaled after it. Because Rotate is relative, the 45° tilt would
      // also stack on every call without that reset.
      card_b_sprite_rend.sprite = spr_store.card_b_holder[attr_number];

      // 親オブジェクトを設定して、まとめる
      card.transform.parent = this.transform;
    }

    // 躯体を設定する前にモデルを移動させておく
    gameObject.transform.position = new Vector3 ( 0, 6, 0 );

    // X軸回転
    gameObject.transform.Rotate( new Vector3 ( CARD_ANGLE, 0, 0 ) );

    // オブジェクトのスケールを変更
    gameObject.transform.localScale = new Vector3 ( 0.7f, 0.7f, 0.7f );

  }

  /// <summary>
  /// 次のカードを裏返すのに必要なオブジェクトを取得
  /// </summary>
  /// <param name="next_card_num">カード番号</param>
  private void SetNextCardObject( int next_card_num ) {
    // 次のカードに必要なオブジェクトを取得
    this.next_card_obj = GameObject.Find( "Card"+next_card_num );
    // Fails with a null reference if no Card<n> exists, so the card must already be renamed by
    // DealTheCards and not yet destroyed.
    this.next_card_front = this.next_card_obj.transform.Find( "CardFront" ).gameObject.GetComponent<SpriteRenderer>();
    this.next_card_back = this.next_card_obj.transform.Find( "CardBack" ).gameObject.GetComponent<SpriteRenderer>();
    // The number children are taken by position, child 0 and child 1, not by name, so the prefab's
    // child order matters.
    this.next_card_number_upper = this.next_card_front.transform.GetChild( 0 ).gameObject.GetComponent<SpriteRenderer>();
    this.next_card_number_lower = this.next_card_front.transform.GetChild( 1 ).gameObject.GetComponent<SpriteRenderer>();
    
    // カード数値を取得
    int card_num = (int)JsonBattleData.json_data["card"]["card_number"][(next_card_num - 1)];
    // card_number values start at 1 while number_holder starts at 0, so a card value of 7 shows
    // number_holder[6]. Both corners get the same sprite.
    this.next_card_number_upper.sprite = this.gc_obj.GetComponent<SpriteHolder>().number_holder[(card_num - 1)];
    this.next_card_number_lower.sprite = this.gc_obj.GetComponent<SpriteHolder>().number_holder[(card_num - 1)];
  }

  // カードオブジェクトのレイヤをDynamicにする
  private void SetCardDynamicLayer( GameObject card_obj ) {
    // Moves the back, the front and both number children to DynamicCardLayer together, so the
    // whole card sorts in one layer.
    card_obj.transform.Find( "CardBack" ).GetComponent<SpriteRenderer>().sortingLayerName = "DynamicCardLayer";
    SpriteRenderer card_f = card_obj.transform.Find( "CardFront" ).gameObject.GetComponent<SpriteRenderer>();
    card_f.sortingLayerName = "DynamicCardLayer";
    card_f.transform.GetChild( 0 ).GetComponent<SpriteRenderer>().sortingLayerName = "DynamicCardLayer";
    card_f.transform.GetChild( 1 ).GetComponent<SpriteRenderer>().sortingLayerName = "DynamicCardLayer";
  }

  // カードオブジェクトのレイヤをStaticLayerにする
  private void SetCardStaticLayer( GameObject card_obj ) {
    // Returns the same four renderers to StaticCardLayer; OnCompleteFoldTween calls this when a
    // fold animation ends.
    card_obj.transform.Find( "CardBack" ).GetComponent<SpriteRenderer>().sortingLayerName = "StaticCardLayer";
    SpriteRenderer card_f = card_obj.transform.Find( "CardFront" ).gameObject.GetComponent<SpriteRenderer>();
    card_f.sortingLayerName = "StaticCardLayer";
    card_f.transform.GetChild( 0 ).GetComponent<SpriteRenderer>().sortingLayerName = "StaticCardLayer";
    card_f.transform.GetChild( 1 ).GetComponent<SpriteRenderer>().sortingLayerName = "StaticCardLayer";
  }

  /// <summary>
  /// 次のカードを黒塗りにする
  /// </summary>
  /// <param name="card_num">カード番号</param>
  public void SetCardBlackMask( int card_num ) {
    // 対象となるカードオブジェクトを取得
    GameObject card_obj = GameObject.Find ( "Card" + card_num );

    // カードオブジェクト
    GameObject sprite_rend = card_obj.transform.Find( "CardFront" ).gameObject;

    // 数値を取得
    SpriteRenderer lower_num = sprite_rend.transform.GetChild( 0 ).GetComponent<SpriteRenderer>();
    // Only the front and its two number sprites are tinted to 40% grey at full opacity; the back
    // keeps its colour.
    lower_num.color = new Color ( 0.4f, 0.4f, 0.4f, 1f );
    SpriteRenderer upper_num = sprite_rend.transform.GetChild( 1 ).GetComponent<SpriteRenderer>();
    upper_num.color = new Color ( 0.4f, 0.4f, 0.4f, 1f );

    // カード表面を取得
    sprite_rend.GetComponent<SpriteRenderer>().color = new Color ( 0.4f, 0.4f, 0.4f, 1f );
  }

  /// <summary>
  /// 黒塗りを解除する
  /// </summary>
  /// <param name="card_num">カード番号</param>
  public void SetCardNotMask( int card_num ) {
    // 対象となるカードオブジェクトを取得
    GameObject card_obj = GameObject.Find ( "Card" + card_num );

    // カードオブジェクト
    GameObject sprite_rend = card_obj.transform.Find( "CardFront" ).gameObject;

    // 数値を取得
    SpriteRenderer lower_num = sprite_rend.transform.GetChild( 0 ).GetComponent<SpriteRenderer>();
    // A pure white tint shows the sprites in their own colours, which undoes SetCardBlackMask on
    // the same three renderers.
    lower_num.color = new Color ( 1f, 1f, 1f, 1f );
    SpriteRenderer upper_num = sprite_rend.transform.GetChild( 1 ).GetComponent<SpriteRenderer>();
    upper_num.color = new Color ( 1f, 1f, 1f, 1f );

    // カード表面を取得
    sprite_rend.GetComponent<SpriteRenderer>().color = new Color ( 1f, 1f, 1f, 1f );
  }

  /// <summary>
  /// 受け取った属性名からカードの配列番号を返す
  /// </summary>
  /// <param name="attr">属性名</param>
  private int GetAttributeNumber( string attr ) {
    int num = -1;

    // Any other string, null included, leaves the result at -1.
    if ( attr == "pink" ) {
      num = 0;
    } else if ( attr == "red" ) {
      num = 1;
    } else if ( attr == "blue" ) {
      num = 2;
    } else if ( attr == "green" ) {
      num = 3;
    }

    return num;
  }

  /// <summary>
  /// 前のカードを削除する
  /// </summary>
  /// <param name="card_num">カード番号</param>
  public void DestroyCard( int card_num ) {
    // Destroy takes effect at the end of the frame, so the card can still be found by name until
    // then.
    GameObject card_obj = GameObject.Find ( "Card" + card_num );
    Destroy( card_obj );
    // Card13 is the card spawned first and the lowest in sorting order; destroying it calls
    // GameController.CardShuffle.
    if ( card_num == MAX_NUMBER ) {
      // カードを再生成
      this.gc_obj.GetComponent<GameController>().CardShuffle();
    }
  }

  /// <summary>
  /// カードをフェードアウトさせてから削除する
  /// </summary>
  /// <param name="card_num">カード番号</param>
  public void DestroyCardAfterFadeOut( int card_num ) {
    // Fades the card to alpha 0 over 1 s. iTween then calls DestroyCard on this object by name
    // with card_num, so renaming DestroyCard breaks this without a compile error.
    iTween.FadeTo( GameObject.Find( "Card" + card_num ), iTween.Hash( "alpha", 0, "time", 1f, "easetype", iTween.EaseType.linear, "oncomplete", "DestroyCard", "oncompleteparams", card_num, "oncompletetarget", gameObject ) );
  }

  /// <summary>
  /// カードのディーラー
  /// </summary>
  /// <param name="currentNum">カード番号</param>
  public void DealTheCards( int currentNum ) {
    // ゲーム準備中の効果音
    if ( currentNum == 1 ) {
      // The preparation sound plays only when the deal starts from card 1.
      this.gc_obj.SendMessage( "PlaySE", SE_Counter.battle_prepare_SE.battle_prepare );
    }

    Constants.touch_ok_flg = false;

    /* ふわー */
    int counter = 0;
    for (int num = currentNum; num <= MAX_NUMBER; num++) {
      // The delay and the target height both grow with num, and add_z is added to y. For example,
      // num 1 waits 0.08 s and lands at y -0.79, while num 13 waits 1.04 s and lands at y -0.67.
      float wait_time = num * 0.08f;
      float add_z = num * 0.01f;

      // Renaming happens synchronously in this loop, so Card<currentNum> already exists when
      // TurnUpCardFold runs. The first card dealt becomes Card13 and PreCard13 becomes
      // Card<currentNum>.
      GameObject card_obj = GameObject.Find ( "PreCard" + num );
      // 生成したオブジェクトに名前を設定
      card_obj.gameObject.name = "Card"+(MAX_NUMBER - counter);
      counter++;

      // PreCard13 has the longest delay, so its tween ends last, at 1.04 + 0.4 = 1.44 s. Only it
      // carries the callback, which turns up Card<currentNum> after the whole stack has landed.
      if ( num == MAX_NUMBER ) {
        iTween.MoveTo ( card_obj, iTween.Hash (
                         "y",          -0.8f + add_z,
                         "time",       0.4f,
                         "delay",      wait_time,
                         "oncomplete", "TurnUpCardFold",
                         "oncompleteparams", currentNum,
                         "oncompletetarget", gameObject
                      ) );
      } else {
        iTween.MoveTo ( card_obj, iTween.Hash (
                         "y",     -0.8f + add_z,
                         "time",  0.4f,
                         "delay", wait_time
                      ) );
      }
    }
  }

  /// <summary>
  /// 一番上のカードをめくる
  /// </summary>
  /// <param name="next_card_num">次に表示されるカード番号</param>
  public void TurnUpCardHigh( int next_card_num ) {
    // Before tweening, this writes the height of point 2 of the shared static path from combo.
    // Combo 0 gives y 3.7 and combo 6 gives 5.7; the division is in float, so combo 1 gives about
    // 4.03.
    Constants.touch_ok_flg = false;

    // 必要なオブジェクトを取得
    this.SetNextCardObject( next_card_num );

    // combo数を取得
    int combo = (int)JsonBattleData.json_data["battle"]["combo"];

    // cardアニメーションのパスを設定 --/ ---/
    Constants.turn_up_path_high[2].y = 3.7f + ( combo / 3f );

    // カードを少し回転させる。
    iTween.RotateTo ( next_card_obj, iTween.Hash( 
                      "x",          -180,
                      "time",       0.3f,
                      "easetype",   iTween.EaseType.easeInQuad,
                      "islocal",    true,
                      "delay",      0.2f
                    ) );

    // カードを表にする
    iTween.MoveTo ( this.next_card_obj, iTween.Hash(
                     "path",         Constants.turn_up_path_high,
                     "time",         Constants.turn_up_time,
                     "easetype",     iTween.EaseType.easeOutSine,
                     "oncomplete",   "OnCompleteTween",
                     "oncompleteparams", TWEEN_TUNEUP,
                     "oncompletetarget", gameObject
                    ) );
  }

  /// <summary>
  /// 一番上のカードをめくる
  /// </summary>
  /// <param name="next_card_num">次に表示されるカード番号</param>
  public void TurnUpCardLow( int next_card_num ) {
    // Same sequence as TurnUpCardHigh, but it uses turn_up_path_low and rotates X to +180 over 0.4
    // s instead of -180 over 0.3 s.
    Constants.touch_ok_flg = false;

    // 必要なオブジェクトを取得
    this.SetNextCardObject( next_card_num );

    // combo数を取得
    int combo = (int)JsonBattleData.json_data["battle"]["combo"];

    // cardアニメーションのパスを設定 --/ ---/
    Constants.turn_up_path_low[2].y = 3.7f + ( combo / 3f );

    // カードを少し回転させる。
    iTween.RotateTo ( next_card_obj, iTween.Hash( 
                      "x",          180,
                      "time",       0.4f,
                      "easetype",   iTween.EaseType.easeInQuad,
                      "islocal",    true,
                      "delay",      0.2f
                    ) );
                    
    // カードを表にする
    iTween.MoveTo ( this.next_card_obj, iTween.Hash(
                     "path",         Constants.turn_up_path_low,
                     "time",         Constants.turn_up_time,
                     "easetype",     iTween.EaseType.easeOutSine,
                     "oncomplete",   "OnCompleteTween",
                     "oncompleteparams", TWEEN_TUNEUP,
                     "oncompletetarget", gameObject
                    ) );
  }

  /// <summary>
  /// カードを取得した時に、カードを裏返さないようにする
  /// </summary>
  /// <param name="next_card_num">次のカード番号</param>
  public void TurnUpCardFold( int next_card_num ) {
    // 効果音
    this.gc_obj.SendMessage( "PlaySE", SE_Counter.getcard_SE.card_flip );

    // Unlike the high and low flips, this plays the flip sound itself and raises the card to
    // DynamicCardLayer while it moves.
    Constants.touch_ok_flg = false;

    // 必要なオブジェクトを取得
    this.SetNextCardObject( next_card_num );

    // カードオブジェクトのレイヤを静的なものから、動的なものにする。
    this.SetCardDynamicLayer( this.next_card_obj );

    // z軸を180度回転させる
    this.next_card_obj.transform.Rotate( 0, 0, 180 );
    // Before the Y rotation, the card and its back each get an extra half turn on Z, so the back
    // is turned again relative to the card.
    this.next_card_back.transform.Rotate( 0, 0, 180 );

    // The rotation starts after 0.15 s and lasts turn_up_time - 0.3 s, so it ends 0.15 s before
    // the move along the fold path.
    iTween.RotateTo ( this.next_card_obj, iTween.Hash (
                     "y",          -180,
                     "time",       Constants.turn_up_time - 0.3f,
                     "easetype",   iTween.EaseType.easeInOutSine,
                     "islocal",    true,
                     "delay",      0.15f
                  ) );

    // The card object itself is passed to OnCompleteFoldTween, so the callback restores the layer
    // on this card even if next_card_obj has been replaced in the meantime.
    iTween.MoveTo ( this.next_card_obj, iTween.Hash(
                     "path",         Constants.turn_up_path_fold,
                     "time",         Constants.turn_up_time,
                     "easetype",     iTween.EaseType.easeOutSine,
                     "oncomplete",   "OnCompleteFoldTween",
                     "oncompleteparams", this.next_card_obj,
                     "oncompletetarget", gameObject
                    ) );
  }

  /// <summary>
  /// 次のカードを手前に移動させる
  /// </summary>
  public void GoUpCard( int next_card_num ) {
    // Same front-flip rotation as TurnUpCardHigh, ending at 0.5 s, but the card moves straight to
    // (0, 10, 0) in 0.7 s and then reports through OnCompleteTween.
    Constants.touch_ok_flg = false;

    // 必要なオブジェクトを取得
    this.SetNextCardObject( next_card_num );
    // カードを表にする
    iTween.RotateTo ( next_card_obj, iTween.Hash( 
                      "x",          -180,
                      "time",       0.3f,
                      "easetype",   iTween.EaseType.easeInQuad,
                      "islocal",    true,
                      "delay",      0.2f
                    ) );
    iTween.MoveTo ( this.next_card_obj, iTween.Hash(
                     "position",     new Vector3( 0f, 10f, 0f ),
                     "time",         0.7f,
                     "easetype",     iTween.EaseType.easeOutSine,
                     "oncomplete",   "OnCompleteTween",
                     "oncompleteparams", TWEEN_TUNEUP,
                     "oncompletetarget", gameObject
                    ) );
  }

  /// <summary>
  /// 前のカードを手前に移動させる
  /// </summary>
  public void GoDownCard( int current_num ) {
    // Slides the card to (0, -1.11, -0.3) after a 1.2 s delay; it neither clears touch_ok_flg nor
    // reports completion.
    iTween.MoveTo ( GameObject.Find( "Card" + current_num ).gameObject, iTween.Hash(
                     "position", new Vector3( 0f, -1.11f, -0.3f ),
                     "time",     0.25f,
                     "delay",    1.2f,
                     "easetype", iTween.EaseType.easeOutSine
                    ) );
  }

  /// <summary>
  /// カードを吹っ飛ばす
  /// </summary>
  /// <param name="card_num">カード番号</param>
  /// <param name="action">行動番号</param>
  public void BlowOffCard( int card_num, int action ) {
    // The fade below takes 0.3 s, so the card is invisible before any of the 0.5 s moves end.
    this.gc_obj.SendMessage( "PlaySE", SE_Counter.getcard_SE.card_flip );
    GameObject card = GameObject.Find ( "Card" + card_num );

    // フェードアウト
    iTween.FadeTo( card, iTween.Hash( "alpha", 0f, "time", 0.3f, "easetype", iTween.EaseType.linear ) );

    // FOLD follows FOLD_PATH. HIGH moves the card 5 down and LOW moves it 3 up, both 0.5 right,
    // while tilting child 1 to -15° or 15° on Z; each case then calls DestroyCard. Any other
    // action value only fades the card and leaves it in the scene.
    switch ( action ) {
      case Constants.FOLD:
        // 吹っ飛ばす
        iTween.MoveTo( card, iTween.Hash(
                         "path",       Constants.FOLD_PATH,
                         "time",       0.5f,
                         "easetype",   iTween.EaseType.easeOutSine,
                         "oncomplete", "DestroyCard",
                         "oncompleteparams", card_num,
                         "oncompletetarget", gameObject
                        ) );
        break;
      case Constants.HIGH:
        // 回転
        iTween.RotateTo ( card.transform.GetChild( 1 ).gameObject, iTween.Hash(
                          "z", -15f,
                          "time", 0.45f
                         ) );
        // 吹っ飛ばす
        iTween.MoveBy( card, iTween.Hash( 
                       "x", 0.5f,
                       "y", -5f,
                       "time", 0.5f,
                       "oncomplete", "DestroyCard",
                       "oncompleteparams", card_num,
                       "oncompletetarget", gameObject
                       ) );
        break;
      case Constants.LOW:
        // 回転
        iTween.RotateTo ( card.transform.GetChild( 1 ).gameObject, iTween.Hash(
                          "z", 15f,
                          "time", 0.45f
                         ) );
        // 吹っ飛ばす
        iTween.MoveBy( card, iTween.Hash( 
                       "x", 0.5f,
                       "y", 3f,
                       "time", 0.5f,
                       "oncomplete", "DestroyCard",
                       "oncompleteparams", card_num,
                       "oncompletetarget", gameObject
                       ) );
        break;
    }
  }

  /// <summary>
  /// iTweenアニメション終了時に、他クラスの指定メソッドを呼び出す。
  /// Gamecontorollerに通知する
  /// </summary>
  /// <param name="tween_id">iTweenの番号</param>
  public void OnCompleteTween( int tween_id ) {
    // Any id other than TWEEN_TUNEUP is ignored.
    switch ( tween_id ) {
      case TWEEN_TUNEUP:
        gc_obj.SendMessage( "EndTurnUpCardMessage" );
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// FlodTweenアニメーション終了時に、ゲームコントローラにメッセージを送る
  /// </summary>
  /// <param name="card">iTweenアニメーションを行ったオブジェクト</param>
  public void OnCompleteFoldTween( GameObject card ) {
    // Puts the card back on StaticCardLayer before notifying the GameController, reversing the
    // change made in TurnUpCardFold.
    SetCardStaticLayer( card );
    // Gamecontorollerに通知する
    gc_obj.SendMessage( "EndTurnUpCardMessage" );
  }
}
