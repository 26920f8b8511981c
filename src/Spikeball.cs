/*
 * Drives a physics-based rolling hazard that carries hit points and shows damage through sprite
 * stages. Start reads the Projectile component on the same object for direction, takes damage as
 * the starting hp, and applies the launch force and spin. Hits from projectiles, hammers, tiles,
 * crystals, creatures and other spikeballs all go through reduceHp, which advances the sprite
 * stage, flashes and spawns debris, or calls destruct once hp reaches zero. destruct runs once,
 * spawning effects, loot and the Projectile's death spawns before destroying the object.
 * FixedUpdate adds gravity and either spin or periodic player seeking, and ends the ball after its
 * lifetime.
 */
using System;

using UnityEngine;

public class SpikeBall : Destructive
{
    public float addTorque;
    /// <summary>
    /// Horizontal velocity change applied once in Start, signed by xDir.
    /// </summary>
    public float AddForce;
    /// <summary>
    /// Copied from the Projectile in Start; it signs the launch force and every torque.
    /// </summary>
    public int xDir;
    public bool LimitedLifeTime = true;
    /// <summary>
    /// Seconds of fixed time before destruct; Knocked resets the count.
    /// </summary>
    public float lifeTime;
    private float accTime;
    /// <summary>
    /// Added as y acceleration every fixed step, times GravityModifier, which fluids change.
    /// </summary>
    public float Gravity;
    public float GravityModifier = 1;

    public Color impactFlashColor;
    public GameObject deathEffectPrefab;
    public GameObject additionalDeathEffectPrefab;
    public CameraShakeOnDestruct shake;
    /// <summary>
    /// Projectile on the same object; it supplies faction, parent and xDir.
    /// </summary>
    private Projectile projectile;

    public Projectile Projectile
    {
        get
        {
            return projectile;
        }
    }

    /// <summary>
    /// Damage stages from intact to worst; only the one at spriteIndex is active, and the index
    /// only grows.
    /// </summary>
    public GameObject[] sprites;
    private int spriteIndex;

    /// <summary>
    /// Starts at damage; reduceHp lowers it and destructs at zero or below.
    /// </summary>
    private int currentHp;

    public GameObject DebrisEffect;
    public GameObject DebrisEffectFinal;
    public GameObject HitEffect;

    public AudioClip[] hitSfx;

    //used to determine other effects
    public bool isSuper;
    /// <summary>
    /// Set after a clash with another spikeball, so this ball's destruct skips the Projectile's
    /// death spawns.
    /// </summary>
    private bool disableSpawnOnDeath = false;
    /// <summary>
    /// Keeps destruct from running twice before the deferred destroy.
    /// </summary>
    private bool destructed = false;
    public float knockPowerMultiplier = 1;

    //homing

    public bool seeksTarget;
    public bool alignWithDirection;
    /// <summary>
    /// Seconds of real time between seek boosts, measured with realtimeSinceStartup, so time scale
    /// does not affect it.
    /// </summary>
    public float targetSeekingCooldown;
    public float targetSeekingForce;
    public ForceMode forceMode = ForceMode.Acceleration;
    public bool moveInGridPattern;
    public bool useRandomDirection;
    /// <summary>
    /// Chance in thousandths: 250 picks a random direction on about a quarter of boosts.
    /// </summary>
    public float useRandomDirectionProbabilityPpt; //pft - per thousand

    //drops
    public bool dropsLoot;
    public int dropsGold;

    //destructibles
    public bool inDestructible;

    // no dmg 
    public bool dealsNoDamage;

    //don't trigger grenades
    public bool dontTriggerGrenades;

    //float
    public float floatPower;
    private bool isInFluid;

    private float lastTargetSeek;
    /// <summary>
    /// Only when set does a boost record its time; otherwise lastTargetSeek stays at zero and, once
    /// targetSeekingCooldown seconds of real time have passed since startup, a boost fires every
    /// fixed step.
    /// </summary>
    public bool useLastTargetSeek;

