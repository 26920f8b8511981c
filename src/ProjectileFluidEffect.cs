/*
 * Settings keyed by a PhysicalMediumType; copy builds a new instance field by field, so the effect
 * object and clip references are shared, not duplicated.
 */
using UnityEngine;

[System.Serializable]
public class ProjectileFluidEffect
{
	public PhysicalMediumType medium;

	public bool kill;
	
	public GameObject killEffect;
	
	public AudioClip killSfx;
	
	public float speedModifier;
	
	
	public ProjectileFluidEffect copy()
	{
		return new ProjectileFluidEffect() 
		{
			medium = medium,
			
			kill = kill,
			
			killEffect = killEffect,
			
			killSfx = killSfx, 
			
			speedModifier = speedModifier
		};
	}
}
