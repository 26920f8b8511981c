/*
 * Moves a projectile by hand each physics step and decides what happens on each trigger contact.
 * FixedUpdate adds forceOverTime and optional homing to speed, clamps it, and adds it straight to
 * the position, scaled inside fluids. OnTriggerEnter sorts the touched object by its components
 * and either damages, knocks, bounces, ignores or ends the projectile. Every ending goes through
 * impact, which plays effects once and destroys the object. SetDir flips the horizontal speed and
 * sprite, and the spawner path calls it right after Instantiate.
 */
using System;

using UnityEngine;

public class Projectile : MonoBehaviour
{
    public GameObject sprite;
    public GameObject effect;
    public float spriteZRotation;
    public Element element;
    public int damage;
    public bool isWeakDamage;
    public bool isBouncySpecial;
    /// <summary>
    /// Lets a player melee swing or a hammer spot knock this projectile; even when false, a fire
    /// hammer may still knock it if knockableByFireHammer is set.
    /// </summary>
    public bool knockable = true;
    public bool knockableByFireHammer = true;

    /// <summary>
    /// Added to the position once per fixed step, so it is in units per step, not per second;
    /// SetDir multiplies its x by the direction.
    /// </summary>
    public Vector3 speed;
    /// <summary>
    /// Added to speed every fixed step, acting as a constant per-step acceleration.
    /// </summary>
    public Vector3 forceOverTime;
    /// <summary>
    /// Zero or less disables the speed clamp.
    /// </summary>
    public float maxSpeed;
    public bool limitLifetime;
    /// <summary>
    /// Seconds, counted with fixedDeltaTime only when limitLifetime is set; passing it ends the
    /// projectile through impact.
    /// </summary>
    public float lifeTime;
    private float lifeTimeCounter;
    /// <summary>
    /// When set, a lifetime ending skips impact visuals, sounds, death spawns and the bouncy
    /// special, but still fades the particle effect and destroys the object.
    /// </summary>
    public bool lifeTimeDeathIsSilent;
    
    public GameObject target;
    /// <summary>
    /// Length of the unit vector toward target that is added to speed each step; maxSpeed then
    /// bounds the result.
    /// </summary>
    public float targetSeekIntensity;
    public GameObject ImpactEffectPrefab;

    public GameObject[] spawnOnDeath;

    public bool IsSpawner;
    public Projectile[] ProjectilePrefabs;

    public bool DisableSimpleProjectile = false;

    /// <summary>
    /// Direction sign stored by SetDir and passed on to spawned children.
    /// </summary>
    public int xDir;

    public AudioClip launchSfx;
    public AudioClip impactSfx;

    public Creature parent;

    private Faction faction = Faction.Animals;
    /// <summary>
    /// A projectile with a parent always reports the parent's faction, so the stored value and
    /// setFactionToPlayer only matter for parentless projectiles.
    /// </summary>
    public Faction ProjectileFaction 
    {
        get
        {
            if (parent == null)
            {
                return faction;
            }
            else 
            {
                return parent.creatureFaction;
            }
        }
        set
        {
            faction = value;
        }
    }
    /// <summary>
    /// When set, a successful knock ends the projectile instead of deflecting it.
    /// </summary>
    public bool breakOnKnock;
    public bool doesZeroDamageToSpikeBall = false;

    public ProjectileFluidEffect[] fluidEffects;
    /// <summary>
    /// Fluid effect for the body the projectile is inside, set on trigger enter and cleared on
    /// exit; it scales movement and selects kill effects.
    /// </summary>
    private ProjectileFluidEffect currentFluidEffect = null;
    /// <summary>
    /// Keeps impact from running its effects more than once if several hits arrive before the
    /// deferred destroy.
    /// </summary>
    private bool impacted = false;
    public bool useProjectileLayer = false;
    public bool setFactionToPlayer = false;

    private void Start()
    {
        if (this.launchSfx != null)
        {
            CoreSystems.SoundManager.PlaySoundEffect(launchSfx, this.transform.position);
        }

        if (useProjectileLayer == true)
        {
            this.gameObject.layer = 14;
        }

        Debug.Log(this.gameObject.name + " layer:" + this.gameObject.layer);

        // A spawner only emits its prefabs: each child gets this object's direction and parent,
        // then this object is destroyed. Because Destroy is deferred, the rest of Start still runs
        // this frame.
        if (IsSpawner == true)
        {
            foreach (var prefab in ProjectilePrefabs)
            {
                var newProj = GameObject.Instantiate(prefab, this.transform.position, Quaternion.identity) as Projectile;

                // Runs right after Instantiate, before the child's own Start and first
                // FixedUpdate, so its first move already uses the flipped speed.
                newProj.SetDir(xDir);
                newProj.parent = parent;
            }
            GameObject.Destroy(this.gameObject);
        }

        if (setFactionToPlayer == true)
        {
            // Writes the backing field, which ProjectileFaction returns only when parent is null.
            faction = Faction.PLAYER;
        }
    }