    /// <summary>
    /// Zeroes velocity before each boost, so the new push alone sets the motion.
    /// </summary>
    public bool resetSpeedEachBoost;

    public Vector3 deathEffectOffset;

    /// <summary>
    /// Lets the ball damage creatures without losing hp itself.
    /// </summary>
    public bool takesNoDamageOnHitCreature;

    void Start()
    {
        projectile = this.gameObject.GetComponent<Projectile>();

        if (projectile != null)
        {
            xDir = projectile.xDir;
            // currentHp is set only when a Projectile is present; otherwise it stays 0 and the
            // first positive damage destructs the ball.
            currentHp = damage;
        }

        if (rigidbody != null)
        {
            // VelocityChange sets the launch speed directly, ignoring mass.
            rigidbody.AddForce(AddForce * xDir, 0, 0, ForceMode.VelocityChange);
            rigidbody.AddTorque(new Vector3(0, 0, addTorque * xDir));
        }

        //deactivate all other sprites
        for (int i = 0; i < sprites.Length; ++i)
        {
            // Only the sprite at spriteIndex, 0 at start, stays active.
            if (i != spriteIndex)
            {
                sprites[i].SetActiveRecursively(false);
            }
        }
    }

    void OnEnterFluidBody()
    {
        isInFluid = true;

        GravityModifier = CoreSystems.Constants.SPIKEBALL_FLUIDS_GRAVITY_MODIFIER;

        // Entering fluid slows the ball once by 15% and switches to the fluid gravity modifier
        // until exit resets it to 1.
        rigidbody.velocity *= 0.85f;
    }

    void OnExitFluidBody()
    {
        isInFluid = false;

        GravityModifier = 1;
    }


