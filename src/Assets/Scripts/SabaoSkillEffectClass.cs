/*
 * Start puts this particle system and every child system on the EffectLayer sorting layer, with
 * sorting order -1.
 */
using UnityEngine;

public class SabaoSkillEffectClass : MonoBehaviour {
	
	ParticleSystem[] particles;

	// Use this for initialization
	void Start () {
		particleSystem.renderer.sortingLayerName = "EffectLayer";
		// GetComponentsInChildren also returns this object's own system, so it too gets order -1.
		particles = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem particle in particles){
			particle.renderer.sortingLayerName = "EffectLayer";
			particle.renderer.sortingOrder = -1;
		}
	}
}
