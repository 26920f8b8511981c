/*
 * Holds the settings of one hammer: its element, HUD icons, charge effects, the normal and super
 * projectile prefabs with their speeds, hit effects and sounds per charge level, and the damage
 * and knockback tuning that HammerWeaponComponent reads on every swing and hit.
 */
using UnityEngine;

public class Hammer : MonoBehaviour
{
	// ATTRIBUTES
	public PowerupType Type;
	
	public Element HammerElement;
	public Texture HammerHudIcon;
	public Texture HammerHudSelectedIcon;

	public ChargeEffect ChargeEffect;
	public ChargeEffect SuperChargeEffect;

	public float projectileVelocity;
	public GameObject Projectile;
	public float projectileSuperVelocity;
	public GameObject SuperProjectile;
	
	public GameObject HammerHitEffect;
	public GameObject HammerHitChargedEffect;
	public GameObject HammerHitSuperChargedEffect;
	
	public AudioClip[] HammerHitSfx;
	public AudioClip[] HammerHitGrenadeSfx;
	public AudioClip[] HammerHitChargedSfx;
	public AudioClip[] HammerHitSuperChargedSfx;	
	public AudioClip[] HammerSwosh;
	public GameObject HammerSprite;
	
	public GameObject SwingTrailEffect;
	
	public bool firesProjectileEverySwing;

	public int damageBoost = 0;

	public bool lookForDestructibleTiles;

	public bool HasChargeAbility = true;
	
	public float grenadeKnockbackMultiplyer = 1;
	public float ballKnockbackMultiplyer = 1;
}
