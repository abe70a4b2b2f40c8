/*
 * Shows the battle start text, fades it out and then tells the caller. The tutorial variant hides
 * the counter digits and the slash and re-centres the two text lines. The standard variant writes
 * the current and max numbers into digit sprites from number_holder. Both end in
 * SetFadeOutAnimation, which after 2 s calls OnCompleteBattleTextAnime on the caller and passes
 * this object.
 */
using UnityEngine;

public class BattleStartTextClass : MonoBehaviour {

  /// <summary>
  /// Digit sprites indexed by digit value, 0 to 9.
  /// </summary>
  public Sprite[] number_holder;

  /// <summary>
  /// チュートリアルのテキスト
  /// </summary>
  /// <param name="caller">呼び出し元</param>
  public void StartTutrialBattleText( GameObject caller ) {
    transform.Find( "StartTextSolidus" ).renderer.enabled = false;
    transform.Find( "StartTextMaxTen" ).renderer.enabled = false;
    transform.Find( "StartTextMaxOne" ).renderer.enabled = false;
    transform.Find( "StartTextCurrentTen" ).renderer.enabled = false;
    transform.Find( "StartTextCurrentOne" ).renderer.enabled = false;
    transform.Find( "StartText1" ).localPosition = new Vector3( 0f, 0.3f, 0f );
    transform.Find( "StartText2" ).localPosition = new Vector3( 0f, -0.3f, 0f );
    this.SetFadeOutAnimation( caller );
  }
  /// <summary>
  /// 標準レベルのテキスト
  /// </summary>
  public void StartStandardBattleText( GameObject caller, int current_num, int max_num ) {
    // 最大値の文字数
    int max_num_length = max_num.ToString().Length;

    // A one-digit max uses only two slots: CurrentOne shows current_num and MaxTen shows max_num,
    // so 3 of 7 shows 3 and 7. A max with three or more digits changes no sprites.
    if ( max_num_length == 1 ) {
      transform.Find( "StartTextCurrentTen" ).GetComponent<SpriteRenderer>().enabled = false;
      transform.Find( "StartTextMaxOne" ).GetComponent<SpriteRenderer>().enabled = false;
      transform.Find( "StartTextCurrentOne" ).GetComponent<SpriteRenderer>().sprite = number_holder[current_num];
      transform.Find( "StartTextMaxTen" ).GetComponent<SpriteRenderer>().sprite = number_holder[max_num];
    } else if ( max_num_length == 2 ) {
      // A two-digit max such as 12 sets MaxTen to 1 and MaxOne to 2. A one-digit current such as 5
      // hides CurrentTen and shows 5 in CurrentOne.
      transform.Find( "StartTextMaxOne" ).GetComponent<SpriteRenderer>().sprite = number_holder[int.Parse( max_num.ToString().Substring( 1, 1 ) )];
      transform.Find( "StartTextMaxTen" ).GetComponent<SpriteRenderer>().sprite = number_holder[int.Parse( max_num.ToString().Substring( 0, 1 ) )];
      // 最初のカード
      if ( current_num.ToString().Length  > 1 ) {
        transform.Find( "StartTextCurrentTen" ).GetComponent<SpriteRenderer>().sprite = number_holder[int.Parse( current_num.ToString().Substring( 0, 1 ) )];
        transform.Find( "StartTextCurrentOne" ).GetComponent<SpriteRenderer>().sprite = number_holder[int.Parse( current_num.ToString().Substring( 1, 1 ) )];
      } else {
        transform.Find( "StartTextCurrentTen" ).GetComponent<SpriteRenderer>().enabled = false;
        transform.Find( "StartTextCurrentOne" ).GetComponent<SpriteRenderer>().sprite = number_holder[int.Parse( current_num.ToString().Substring( 0, 1 ) )];
      }
    }
    this.SetFadeOutAnimation( caller );
  }

  /// <summary>
  /// フェードアウトのアニメーション設定
  /// </summary>
  /// <param name="caller">呼び出し元</param>
  private void SetFadeOutAnimation( GameObject caller ) {
    // フェードアウトアニメーション
    iTween.ColorTo ( gameObject, iTween.Hash (
      "a",          0f,
      "time",       0.25f,
      "delay",      2f,
      "oncomplete", "OnCompleteBattleTextAnime",
      "oncompleteparams", gameObject,
      "oncompletetarget", caller
    ));
  }
}
