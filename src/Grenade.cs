/*
 * Moves a physics grenade and decides when it goes off. Start gives it a launch velocity and spin
 * signed by the sibling Projectile's xDir, and FixedUpdate adds its own gravity and runs a fuse.
 * The grenade explodes through destruct when the fuse runs out, when it hits a creature other than
 * its launcher, a breakable crystal or a spikeball. Knocked pushes it and restarts the fuse.
 * destruct spawns effects and plays sound, and destroys the object unless dontDestructOnHit is
 * set.
 */
using UnityEngine;

public class Grenade : Destructive
{
	// ATTRIBUTES
	public float AddTorque;
	public float AddForce;
	public Vector3 InheritSpeed;
	public float Gravity;
	/// <summary>
	/// Sign taken from the Projectile in Start; it flips both the launch push and the spin.
	/// </summary>
	int xDir;
	
	public bool scaleDamageByVelocity = false;
	public float currentSpeed;
	public float minSpeed = 0.0f;
	public float maxSpeed;
	public int lastCreatureDamage = 0;
	
	public bool reactsToProjectiles;
	
	public float lifeTime;
	float accTime;

	public bool dontDestructOnHit;
	public bool dontTriggerOnPlayer;
	
	public GameObject deathEffectPrefab;
	
	public CameraShakeOnDestruct shake;
	
	Projectile projectile;
	
	public float GravityModifier = 1.0f;
	public float KnockPowerModifier = 1f;
	public float ShockwaveModifier = 1f;
	public float projectileKnockPowerMultiplier = 1f;
	
	public AudioClip bounceSound;
	
	public bool useLifeTime = true;
	
	// UNITY
	void Start ()
	{
		projectile = gameObject.GetComponent<Projectile>();
		xDir = projectile.xDir;
		
		// VelocityChange ignores mass, so the inherited speed and AddForce become velocity
		// directly.
		rigidbody.AddForce(InheritSpeed, ForceMode.VelocityChange);
		rigidbody.AddForce(AddForce * xDir, 0 , 0, ForceMode.VelocityChange);
		rigidbody.AddTorque(new Vector3(0, 0, AddTorque * xDir));
	}
	
	
	void OnEnterFluidBody()
	{
		GravityModifier = CoreSystems.Constants.GRENADE_FLUIDS_GRAVITY_MODIFIER;
		rigidbody.velocity = rigidbody.velocity * 0.75f;
	}
	
	void OnExitFluidBody()
	{
		GravityModifier = 1f;	
	}

	void FixedUpdate()
	{
		// Acceleration mode makes the pull independent of mass; in fluid, GravityModifier scales
		// it.
		rigidbody.AddForce(new Vector3(0, Gravity * GravityModifier, 0), ForceMode.Acceleration);

		if (useLifeTime)
		{
			accTime += Time.fixedDeltaTime;
			if (accTime >= lifeTime)
			{
				// The timer is zeroed before destruct, so with dontDestructOnHit the object stays
				// and goes off again after another lifeTime.
				accTime = 0;
				destruct();
			}
		}
	}

	public void Knocked(GameObject agent, float power)
	{
		// Points from the hitter to the grenade, so it is pushed away; HammerWeaponComponent
		// passes 100 * 100 * grenadeKnockbackMultiplyer for a normal-level swing.
		Vector3 direction = transform.position - agent.transform.position;
		direction.Normalize();
		
		rigidbody.AddForce(direction * power * KnockPowerModifier, ForceMode.Impulse);
		// A knocked grenade gets a fresh full fuse.
		accTime = 0;
	}
	
	protected override void destruct()
	{
		Explode();
		
		
		// When damage scales with speed, a zero-damage last hit skips the death effect and the
		// spawnOnDeath prefabs.
		if(!scaleDamageByVelocity || lastCreatureDamage > 0)
		{
			Instantiate(deathEffectPrefab, transform.position, Quaternion.identity);
		}
		CoreSystems.PlayerCamera.ShakeCamera(shake, transform.position);
		
		Projectile p = gameObject.GetComponent<Projectile>();

		if (p.impactSfx != null)
		{
			CoreSystems.SoundManager.PlaySoundEffect(p.impactSfx, transform.position);
		}
		
		if(p.spawnOnDeath != null)
		{									
			if(!scaleDamageByVelocity || lastCreatureDamage > 0)
			{
				foreach(GameObject prefab in p.spawnOnDeath)
				{
					Instantiate(prefab, transform.position, Quaternion.identity);
				}
			}
		}
		
		if(!dontDestructOnHit)
			Destroy(gameObject);
	}
	
	public override void HitCreature (Creature creature)
	{
		if (dontTriggerOnPlayer)
		{
			if(creature.creatureFaction == Faction.PLAYER)
			{
				return;
			}
		}
		
		// The launching creature is never hurt by its own grenade.
		if (creature != projectile.parent)
		{
			int damageTaken = damage;
			if (scaleDamageByVelocity)
			{
				currentSpeed = rigidbody.velocity.magnitude;
				// With damage 40, minSpeed 0, maxSpeed 20: at speed 10 the result is 40 * 10 / 20
				// = 20; at 30 the speed clamps to 20, giving 40; at or below minSpeed it is 0.
				damageTaken = (int)(damageTaken * (Mathf.Clamp(currentSpeed, minSpeed, maxSpeed) - minSpeed) / (maxSpeed-minSpeed));
				lastCreatureDamage = damageTaken;
			}
			
			creature.wasHurt(transform.position, damageTaken, DamageType.Grenade);
			destruct();
		}
	}
	
	public override void HitBreakableCrystal(BreakableCrystal c)
	{
		c.Impact(HammerChargeLevel.supercharged, Element.none);
		destruct();
	}
	
	void OnCollisionEnter(Collision c)
	{
		SpikeBall spikeball = c.gameObject.GetComponent<SpikeBall>();
		if (spikeball != null)
		{
			Debug.LogError("Grenade hit spikeball!");
			if (spikeball.dontTriggerGrenades) return;
			
			spikeball.reduceHp(damage);
			destruct();
		}
	}
	
	public override void HitSpikeBall (SpikeBall spikeBall)
	{
	}
	
	public override Faction getFaction()
	{
		return projectile.ProjectileFaction;
	}
}
