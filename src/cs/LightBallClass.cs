/*
 * On start, moves this object's particle renderer and every child particle system onto the
 * EffectLayer sorting layer.
 */
using UnityEngine;

public class LightBallClass : MonoBehaviour {
	
	ParticleSystem[] particles;
	
	void Start()
	{
		particleSystem.renderer.sortingLayerName = "EffectLayer";
		
		particles = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem particle in particles)
		{
			particle.renderer.sortingLayerName = "EffectLayer";
		}
	}
}
