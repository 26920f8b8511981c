/*
 * Runs the player's hammer attack. A fresh press swings at once. If the button is still held when
 * the swing animation ends, ReEnable calls PressAttack again and the ChargeHammer coroutine fills
 * the charge levels. ReleaseAttack then swings, may launch the hammer's projectile and records the
 * swing level. Hits reach OnHammerCollider, which picks damage, knockback and effects from
 * lastSwingLevel. Each collider counts once per swing. AttackAnimationComplete clears that record,
 * restores the hammer anchor and allows the next attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HammerWeaponComponent : MonoBehaviour, IWeaponComponent
{
	// ATTRIBUTES
	[SerializeField]
	bool charging;
	[SerializeField]
	float chargeLevel;
	[SerializeField]
	float superChargeLevel;
	/// <summary>
	/// Level of the swing in progress; hit damage, knockback and impact effects all read it,
	/// because the live charge values are zeroed on release.
	/// </summary>
	HammerChargeLevel lastSwingLevel;
	
	// PRIVATE ATTRIBUTES
	public Creature parent;
	PlayerComponent playerComponent;
	CharacterAnimator characterAnimator;
	bool holdingAttackButton;
	GameObject hammerSprite;
	Quaternion initialHammerRotation;
	Vector3 initialHammerPosition;
	/// <summary>
	/// Colliders already hit during the current swing; cleared when the swing animation completes.
	/// </summary>
	Dictionary<Collider, bool> hammerList;
	public GameObject currentTrail;
	
	// PUBLIC PROPERTIES
	public bool Charging { get { return charging; } }
	public float ChargeLevel { get { return chargeLevel; } }
	public float SuperChargeLevel { get { return superChargeLevel; } }
	public bool SwingLock { get { return characterAnimator.SwingLock; } }
	
	// UNITY
	void Start()
	{
		parent = gameObject.GetComponent< Creature >();
		playerComponent = gameObject.GetComponent<PlayerComponent>();
		characterAnimator = gameObject.GetComponent<CharacterAnimator>();
		// The anchor's resting pose is stored so resetHammer can undo what the swing and charge
		// animations move.
		initialHammerPosition = parent.AnchorHammer.transform.localPosition;
		initialHammerRotation = parent.AnchorHammer.transform.localRotation;
	}

	/// <summary>
	/// Called by name through SendMessage from PlayerComponent.SelectHammer. The lookups below are
	/// repeated so it works even if Start has not yet run.
	/// </summary>
	void ChangedHammer()
	{
		if(hammerSprite != null)
		{
			Destroy(hammerSprite);
			hammerSprite = null;
		}
		
		if(playerComponent == null)
		{
			playerComponent = gameObject.GetComponent<PlayerComponent>();
		}
		
		if(parent == null)
		{
			parent = gameObject.GetComponent<Creature>();
		}
		
		// The new sprite is parented to the anchor at zero offset, so the anchor's animations
		// carry it.
		hammerSprite = (GameObject)Instantiate(playerComponent.CurrentHammer.HammerSprite, parent.AnchorHammer.transform.position, Quaternion.identity);
		hammerSprite.transform.parent = parent.AnchorHammer.transform;
		hammerSprite.transform.localPosition = Vector3.zero;
		hammerSprite.transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Setting charging to false ends the ChargeHammer loops at their next step.
	/// </summary>
	public void Abort()
	{
		charging = false;
		chargeLevel = 0f;
		superChargeLevel = 0f;
		parent.AnchorHammer.GetComponent<Animation>().Stop();
		resetHammer();
	}

	private void HammerKnockBack(GameObject targetObject)
	{
		if (parent == null)
		{
			return;
		}
		
		// An airborne hit stops horizontal motion and any fall: velocity y of -5 becomes 0, while
		// an upward 3 is kept.
		if (!parent.Motor.IsGrounded())
		{
			float yVelocity = parent.Motor.movement.velocity.y;
			if(yVelocity < 0)
			{
				yVelocity = 0;
			}
			parent.Motor.SetVelocity(new Vector3(0, yVelocity, 0));
		}
	}
	
	public void OnHammerCollider(Collider other)
	{
		if (characterAnimator.SwingLock)
		{
			// Created lazily; AttackAnimationComplete empties it, so each collider can be hit
			// again on the next swing.
			if (hammerList == null) {
				hammerList = new Dictionary<Collider, bool>();
}
			
			// Three lines below put this here to stop dupes of logic happening.
			if(hammerList.ContainsKey(other))
				return;
			else
				hammerList.Add(other, true);
			
			Hammer hammer = playerComponent.CurrentHammer;
			
			int damage = CoreSystems.Constants.HAMMER_DAMAGE;
			if (lastSwingLevel == HammerChargeLevel.charged)
			{
				damage = CoreSystems.Constants.HAMMER_CHARGED_DAMAGE;
			}
			else if (lastSwingLevel == HammerChargeLevel.supercharged)
			{
				damage = CoreSystems.Constants.HAMMER_SUPER_CHARGED_DAMAGE;
			}
			
			// The hammer's damageBoost adds to whichever base damage the swing level picked.
			damage += hammer.damageBoost;
			
			// destructible walls and other creatures taking damage
			Creature damagableCreature = other.gameObject.GetComponent<Creature>();
			if (damagableCreature != null && damagableCreature.creatureFaction != parent.creatureFaction)
			{
				HammerImpact(other.transform.position);
				damagableCreature.wasHurt(gameObject.transform.position, damage, DamageType.Hammer);
				HammerKnockBack(other.gameObject);
			}
			
			Button button = other.gameObject.GetComponent<Button>();
			if (button != null)
			{
				HammerImpact(other.transform.position);
				button.Toggle(playerComponent.CurrentHammer.HammerElement);
			}
			
			GenericHammerButton genericHammerButton = other.GetComponent<GenericHammerButton>();
			if (genericHammerButton != null)
			{
				HammerImpact(other.transform.position);
				genericHammerButton.trigger.Trigger((lastSwingLevel));
			}
			
			Grenade grenade = other.GetComponent<Grenade>();
			if (grenade != null)
			{
				HammerImpact(other.transform.position);
				// The cast gives 100 plus 100 per step of the level's enum value; the extra factor
				// of 100 turns it into the impulse Grenade.Knocked applies.
				float knockPower = 100 + (int)lastSwingLevel * 100;

				grenade.Knocked(gameObject, knockPower * 100 * hammer.grenadeKnockbackMultiplyer);
			}
			
			SpikeBall spike = other.GetComponent<SpikeBall>();
			if (spike != null)
			{
				// enemies CAN hurt enemy spikeballs, but don't break the enemy's own spikeball they created
				if(spike.Projectile.ProjectileFaction != parent.creatureFaction || spike.Projectile.setFactionToPlayer)
				{
					HammerImpact(other.transform.position);
					
					float knockPower = 100 + (int)lastSwingLevel * 100;
					// The same level power as for grenades, scaled by 140 and the hammer's ball
					// multiplier.
					spike.HitByHammer(damage, gameObject, knockPower * 140 * hammer.ballKnockbackMultiplyer);
					
					HammerKnockBack(other.gameObject);
				}
			}
			
			Projectile projectile = other.GetComponent<Projectile>();
			if (projectile != null)
			{
				if (projectile.knockable || (projectile.knockableByFireHammer && playerComponent.CurrentHammer.HammerElement == Element.fire))
				{
					// A projectile owned by this creature is never knocked back by it.
					if (!projectile.DisableSimpleProjectile && projectile.parent != parent)
					{
						if (projectile.breakOnKnock)
							projectile.Impact();
						else
							KnockProjectile(projectile);
					}
				}
			}
			
			if (other.GetComponent<BreakableCrystal>())
			{
				HammerImpact(other.transform.position);
				other.GetComponent<BreakableCrystal>().Impact(lastSwingLevel,
					playerComponent.CurrentHammer.HammerElement);
				HammerKnockBack(other.gameObject);
			}
			
		}
		else
		{
			Projectile projectile = other.GetComponent<Projectile>();
			if (projectile != null)
			{
				if (projectile.knockable || (projectile.knockableByFireHammer && playerComponent.CurrentHammer.HammerElement == Element.fire))
				{
					if (!projectile.DisableSimpleProjectile && projectile.parent != parent)
					{
					}
				}
			}
		}
	}
	
	public void KnockProjectile(Projectile p)
	{
		HammerImpact(p.gameObject.transform.position);
		p.Knocked(parent.gameObject, 1);
		p.parent = parent;
	}
	
	void HammerImpact(Vector3 otherPosition)
	{
		// Effects appear midway between the struck object and this creature.
		Vector3 position = otherPosition + ((transform.position - otherPosition) / 2);
		Hammer hammer = playerComponent.CurrentHammer;
		GameObject impactObject = null;
		AudioClip[] impactSound = null;

        // Effect and sound follow the level of the swing, since ReleaseAttack zeroes the live
        // charge values before the swing hits.
        if(lastSwingLevel != HammerChargeLevel.normal)
        {
            if(lastSwingLevel == HammerChargeLevel.supercharged)
            {
                impactObject = hammer.HammerHitSuperChargedEffect;
                impactSound = hammer.HammerHitSuperChargedSfx;
            }
            else
            {
                impactObject = hammer.HammerHitChargedEffect;
                impactSound = hammer.HammerHitChargedSfx;
            }
        }
        else
        {
            impactObject = hammer.HammerHitEffect;
            impactSound = hammer.HammerHitSfx;
        }

		CoreSystems.SoundManager.PlaySoundEffect(impactSound, transform.position);
		Instantiate(impactObject, position, Quaternion.identity);
	}
	
	public void AttackAnimationComplete()
	{
		if (hammerList != null) {
			hammerList.Clear();
}
		parent.AnchorHammer.GetComponent<Animation>().Stop();
		
		// Attacks are only allowed again once the swing animation reports completion.
		parent.CanAttack = true;
		resetHammer();
		// Restarts the attack if the button is still held, which is how holding through a swing
		// begins a charge.
		ReEnable();
	}
	
	void resetHammer()
	{
		parent.AnchorHammer.transform.localPosition = initialHammerPosition;
		parent.AnchorHammer.transform.localRotation = initialHammerRotation;
	}
	
	public void ReEnable()
	{
		// Charging needs the button held, the charge ability in PlayerData and a hammer that
		// allows charging.
		if (holdingAttackButton && CoreSystems.PlayerData.HasHammerCharge && playerComponent.CurrentHammer.HasChargeAbility)
		{
			PressAttack();
		}
	}
	
	public void PressAttack()
	{
		// True only when this call comes from ReEnable while the button is still held; a fresh
		// press follows ReleaseAttack, which cleared the flag.
		bool reHit = holdingAttackButton;
		holdingAttackButton = true;
		
		
		if (!characterAnimator.SwingLock && !characterAnimator.HurtLock && parent.CanAttack)
		{
			// player is not swinging nor is he attacking, is he able to swing his hammer?
			if (playerComponent != null && playerComponent.CurrentHammer == null)
			{
				// don't have a current hammer, have we been given one but just not selected it yet?
				if (CoreSystems.PlayerData.HasAtLeastOneHammer)
				{
					// With no hammer selected yet, the first unlocked one in the inventory is
					// chosen so the swing can go ahead.
					playerComponent.SelectLowestHammer();
				}
				else
				{
					return;
				}
			}
			
			// just as sanitary check.
			if (CoreSystems.PlayerData.HasAtLeastOneHammer)
			{
				if(CoreSystems.PlayerData.HasHammerCharge && reHit && playerComponent.CurrentHammer.HasChargeAbility)
				{
					//  Player is holding attack button and is able to charge, but he is not charging currently,
					//  spin up charge shieldmode!
					charging = true;
					// CanAttack stays false through the charge; ReleaseAttack's swing ends in
					// AttackAnimationComplete, which restores it.
					parent.CanAttack = false;
					StartCoroutine(ChargeHammer());
				}
				else
				{
					// This is hammer swing with a new button press.
					
					// Player is not charging, start attack cycle.
					
					parent.CanAttack = false;
					charging = false;
					lastSwingLevel = HammerChargeLevel.normal;
					characterAnimator.StartSwing();
					// Needs hammerSprite, so ChangedHammer must have run before the first swing.
					addSwingTrail();
					parent.AnchorHammer.GetComponent<Animation>().Play(playerComponent.hammerSwing.name);
					if (playerComponent.CurrentHammer.HammerSwosh != null)
					{
						CoreSystems.SoundManager.PlaySoundEffect(playerComponent.CurrentHammer.HammerSwosh, transform.position);
					}
					
					if (playerComponent.CurrentHammer.firesProjectileEverySwing)
					{
						Hammer hammer = playerComponent.CurrentHammer;
						// canSpawnProjectile here is computed but unused; the projectile always spawns.
						bool canSpawnProjectile = !CoreSystems.RaycastWalls(parent.transform.position, parent.AnchorProjectile.transform.position);
						GameObject o = (GameObject)Instantiate(hammer.Projectile, parent.AnchorProjectile.transform.position, Quaternion.identity);
						Projectile p = o.GetComponent<Projectile>();
						p.SetDir(characterAnimator.xDir);				
						p.speed = new Vector3(characterAnimator.xDir,0,0).normalized;	
						p.speed = p.speed * hammer.projectileVelocity;
						p.parent = parent;
						
					}
				}
			}
			
		} 
	}
	
	public void addSwingTrail()
	{
		GameObject trail = (GameObject)Instantiate(playerComponent.CurrentHammer.SwingTrailEffect);
		
		trail.transform.parent = hammerSprite.transform;
		// The trail sits 8.5 units along the sprite's local up axis.
		trail.transform.localPosition = new Vector3(0, 8.5f, 0);
		trail.transform.localRotation = Quaternion.identity;
		currentTrail = trail;
		
	}
	
	public void ReleaseAttack()
	{
		holdingAttackButton = false;
		
		if (CoreSystems.PlayerData.HasAtLeastOneHammer && CoreSystems.PlayerData.HasHammerCharge && playerComponent.CurrentHammer.HasChargeAbility)
		{
			// A release that comes when no charge is running changes nothing but the held flag.
			if (!characterAnimator.SwingLock && !characterAnimator.HurtLock && charging)
			{
				// we were just building towards an attack.	
				
				characterAnimator.StartSwing();
				addSwingTrail();
				parent.AnchorHammer.GetComponent<Animation>().Play(playerComponent.hammerSwing.name);
				if (playerComponent.CurrentHammer.HammerSwosh != null)
				{
					CoreSystems.SoundManager.PlaySoundEffect(playerComponent.CurrentHammer.HammerSwosh, transform.position);
				}
				
				
				// Below a full first charge level the release is a plain swing with no projectile.
				if (chargeLevel >= 1)
				{
					// player has successfully charged at least to level one before released.  She can throw a grenade / the ring.
					bool canSpawnProjectile = !CoreSystems.RaycastWalls(parent.transform.position, parent.AnchorProjectile.transform.position);
					// A wall between the body and the projectile anchor blocks the throw, unless
					// the hammer looks for destructible tiles and one lies within 16 units of the
					// anchor.
					if (!canSpawnProjectile && playerComponent.CurrentHammer.lookForDestructibleTiles)
					{
						Collider[] hitColliders = Physics.OverlapSphere(parent.AnchorProjectile.transform.position, 16);
						for (int i = 0; i < hitColliders.Length; i++)
						{
							DestructibleWall wall = hitColliders[i].gameObject.GetComponent<DestructibleWall>();
							if (wall != null)
							{
								canSpawnProjectile = true;
								break;
							}
						}
					}
					
					
					GameObject impactObject = null;
					AudioClip impactSound = null;

					Hammer hammer = playerComponent.CurrentHammer;
					
					// The super projectile needs a full second level; otherwise the normal
					// projectile is used.
					if (superChargeLevel < 1)
					{
						if (hammer.Projectile != null)
						{
							if (canSpawnProjectile)
							{
								GameObject o = (GameObject)Instantiate(hammer.Projectile, parent.AnchorProjectile.transform.position, Quaternion.identity);
								Projectile p = o.GetComponent<Projectile>();
								p.SetDir(characterAnimator.xDir);
								
								p.speed = new Vector3(characterAnimator.xDir,0,0).normalized;	
								p.speed = p.speed * hammer.projectileVelocity;
								p.parent = parent;
							}
							else
							{
								// With the throw blocked, only the projectile's impact effect and
								// sound are played at the anchor.
								impactObject = hammer.Projectile.GetComponent<Projectile>().ImpactEffectPrefab;
								impactSound = hammer.Projectile.GetComponent<Projectile>().impactSfx;
							}
						}
					}
					else
					{
						// throw a big fucking grenade
						if (hammer.SuperProjectile != null)
						{
							if (canSpawnProjectile)
							{
								GameObject o = (GameObject)Instantiate(hammer.SuperProjectile, parent.AnchorProjectile.transform.position, Quaternion.identity);
								Projectile p = o.GetComponent<Projectile>();
								p.SetDir(characterAnimator.xDir);
								
								p.speed = new Vector3(characterAnimator.xDir, 0, 0).normalized;
								p.speed = p.speed * hammer.projectileSuperVelocity;
								p.parent = parent;

							}
							else
							{
								impactObject = hammer.SuperProjectile.GetComponent<Projectile>().ImpactEffectPrefab;
								impactSound = hammer.SuperProjectile.GetComponent<Projectile>().impactSfx;
							}
						}
					}

					if (!canSpawnProjectile)
					{
						if (impactObject != null)
						{
							Instantiate(impactObject, parent.AnchorProjectile.transform.position, Quaternion.identity);
						}

						if (impactSound != null)
						{
							CoreSystems.SoundManager.PlaySoundEffect(impactSound, transform.position);
						}
					}
				}
				
				// reset the swing as we've charged the last hammer
				lastSwingLevel = HammerChargeLevel.normal;
				// chargeLevel 1 with superChargeLevel 0.4 gives charged; superChargeLevel 1 gives
				// supercharged; chargeLevel 0.7 stays normal.
				if (superChargeLevel < 1)
				{
					if (chargeLevel >= 1)
					{
						lastSwingLevel = HammerChargeLevel.charged;
					}
				}
				else
				{
					lastSwingLevel = HammerChargeLevel.supercharged;
				}
				
				chargeLevel = 0;
				superChargeLevel = 0;
				charging = false;
				
			}
			
		} 
	}

	/// <summary>
	/// Fills chargeLevel from 0 to 1 over HAMMER_CHARGE_TIME seconds of fixed steps, then
	/// superChargeLevel over SUPER_HAMMER_CHARGE seconds if the player has the super charge. It
	/// stops early when charging turns false.
	/// </summary>
	IEnumerator ChargeHammer()
	{
		parent.AnchorHammer.GetComponent<Animation>().Play(playerComponent.hammerCharge.name);
		
		chargeLevel = 0;
		superChargeLevel = 0;
		
		
		if (playerComponent != null)
		{
			Hammer hammer = playerComponent.CurrentHammer;
			
			// The charge effects get a back reference to this component and hang under the charge
			// anchor.
			ChargeEffect effect = (ChargeEffect)Instantiate(hammer.ChargeEffect);
			effect.hammerWeapon = this;
			effect.gameObject.transform.parent = parent.AnchorHammerCharge.transform;
			effect.gameObject.transform.localPosition = new Vector3(0, 0, 0);
			
			if (CoreSystems.PlayerData.HasSuperHammerCharge)
			{
				ChargeEffect sEffect = (ChargeEffect)Instantiate(hammer.SuperChargeEffect);
				sEffect.hammerWeapon = this;
				sEffect.gameObject.transform.parent = parent.AnchorHammerCharge.transform;
				sEffect.gameObject.transform.localPosition = new Vector3(0, 0, 0);
			}
		}
		
		float time = 0;
		while(charging)
		{
			time += Time.fixedDeltaTime;
			// With a charge time of 1 and a fixed step of 0.02, the level reaches 1 after 50 steps
			// and is capped there.
			chargeLevel = time / CoreSystems.Constants.HAMMER_CHARGE_TIME;
			if (chargeLevel >= 1)
			{
				chargeLevel = 1;
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		
		if (CoreSystems.PlayerData.HasSuperHammerCharge)
		{
			time = 0;
			while(charging)
			{
				time += Time.fixedDeltaTime;
				superChargeLevel = time / CoreSystems.Constants.SUPER_HAMMER_CHARGE;
				if (superChargeLevel >= 1)
				{
					superChargeLevel = 1;
					break;
				}
				yield return new WaitForFixedUpdate();			
			}		
		}
	}
	
	public bool IsCharging()
	{
		return charging;
	}
}
