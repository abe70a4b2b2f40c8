/*
 * Start puts this object's renderer on EffectLayer at sorting order 0.
 */
using UnityEngine;

public class TeamAttackTrailScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		gameObject.renderer.sortingLayerName = "EffectLayer";
		gameObject.renderer.sortingOrder = 0;
	}
}
