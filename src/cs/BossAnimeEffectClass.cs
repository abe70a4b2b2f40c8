/*
 * On start, puts this object's particle renderer and every child particle system on
 * StaticCardLayer at sorting order 3.
 */
using UnityEngine;

public class BossAnimeEffectClass : MonoBehaviour {
	
	ParticleSystem[] particles;
	
	void Start ()
	{
		particleSystem.renderer.sortingLayerName = "StaticCardLayer";
		particleSystem.renderer.sortingOrder = 3;
		
		
		particles = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem particle in particles)
		{
			particle.renderer.sortingLayerName = "StaticCardLayer";
			particle.renderer.sortingOrder = 3;
		}
	}
}
