/*
 * Shows a damage number, with its child text copy, half a unit above the enemy on EffectLayer. It
 * fades in while rising 0.8 units, then fades out over 0.6 seconds and destroys itself.
 */
using UnityEngine;

public class EnemyDamageTextClass : MonoBehaviour {
	
	public void StartDamageTextAnime(int damage, Vector3 enemy_pos)
	{
		GetComponent<TextMesh>().text = "" + damage;
		transform.GetChild(0).GetComponent<TextMesh>().text = "" + damage;
		transform.position = new Vector3(enemy_pos.x, enemy_pos.y + 0.5f, enemy_pos.z);
		
		renderer.sortingLayerName = "EffectLayer";
		transform.GetChild(0).renderer.sortingLayerName = "EffectLayer";

		iTween.FadeFrom(gameObject, iTween.Hash("alpha", 0f, "time", 0.35f, "easetype", iTween.EaseType.easeInQuart));
		// Chaining through oncomplete starts the fade-out only after the 0.5-second rise ends, and
		// the fade's own OnComplete then destroys the object.
		iTween.MoveBy(gameObject, iTween.Hash("y", 0.8f, "time", 0.5f, "easetype", iTween.EaseType.easeInQuart, "oncomplete", "TweenFadeOut", "oncompletetarget", gameObject));
	}
	
	void TweenFadeOut()
	{
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 0.6f, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
	}
	
	void OnComplete()
	{
		Destroy(gameObject);
	}
}