    public void reduceHp(int theDamage)
    {
        if (inDestructible == true)
        {
            return;
        }

        currentHp -= theDamage;

        if (currentHp <= 0)
        {
            destruct();
        }
        else
        {
            // Each stage covers damage / sprites.Length hp. With damage 12 and 3 sprites a stage
            // is 4: hp 10 gives 3 - 1 - (int)1.5 = 1, and hp 7 gives 3 - 1 - 0 = 2.
            float onePortion = this.damage / sprites.Length;

            int newSpriteIndex = sprites.Length - 1 - (int)(currentHp / onePortion - 1);
            
            // The stage only moves forward; skipping more than one stage, as from 0 to 2, counts
            // as a large impact with the longer flash.
            if (newSpriteIndex > spriteIndex)
            {
                sprites[spriteIndex].SetActiveRecursively(false);
                sprites[newSpriteIndex].SetActiveRecursively(true);

                if (newSpriteIndex - spriteIndex > 1)
                {
                    spriteIndex = newSpriteIndex;

                    OnLargeImpact();

                    GameObject.Instantiate(DebrisEffect, transform.position, Quaternion.identity);

                    if (HitEffect != null)
                    {
                        GameObject.Instantiate(HitEffect, transform.position + new Vector3(0, 0, -5), Quaternion.identity);
                    }
                }
                else
                {
                    spriteIndex = newSpriteIndex;

                    OnSmallImpact();

                    GameObject.Instantiate(DebrisEffect, transform.position, Quaternion.identity);

                    if (HitEffect != null)
                    {
                        GameObject.Instantiate(HitEffect, transform.position + new Vector3(0, 0, -5), Quaternion.identity);
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        //gravity and add spin
        if (rigidbody != null
            && seeksTarget == false)
        {
            rigidbody.AddForce(new Vector3(0, Gravity * GravityModifier, 0), ForceMode.Acceleration);
            rigidbody.AddTorque(new Vector3(0, 0, addTorque * xDir));

            if (isInFluid == true 
                && floatPower > 0)
            {
                rigidbody.AddForce(new Vector3(0, floatPower, 0), ForceMode.Acceleration);
            }
        }

        if (rigidbody != null
            && seeksTarget == true)
        {
            rigidbody.AddForce(new Vector3(0, Gravity * GravityModifier, 0), ForceMode.Acceleration);

            //seek
            if (lastTargetSeek + targetSeekingCooldown < Time.realtimeSinceStartup)
            {
                if (resetSpeedEachBoost == true)
                {
                    rigidbody.velocity = Vector3.zero;
                }

                var seek = Vector3.zero;

                if (CoreSystems.GameMaster.PlayerObject != null)
                {
                    // Points from the player to the ball; the force below is negated so it pushes
                    // toward the player.
                    seek = this.transform.position - CoreSystems.GameMaster.PlayerObject.transform.position;
                }
                else
                {
                    // With no player, a random direction is used; the int overload of Random.Range
                    // gives -10 to 9, and a zero vector normalizes to zero, so that boost pushes
                    // nothing.
                    seek = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0);
                }

                //use random direction by chance
                if (useRandomDirection == true 
                    && UnityEngine.Random.Range(0, 1000) < this.useRandomDirectionProbabilityPpt)
                {
                    seek = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0);
                }

                seek.Normalize();

                if (moveInGridPattern == true)
                {
                    // Grid mode keeps only the dominant axis: (0.8, 0.6) becomes (1, 0); on a tie,
                    // x is dropped.
                    if (Mathf.Abs(seek.x) > Mathf.Abs(seek.y))
                    {
                        seek.y = 0;
                    }
                    else
                    {
                        seek.x = 0;
                    }

                    seek.Normalize();
                }

                rigidbody.AddForce(seek * targetSeekingForce * (-1f), forceMode);

                if (alignWithDirection == true)
                {
                    // Turns the ball to face the direction it is pushed.
                    transform.forward = seek * (-1f);
                }

                //cooldown
                if (useLastTargetSeek)
                {
                    lastTargetSeek = Time.realtimeSinceStartup;
                }
            }
        }

        //limited lifetime
        if (LimitedLifeTime == true)
        {
            accTime += Time.fixedDeltaTime;

            // Ends the ball once accTime reaches lifeTime, even when inDestructible is set.
            if (accTime >= lifeTime)
            {
                destruct();
            }
        }
    }

    protected override void destruct()
    {
        // Destroy is deferred to the end of the frame, so a later call in the same frame is ignored.
        if (destructed == true)
        {
            return;
        }
        destructed = true;

        // Death effects go to the position plus deathEffectOffset; the Projectile's death spawns
        // ignore the offset.
        GameObject.Instantiate(deathEffectPrefab, transform.position + deathEffectOffset, Quaternion.identity);

        if (additionalDeathEffectPrefab != null)
        {
            GameObject.Instantiate(additionalDeathEffectPrefab, transform.position + deathEffectOffset, Quaternion.identity);
        }

        GameObject.Instantiate(DebrisEffectFinal, transform.position + deathEffectOffset, Quaternion.identity);

        // Reads the sibling Projectile for its impact sound and death spawns.
        Projectile p = this.gameObject.GetComponent<Projectile>();

        //impact sound
        if (p.impactSfx != null)
        {
            CoreSystems.SoundManager.PlaySoundEffect(p.impactSfx, this.transform.position);
        }

        CoreSystems.PlayerCamera.ShakeCamera(shake, this.transform.position);

        //death effect
        if (p.spawnOnDeath != null && disableSpawnOnDeath == false)
        {
            foreach (var go in p.spawnOnDeath)
            {
                GameObject.Instantiate(go, transform.position, Quaternion.identity);
            }
        }

        if (dropsLoot == true)
        {
            CoreSystems.GameMaster.DropHealthOrGrenadesAtPosition(this.transform.position, false);
        }

        if (dropsGold > 0)
        {
            CoreSystems.GameMaster.DropGoldAtPosition(dropsGold, this.transform.position);
        }

        GameObject.Destroy(this.gameObject);
    }

    public override void HitCreature(Creature creature)
    {
        if (this.dealsNoDamage == true)
        {
            //spikeballs in blocks do nothing
            return;
        }

        //damage
        if (creature != projectile.parent
            && creature.creatureFaction != projectile.ProjectileFaction)
        {
            //takes as much damage as it has
            var hpSpent = currentHp;

            // The creature takes at most its remaining hp, and the ball loses that much, or all
            // its hp if the creature breaks spikeballs. Ball hp 10 against creature hp 4: the
            // creature takes 4 and the ball drops to 6, or to 0 and destructs when breaksSpikeBall
            // is set.
            var damageToCreature = Mathf.Min(creature.currentHp, hpSpent);

            var damageTaken = creature.breaksSpikeBall == true ? hpSpent : damageToCreature;

            if (takesNoDamageOnHitCreature == false)
            {
                reduceHp(damageTaken);
            }

            creature.wasHurt(this.transform.position, damageToCreature, DamageType.Normal);
        }
    }

    //persistent knock
    public void HitByHammer(int damage, GameObject agent, float power)
    {
        // Damage comes first; a finishing blow still gets its knock because Destroy is deferred.
        reduceHp(damage);

        Knocked(agent, power);
    }

    //persistent knock
    public void Knocked(GameObject agent, float power)
    {
        var direction = this.transform.position - agent.transform.position;
        direction.Normalize();
        // Impulse away from the agent, scaled by power and knockPowerMultiplier; unlike
        // Projectile.Knocked, the z component is kept.
        rigidbody.AddForce(direction * power * knockPowerMultiplier, ForceMode.Impulse);

        accTime = 0; //don't disappear

    }

    void OnDestroyDestructibleTile()
    {
        // Takes a fixed amount of damage and plays a random hit sound when any are set.
        reduceHp(CoreSystems.Constants.SPIKEBALL_DAMAGE_FROM_TILE_DESTRUCTION);

        if (hitSfx != null && hitSfx.Length > 0)
        {
            CoreSystems.SoundManager.PlaySoundEffect(hitSfx, this.transform.position);
        }
    }

    void OnSmallImpact()
    {
        var flasher = sprites[spriteIndex].GetComponent<SpriteFlasher>();

        if (flasher != null)
        {
            // Small stage changes get the shorter 0.3 flash on the now-active sprite.
            flasher.FlashColor(impactFlashColor, 0.3f);
        }
        else
        {
            Debug.LogError("found no SpriteFlasher");
        }
    }

    void OnLargeImpact()
    {
        var flasher = sprites[spriteIndex].GetComponent<SpriteFlasher>();

        if (flasher != null)
        {
            // Large stage changes get the longer 0.5 flash.
            flasher.FlashColor(impactFlashColor, 0.5f);
        }
        else
        {
            Debug.Log("found no SpriteFlasher");
        }
    }

    public override void HitBreakableCrystal(BreakableCrystal c)
    {
        // Breaks the crystal as a supercharged, element-free hit and takes fixed damage in return.
        OnLargeImpact();
        c.Impact(HammerChargeLevel.supercharged, Element.none);
        reduceHp(CoreSystems.Constants.SPIKEBALL_DAMAGE_FROM_CRYSTAL_DESTRUCTION);
    }

    public override void HitSpikeBall(SpikeBall spikeBall)
    {
        var otherProj = spikeBall.Projectile;

        if (otherProj.ProjectileFaction != this.projectile.ProjectileFaction)
        {
            // Both balls lose the smaller hp, so the weaker one breaks, or both on a tie: hp 5
            // against hp 8 leaves 0 and 3.
            var damPoss = Mathf.Min(spikeBall.currentHp, this.currentHp);

            spikeBall.reduceHp(damPoss);
            this.reduceHp(damPoss);

            // Set on this ball only, and stays set even if this ball survives the clash.
            this.disableSpawnOnDeath = true;
        }
    }

    public override Faction getFaction()
    {
        // Faction comes from the Projectile, which means the parent's faction when the ball has a
        // parent.
        return projectile.ProjectileFaction;
    }
}
