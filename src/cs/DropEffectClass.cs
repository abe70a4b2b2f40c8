/*
 * Plays and stops the KiraKiraPrefab child particles on EnemyLayer; StartKirakira must run first
 * to find them.
 */
using UnityEngine;

public class DropEffectClass : MonoBehaviour {
	
	GameObject particle;
	
	public void StartKirakira()
	{
		particle = transform.Find("KiraKiraPrefab").gameObject;
		particle.renderer.sortingLayerName = "EnemyLayer";
		particle.particleSystem.Play();
	}
	
	public void StopKirakira()
	{
		particle.particleSystem.Stop();
	}
}
