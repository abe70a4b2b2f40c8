/*
 * Holds one enemy's stats and drives its sprites. Init copies the stats, picks the image setup
 * from JsonBattleData's whole_image_type and grows the HP gauge. Damage and Heal change hp and
 * tween the gauge's x scale to hp/max_hp of its prefab width. The death animations fade every
 * child named in EnemyParentClass.destroyList.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyParameter : MonoBehaviour {
	/* ステータスデータ */
	public int       id;			// 出現相手IDキャラクターIDという形で使用可
	public string attribute;	// 出現相手の属性名
	public int		 max_hp;	// 最大HP
	public int		 hp;		// 現在HP
	public int		 drop;		// 落とすドロップ（C.G　らっき～☆）
	public int		 money;		// ゴールド

	/* ゲーム介入用 */
	public bool lock_on_flg;	// ロックオンフラグ
	public bool dead_flg;		// 香味の二項演算子で一回しか通らない宣言フラグ

	/* GameObject */
	public GameObject gauge;	// HPゲージ
	public GameObject meter_w;	// メーターの白
	public GameObject body;		// 敵本体
	public float gauge_length;		// ゲージの横幅
	public float max_gauge_length;	// ゲージの横幅（最大値）
	public Vector3 pos;				// 位置

	// ボス演出に使う
	public bool is_boss;

	/// <summary>
	/// Not referenced in the code shown here.
	/// </summary>
	private static Dictionary<string, int> EnemyBodyId;

	public void Init (int id, Sprite image, Sprite image_2, 
	                  Vector3 pos, Vector3 scale, string attribute, 
	                  int max_hp, int hp, int drop, int money) {

		this.id     = id;
		this.max_hp = max_hp;
		this.hp     = hp;
		this.drop   = drop;
		this.money  = money;
		this.attribute = attribute;

		transform.position = pos;
		this.pos = pos;

		is_boss = false;

		//HPが０以下だったら、そもそも生成しない（消滅）
		if(hp <= 0){
			// Entries 2 to 4 of destroyList are hidden. Image and gauge setup are skipped, so
			// gauge is left on the last object found and meter_w and body stay unset.
			for(int i = 2; i <= 4; i++){
				gauge = transform.Find(EnemyParentClass.destroyList[i]).gameObject;
				gauge.GetComponent<SpriteRenderer>().enabled = false;
			}
			dead_flg = true;
		}else{
			//Bodyスプライト等
			if((int)JsonBattleData.json_data["enemy"]["character"][""+id]["whole_image_type"] == 0){
				transform.position += new Vector3(0f, 0.75f, 0f);
				SetEnemyImage(image, image_2, 0);
				SetAttributeImage(attribute);
				is_boss = true;
			}else{
				SetEnemyImage(image, image_2, 1);
				SetAttributeImage(attribute);
			}
					
			//ゲージ
			gauge = transform.Find("MeterGauge").gameObject;
			meter_w = transform.Find("MeterWhite").gameObject;
			// The prefab's gauge width is read before any scale tween, because GetGaugeLength
			// scales against it.
			max_gauge_length = gauge.transform.localScale.x;
			gauge_length = GetGaugeLength();
			SpriteRenderer meter = gauge.GetComponent<SpriteRenderer>();
			// Each id gets its own band of five sorting orders, so overlapping enemies keep their
			// parts together. For example, id 2 adds 10.
			meter.sortingOrder += id*5;
			SpriteRenderer meter_white = meter_w.GetComponent<SpriteRenderer>();
			meter_white.sortingOrder += id*5;
			SpriteRenderer meter_cover = transform.Find("Meter").gameObject.GetComponent<SpriteRenderer>();
			meter_cover.sortingOrder += id*5;
			
			//ゲージの開閉アニメーション
			iTween.ColorTo(meter_w, iTween.Hash("a", 0f, "time", 0));
			iTween.ScaleTo(gauge,   iTween.Hash("x", 0f, "time", 0));
			iTween.ScaleTo(gauge,   iTween.Hash("x",gauge_length, "time", 4));
		}
	}	

	public void SetEnemyImage (Sprite img, Sprite img_2, int enemy_size) {
		body = transform.Find("EnemyBody").gameObject;
		body.GetComponent<SpriteRenderer>().sprite = img;
		SpriteRenderer body_renderer = body.GetComponent<SpriteRenderer>();
		body_renderer.sortingOrder += id*5;
		GameObject enemy_white = transform.Find("EnemyWhite").gameObject;
		enemy_white.GetComponent<SpriteRenderer>().sprite = img_2;
		SpriteRenderer white_renderer = enemy_white.GetComponent<SpriteRenderer>();
		white_renderer.sortingOrder += id*5;
		// The white copy stays hidden until a damage flash or the death fade enables it.
		transform.Find("EnemyWhite").gameObject.GetComponent<SpriteRenderer>().enabled = false;

		// IsDeadAnimation and IsDeadAnimationForPerfect remove this collider.
		body.AddComponent<BoxCollider2D>();
		if(enemy_size == 0){
			body.GetComponent<BoxCollider2D>().size = new Vector2(3f, 3f);
		}else{
			body.GetComponent<BoxCollider2D>().size = new Vector2(3, 3);
		}
	}

	public void SetAttributeImage (string attribute) {
		GameObject attr = transform.Find("EnemyAttr").gameObject;
		SpriteRenderer attr_sprite = attr.GetComponent<SpriteRenderer>();
		attr_sprite.sortingOrder += id*5;

		// Maps the name to an index into SpriteHolder.attr_holder. For example, "blue" gives 2.
		int attr_idx = -1;
		switch (attribute) {
		case "purple" :
			attr_idx = 0;
			break;
		case "red"    :
			attr_idx = 1;
			break;
		case "blue"   :
			attr_idx = 2;
			break;
		case "green"  :
			attr_idx = 3;
			break;
		}

		attr.GetComponent<SpriteRenderer>().sprite = GameObject.Find("GameController").GetComponent<SpriteHolder>().attr_holder[attr_idx];
	}
	
	public float GetGaugeLength () {
		// For example, hp 30, max_hp 120 and width 2 give 0.25 * 2 = 0.5.
		float percentage     = (float)hp / (float)max_hp;
		float target_percent = max_gauge_length * percentage;
		return target_percent;
	}
	
	public void Damage (int value) {
		hp -= value;
		// dead_flg flips only once; hp is clamped to 0 on that first call only.
		if(hp <= 0 && !dead_flg){
			dead_flg = true;
			hp = 0;
		}
		gauge_length = GetGaugeLength();
		// Once dead, the gauge always tweens to 0, whatever hp holds.
		if (dead_flg) {
			iTween.ScaleTo (gauge.gameObject, iTween.Hash ("x", 0, "time", 2f));
		} else {
			iTween.ScaleTo (gauge.gameObject, iTween.Hash ("x", gauge_length, "time", 2f));
		}
	}
	public void Heal (int value) {
		meter_w.GetComponent<SpriteRenderer>().enabled = true;
		hp += value;
		// For example, hp 80 + 50 with max_hp 100 gives 100. dead_flg is not cleared.
		hp = hp > max_hp ? max_hp : hp;
		gauge_length = GetGaugeLength();
		meter_w.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		// StopHealing runs when this 2 s linear tween ends and snaps the white meter's alpha back
		// to 0.
		iTween.ScaleTo(gauge, iTween.Hash("x", gauge_length, "time", 2f, "oncomplete", "StopHealing", "oncompletetarget", gameObject,
		                                  "easetype", iTween.EaseType.linear, "name", "abc")); 
		StartCoroutine(HealMeterFlash(0.6f));
	}

	System.Collections.IEnumerator HealMeterFlash (float time) {
		// Two flashes of 0.6 s up and 0.6 s down, 2.4 s in all, end with the meter transparent.
		iTween.ColorTo(meter_w, iTween.Hash("a", 1f, "time", time, "name", "healing_e"));
		yield return new WaitForSeconds(time);
		iTween.ColorTo(meter_w, iTween.Hash("a", 0f, "time", time, "name", "healing_e"));
		yield return new WaitForSeconds(time);
		iTween.ColorTo(meter_w, iTween.Hash("a", 1f, "time", time, "name", "healing_e"));
		yield return new WaitForSeconds(time);
		iTween.ColorTo(meter_w, iTween.Hash("a", 0f, "time", time, "name", "healing_e"));
		yield return new WaitForSeconds(time);
		meter_w.renderer.material.color = new Color(1f, 1f, 1f, 0f);
	}
	
	public void Reborn () {
		// Because Heal caps at max_hp, this refills the gauge from any hp of 0 or more.
		Heal(max_hp);
	}

	public void StopHealing () {
		iTween.Init(meter_w);
		iTween.ColorTo(meter_w, iTween.Hash("a", 0f, "time", 0));
	}

	//ダメージアニメーションをフリックに合わせて（最大フリック速度５）
	public void DamageAnimation (float speed) {
		StartCoroutine(EnemyDamageAnimation(speed));
	}

	public System.Collections.IEnumerator EnemyDamageAnimation (float speed) {
		int count = 0;

		//eitherでdestroyされる時もOKにする命令入れておく
		while(count != 3 && body != null){
			//今の絵と白い絵を入れ替え
			body.GetComponent<SpriteRenderer>().enabled = false;
			transform.Find("EnemyWhite").gameObject.GetComponent<SpriteRenderer>().enabled = true;
			yield return new WaitForSeconds(0.15f / speed);
			body.GetComponent<SpriteRenderer>().enabled = true;
			transform.Find("EnemyWhite").gameObject.GetComponent<SpriteRenderer>().enabled = false;
			yield return new WaitForSeconds(0.15f / speed);
			count++;
		}
	}

	public void IsDeadAnimation () {
		for(int idx = 0; idx < EnemyParentClass.destroyList.Length; idx++){
			GameObject tweenObj = transform.Find(EnemyParentClass.destroyList[idx]).gameObject;
			if(tweenObj != null){
				TweenColorTo(tweenObj);
			}
			//コリジョンの削除
			if(idx == 0){
				// Index 0 is where body's collider from SetEnemyImage is removed.
				Destroy(body.GetComponent<BoxCollider2D>());
			}
		}
	}

	// Perfectだと演出が早いのでこっちも。
	public void IsDeadAnimationForPerfect () {
		for(int idx = 0; idx < EnemyParentClass.destroyList.Length; idx++){
			// Non-bosses stop at index 6, so entries from 6 on are faded only for bosses.
			if(idx == 6 && !is_boss){
				return;
			}
			
			GameObject tweenObj = transform.Find(EnemyParentClass.destroyList[idx]).gameObject;
			if(tweenObj != null){
				iTween.ColorTo(tweenObj, iTween.Hash("a", 0f, "time", 0.15f, "easetype", iTween.EaseType.easeInQuart));
			}
			//コリジョンの削除
			if(idx == 0){
				Destroy(body.GetComponent<BoxCollider2D>());
				// The first entry is also squashed to a thin, tall shape as it fades. Unlike
				// IsDeadAnimation, nothing is destroyed here.
				iTween.ScaleTo(tweenObj, iTween.Hash("x", 0.2f, "y", 2f, "time", 0.1f, "easetype", iTween.EaseType.easeInQuart));
			}
		}
	}

	// 敵死亡時のTween
	private void TweenColorTo (GameObject tweenObj) 
	{
		// The white copy is shown so the flash image fades along with the rest.
		transform.Find("EnemyWhite").gameObject.GetComponent<SpriteRenderer>().enabled = true;
		iTween.ColorTo(tweenObj, iTween.Hash("a", 0, "time", 1.2f));
		// An x shake of 0 moves nothing; it lasts as long as the fade and calls OnCompleteTween to
		// destroy the object.
		iTween.ShakePosition(tweenObj, iTween.Hash("x", 0, "time", 1.2f, "oncomplete", "OnCompleteTween",
		                                          "oncompleteparams", tweenObj, "oncompletetarget", gameObject));
	}

	public void OnCompleteTween (GameObject tweenObj)
	{
		iTween.Stop(tweenObj);
		Destroy(tweenObj.gameObject);
	}
}