    /// <summary>
    /// Returns the first configured effect whose medium matches the fluid type at the body's
    /// top-left, or null when none matches; with null the projectile moves through that fluid at
    /// normal pace.
    /// </summary>
    private ProjectileFluidEffect findFluidEffect(FluidBody f)
    {
        foreach (var e in fluidEffects)
        {
            if (e.medium == f.topLeft.FluidType)
            {
                return e;
            }
        }

        return null;
    }

    /// <summary>
    /// Multiplies speed.x by the direction and, for a negative one, turns the sprite 180 degrees
    /// around y and reverses its spin. A second call with -1 flips speed back, so it runs once per
    /// launch.
    /// </summary>
    public void SetDir(int theXDir)
    {
        xDir = theXDir;

        speed.x *= (theXDir);
        
        if (this.sprite != null)
        {
            if (xDir < 0)
            {
                sprite.transform.eulerAngles = new Vector3(sprite.transform.eulerAngles.x, 180, sprite.transform.eulerAngles.z);
                spriteZRotation *= -1;
            }
        }
    }

    void FixedUpdate()
    {
        // When disabled, the object is neither moved here nor reacts to triggers.
        if (DisableSimpleProjectile == true)
        {
            return;
        }

        //update speed
        speed += forceOverTime;

        if (target != null)
        {
            // Homing adds a fixed-length pull toward the target each step: intensity 0.1, speed
            // (0.5, 0, 0) and a target straight above give (0.5, 0.1, 0), so the path bends
            // gradually.
            Vector3 v = (target.transform.position - this.transform.position);
            v.Normalize();
            v *= targetSeekIntensity;
            speed += v;
        }

        // The clamp keeps the direction but caps the length: speed (3, 4, 0) with maxSpeed 2.5
        // becomes (1.5, 2, 0).
        if (maxSpeed > 0)
        {
            if (speed.magnitude > maxSpeed)
            {
                speed.Normalize();
                speed *= maxSpeed;
            }
        }

        //z should always stay in place
        speed = new Vector3(speed.x, speed.y, 0);

        //update position
        if (currentFluidEffect == null)
        {
            this.transform.position += speed;
        }
        else
        {
            // Only the displacement is scaled inside a fluid; the stored speed is unchanged, so
            // leaving the fluid restores the original pace.
            this.transform.position += speed * currentFluidEffect.speedModifier;
        }

        //rotate
        this.transform.eulerAngles += new Vector3(0, 0, spriteZRotation);

        // Spin above is in degrees per fixed step, and SetDir negates it for left-facing shots.
        if (limitLifetime == true)
        {
            lifeTimeCounter += Time.fixedDeltaTime;

            if (lifeTimeCounter > lifeTime)
            {
                // Passing wasLifeTime true lets lifeTimeDeathIsSilent suppress the effects.
                impact(null, true);
            }
        }
    }

    /// <summary>
    /// True only for a creature with a PlayerComponent whose current hammer has the fire element,
    /// and only when this projectile allows fire-hammer knocks.
    /// </summary>
    private bool isKnockableByFireHammer(Creature c)
    {
        var pc = c.gameObject.GetComponent<PlayerComponent>();
        return pc != null && knockableByFireHammer && pc.CurrentHammer.HammerElement == Element.fire;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (DisableSimpleProjectile == true)
        {
            return;
        }

        // All components are read first; the else-if chain below then picks one reaction in
        // priority order, so an object that has both a Creature and a Button is treated as a
        // creature.
        var c = other.gameObject.GetComponent<Creature>();
        var h = other.gameObject.GetComponent<HammerCollider>();
        var p = other.gameObject.GetComponent<Projectile>();
        var b = other.gameObject.GetComponent<Button>();
        var d = other.gameObject.GetComponent<DestructibleWall>();
        var m = other.gameObject.GetComponent<MirrorBouncer>();
        var f = other.gameObject.GetComponent<FluidBody>();
        var os = other.gameObject.GetComponent<OccupationSensor>();
        var ls = other.gameObject.GetComponent<LedgeSensor>();
        var t = other.gameObject.GetComponent<Trigger>();
        var spikeball = other.gameObject.GetComponent<SpikeBall>();
        var grenade = other.gameObject.GetComponent<Grenade>();
        var dcc = other.gameObject.GetComponent<DestructiveCollisionCache>();
        var ed = other.gameObject.GetComponent<EnemyDrop>();
        var sw = other.gameObject.GetComponent<ShockWave>();

        //on creature
        if (c == null)
        {
            //try collision delegator
            var cd = other.gameObject.GetComponent<CollisionDelegator>();
            // A collider that only delegates for a creature is resolved to the Creature on its
            // parent, so hits on it still count.
            if (cd != null
                && cd.parent != null)
            {
                c = cd.parent.GetComponent<Creature>();
            }
        }


        if (c != null)
        {
            // The shooter is never hit by its own projectile, which passes through without ending.
            if (c == parent)
            {
            }
            else //hit
            {
                //hammering
                if ((knockable == true || isKnockableByFireHammer(c))
                    && c.creatureFaction == Faction.PLAYER
                    && c.attackMode == AttackMode.melee
                    && c.JustPressedAttack == true
                   )
                {
                    if (breakOnKnock == true)
                    {
                        impact(null, false);
                    }
                    else
                    {
                        (c.mainWeapon as HammerWeaponComponent).KnockProjectile(this);
                    }
                }
                else
                {
                    //fire projectiles can't hurt fire elemental creatures
                    if (element == Element.fire
                        && c.immuneToFireDamage == true)
                    {
                        // Fire-immune creatures of another faction still take two thirds of the
                        // damage through hurtByFluid, truncated: damage 5 gives 3.
                        if (c.creatureFaction != ProjectileFaction)
                        {
                            c.hurtByFluid((int)(damage / 1.5f));
                        }
                    }
                    //ice projectiles can't hurt ice elemental creatures
                    else if (element == Element.frost
                        && c.immuneToFrostDamage == true)
                    {
                    }
                    //if weak, use hurt by fluid to not create bloodspray
                    else if (isWeakDamage == true)
                    {
                        c.hurtByFluid(damage);
                    }
                    else
                    {
                        c.wasHurt(this.transform.position, damage, DamageType.Normal);
                    }

                    // Every creature hit that is not a knock ends the projectile, including the
                    // frost-immune case that deals nothing.
                    impact(null, false);
                }
            }
        }
        else if (spikeball != null)
        {
            // Spikeballs of another faction, or player-flagged ones, lose half this damage by
            // integer division (damage 5 removes 2 hp) and stop the projectile; same-faction ones
            // let it pass.
            if (spikeball.Projectile.ProjectileFaction != this.ProjectileFaction || spikeball.Projectile.setFactionToPlayer == true)
            {
                if (doesZeroDamageToSpikeBall == false)
                {
                    spikeball.reduceHp(damage / 2);
                }
                impact(null, false);
            }
            else
            {
                //ignore
            }
        }
        else if (t != null || grenade != null || dcc != null)
        {
            // Triggers and destructive-collision caches never stop the projectile; a grenade stops
            // it only if it reacts to projectiles, and is knocked with power 100 × damage × its
            // multiplier, e.g. damage 2 and multiplier 1.5 give 300.
            if (grenade != null && grenade.reactsToProjectiles == true)
            {
                impact(null, false);
                grenade.Knocked(this.gameObject, 100 * damage * grenade.projectileKnockPowerMultiplier);
            }
        }
        else if (ls != null)
        {
            //ignore ledges
        }
        else if (b != null) //hit button
        {
            // The button receives the projectile's element before the projectile ends.
            b.Toggle(element);

            impact(null, false);
        }
        else if (p != null)
        {
            //do nothing when it's a projectile
        }
        else if (h != null) //hit hammer spot
        {
            //void hammering stuff
            if (h.owner.SwingLock == true && this.parent != h.owner.parent) //not our own
            {
                if (knockable == true || isKnockableByFireHammer(h.owner.GetComponent<Creature>()))
                {
                    if (breakOnKnock == true)
                    {
                        impact(null, false);
                    }
                    else
                    {
                        h.owner.KnockProjectile(this);
                    }
                }
            }

        }
        else if (d != null && d.destroyed == true)
        {
            //ignore destroyed walls
        }
        else if (m != null) //hit mirror
        {
            // The mirror bounce keeps the speed magnitude, takes the new direction from the
            // mirror, and does not end the projectile.
            speed = speed.magnitude * m.collide(speed.normalized);

            //fire projectiles stop a bit sooner
            if (element == Element.fire)
            {
                // Fire projectiles are snapped onto the mirror's position.
                transform.position = m.transform.position;
            }
        }
        else if (f != null) //hit fluid
        {
            // Entering fluid replaces any earlier fluid effect; a killing effect ends the
            // projectile with that fluid's visuals and sound.
            currentFluidEffect = findFluidEffect(f);

            if (currentFluidEffect != null
                && currentFluidEffect.kill == true)
            {
                impact(currentFluidEffect, false);
            }
        }
        else if (os != null)
        {
            //ignore
        }
        else if (ed != null)
        {
            // An enemy drop is logged as an error and the projectile carries on.
            Debug.LogError(this.gameObject.name + " collided with " + ed.gameObject.name);
        }
        else if (sw != null)
        {
            //ignore
        }
        else //wall or something
        {
            // Any collider that matches none of the branches above, such as a wall, ends the
            // projectile.
            impact(null, false);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (DisableSimpleProjectile == true)
        {
            return;
        }

        var f = other.gameObject.GetComponent<FluidBody>();

        if (f != null)
        {
            // Leaving any fluid body clears the effect, whichever body set it.
            currentFluidEffect = null;
        }
    }

    /// <summary>
    /// Entry point for other components to end the projectile, using the current fluid's kill
    /// effects when it is inside one.
    /// </summary>
    public void Impact()
    {
        impact(currentFluidEffect, false);
    }

    private void impact(ProjectileFluidEffect fluidEffect, bool wasLifeTime)
    {
        // Destroy is deferred to the end of the frame, so a later impact in the same frame is
        // ignored.
        if (impacted == true)
        {
            return;
        }
        impacted = true;

        bool isSilent = false;

        // Only a lifetime ending can be silent; every hit ending plays its effects.
        if (wasLifeTime == true && lifeTimeDeathIsSilent == true)
        {
            isSilent = true;
        }

        // A fluid's own kill visual and sound take precedence over the projectile's; both visuals
        // are offset by -32 on z.
        if (isSilent == false)
        {
            //normal
            if (fluidEffect != null && fluidEffect.killEffect != null)
            {
                GameObject.Instantiate(fluidEffect.killEffect, this.transform.position + new Vector3(0, 0, -32), Quaternion.identity);
            }
            else if (ImpactEffectPrefab != null)
            {
                GameObject.Instantiate(ImpactEffectPrefab, this.transform.position + new Vector3(0, 0, -32), Quaternion.identity);
            }

            //sound
            if (fluidEffect != null && fluidEffect.killSfx != null)
            {
                CoreSystems.SoundManager.PlaySoundEffect(fluidEffect.killSfx, this.transform.position);
            }
            else if (impactSfx != null)
            {
                CoreSystems.SoundManager.PlaySoundEffect(impactSfx, this.transform.position);
            }

            //death effect
            foreach (var go in spawnOnDeath)
            {
                GameObject.Instantiate(go, this.transform.position, Quaternion.identity);
            }

            // The bouncy special launches the player on impact, with separate x and y powers for
            // airborne and grounded; x follows the player's last horizontal move direction.
            if (isBouncySpecial == true)
            {
                var pl = CoreSystems.GameMaster.PlayerObject.GetComponent<Creature>();

                if (pl != null)
                {
                    if (pl.Motor.IsGrounded() == false)
                    {
                        pl.Motor.SetVelocity(new Vector3(pl.Motor.lastMoveDirectionX * CoreSystems.Constants.PLAYER_BOUNCY_SPECIAL_POWER_NOTGROUNDED_X,
                                                         CoreSystems.Constants.PLAYER_BOUNCY_SPECIAL_POWER_NOTGROUNDED_Y,
                                                         0));
                    }
                    else
                    {
                        pl.Motor.SetVelocity(new Vector3(pl.Motor.lastMoveDirectionX * CoreSystems.Constants.PLAYER_BOUNCY_SPECIAL_POWER_GROUNDED_X,
                                                         CoreSystems.Constants.PLAYER_BOUNCY_SPECIAL_POWER_GROUNDED_Y,
                                                         0));
                    }
                }
            }
        }

        //deactivate particles
        if (effect != null)
        {
            // The particle effect is detached so it outlives the projectile. It stops emitting on
            // itself and its children and is removed after 5 seconds, letting live particles fade.
            effect.transform.parent = null;
            
            //deactivate emission
            var particles = effect.GetComponents<ParticleSystem>();;

            foreach (ParticleSystem g in particles)
            {
                g.enableEmission = false;
            }

            //and from child
            var particles2 = effect.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem g in particles2)
            {
                g.enableEmission = false;
            }

            GameObject.Destroy(effect, 5);
        }

        GameObject.Destroy(this.gameObject);
    }

    //persistent knock
    public void Knocked(GameObject agent, float power)
    {
        // Deflects off the direction from the agent to the projectile, both taken in the z = 0
        // plane, and keeps the original speed magnitude.
        var direction = this.transform.position - agent.transform.position;
        direction.z = 0;
        direction.Normalize();

        float spd = speed.magnitude;

        var projSpd = speed.normalized;

        projSpd.z = 0;

        var newSpd = MirrorBouncer.calculateCollision(projSpd, direction, 0.5f);

        speed = newSpd * spd;
    }
}
