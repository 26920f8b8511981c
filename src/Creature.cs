/*
 * Drives one game character (player, enemy or barrel) and routes its damage, death and effects.
 * Setup order matters: initAnimatedSprite has to run before Start, because Start hands the sprite
 * it built to the CharacterAnimator and fills HP. Contacts reach OnTriggerEnter and
 * OnControllerColliderHit, which either damage this creature through wasHurt or pass it to the
 * touched drop, grenade, spike ball or ghost. wasHurt and hurtByFluid lower currentHp and call
 * Kill at zero. The hurt state disables control and attacks until HurtAnimationComplete turns them
 * back on. Player-only branches read HP, grenades and limits from CoreSystems game data.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Creature : MonoBehaviour {
	public Faction creatureFaction;
	public GameObject animatedSpritePrefab;
	public GameObject AnchorFeet;
	public GameObject AnchorHammer;
	public GameObject AnchorHammerCharge;
	public GameObject AnchorProjectile;
	public GameObject AnchorGrenade;
	public GameObject AnchorEffects;
	public GameObject AnchorFetchItem;
	public bool updateAnchorZPos;

	public bool isBarrel;
	public int dropsGoldPebblesUpTo;
	public int alwaysDropsGoldValue;

	public float GrenadeDamageModifier = 1.0f;
	public float HammerDamageModifier = 1.0f;

	public float hurtKnockback = 100f;

	public float ShockwaveForceModifier = 1.0f;
		
	public HurtMode hurtMode;
	public bool takesNoDamage;
	public bool listenToDestructOnTouch;
	public bool immuneToFluidsDamage;
	public bool immuneToWallDamage;
	public bool immuneToFireDamage;
	public bool immuneToFrostDamage;
	public bool immuneToShockWaves;
	public bool breaksSpikeBall = true;
	public CameraShakeOnDestruct shakeOnDeath;
	public CameraShakeOnDestruct shakeOnHurtPlayerOnly;
	public GameObject DeathEffect;
	public GameObject[] spawnOnDeath;

	public GameObject DoubleJumpEffectPrefab;
	public GameObject HealthGainEffectPrefab;

	public AttackMode attackMode;
	public Vector3 startRotation;
	public HammerCollider hammerCollider;

	public bool dealsDamageOnTouch;
	public int damageOnTouch;

	public Sequence deathSequence;
	
	/// <summary>
	/// Counts game time with Time.deltaTime while Update runs. Start resets it, and callers can
	/// clear it with ClearAliveTimer.
	/// </summary>
	private float aliveTimer = 0f;
	public float AliveTimer { get { return aliveTimer; } }
	public void ClearAliveTimer() { aliveTimer = 0f; }

	public int MaxHp;
	public int currentHp = 0;
	public int CurrentHp { get { return currentHp; } }
	/// <summary>
	/// Clamps only at the top, so a negative hp lowers currentHp without calling Kill. For the
	/// player, MaxHp is first reloaded from player data and one heal effect spawns, or two when hp
	/// is over 25. Example: player at 3 of 10 gains 30, gets two effects, and ends at min(33, 10) =
	/// 10.
	/// </summary>
	public void AddHp(int hp) {
		if (creatureFaction == Faction.PLAYER)  {
			MaxHp = CoreSystems.GameDataUtil.PlayerData.MaxHp;
			int burstAmount = 1;
			if (hp > 25) {
				burstAmount = 2;
			}
			for (int lIter = 0; lIter < burstAmount; lIter++) {
				Instantiate(HealthGainEffectPrefab,transform.position, Quaternion.identity);
			}
		}
		currentHp = Mathf.Min(currentHp + hp, MaxHp);
	}

	public int currentGold = 0;
	/// <summary>
	/// Gold and soul stone counts have no bounds, so subtracting can take them below zero.
	/// </summary>
	public void AddGold(int gold) { currentGold += gold; }
	public void SubtractGold(int gold) { currentGold -= gold; }

	public int currentSoulStones = 0;
	public void AddSoulStones(int soulStones) { currentSoulStones += soulStones; }
	public void SubtractSoulStones(int soulStones) { currentSoulStones -= soulStones; }

	public bool IsAlive { get { return currentHp > 0; } }

	/// <summary>
	/// Set on the first Kill call, which makes every later Kill return at once.
	/// </summary>
	public bool killLock = false;

	[SerializeField] private bool canAttack = true;
	public bool CanAttack {
		get {
			return canAttack;
		}
		set {
			canAttack = value;
		}
	}

	private int collCounter = 0;

	private CharacterController characterController = null;

	private bool temporaryInvincibility = false;
	public bool TempInvincibility { get { return temporaryInvincibility; } }

	private int invincibleCounter = 0;
	/// <summary>
	/// Reference-counted, so several callers can hold invincibility at once. Each
	/// SetInvincibleExternal needs a matching RemoveInvincibleExternal, or the creature stays
	/// immune.
	/// </summary>
	public void SetInvincibleExternal() { invincibleCounter++; }
	public void RemoveInvincibleExternal() { invincibleCounter--; }
	private bool IsInvincible { get { return temporaryInvincibility || invincibleCounter > 0; } }

	CharacterAnimator characterAnimator = null;
	public void SetVisible(bool visible) {
		if (characterAnimator == null) {
			characterAnimator = GetComponent<CharacterAnimator>();
		}
		characterAnimator.SetVisible(visible);
	}
	/// <summary>
	/// Reads the animator cached by Start or SetVisible. Before either has run it logs a warning
	/// and reports no hurt lock.
	/// </summary>
	public bool HurtLock {
		get {
			if (characterAnimator != null) {
				return characterAnimator.HurtLock;
			} else {
				Debug.LogWarning("characterAnimator was null for creature");
				return false;
			}
		}
	}

	tk2dAnimatedSprite animatedSpriteRef = null;

	public bool setColorWithDamage;
	public Color startColor;
	public Color endColor;

	CharacterMotor motor = null;
	public CharacterMotor Motor { get { return motor; } }

	PlayerComponent playerComponent = null;

	BoxCollider creatureCollider = null;

	Rigidbody body = null;

	public AudioClip[] jumpSounds;
	public AudioClip[] landSounds;
	public AudioClip[] footSteps;
	public AudioClip[] deathSounds;
	public AudioClip[] hurtSounds;

	public IWeaponComponent mainWeapon = null;
	public IWeaponComponent secondaryWeapon = null;

	/// <summary>
	/// Builds the sprite as a child at local zero and copies each tagged Anchor into the matching
	/// field. When more than one anchor has the same type, the last one found wins. Feet anchors
	/// set here are what enable the footstep, jump-effect and landing effects. A HammerCollider in
	/// the sprite gives this object a HammerWeaponComponent as main weapon and links the collider
	/// back to it as owner.
	/// </summary>
	public void initAnimatedSprite() {
		if (animatedSpritePrefab != null) {
			GameObject animatedSprite = (GameObject)Instantiate(animatedSpritePrefab);
			animatedSprite.transform.parent = this.transform;
			animatedSprite.transform.localPosition = Vector3.zero;
			animatedSpriteRef = animatedSprite.GetComponent<tk2dAnimatedSprite>();

			Anchor[] anchors = animatedSprite.GetComponentsInChildren<Anchor>();
			foreach (Anchor a in anchors) {
				switch (a.type) {
				case AnchorType.feet:
					AnchorFeet = a.gameObject;
					break;
				case AnchorType.fetch_item:
					AnchorFetchItem = a.gameObject;
					break;
				case AnchorType.grenade:
					AnchorGrenade = a.gameObject;
					break;
				case AnchorType.hammer:
					AnchorHammer = a.gameObject;
					break;
				case AnchorType.projectile:
					AnchorProjectile = a.gameObject;
					break;
				case AnchorType.hammercharge:
					AnchorHammerCharge = a.gameObject;
					break;
				}
			}

			HammerCollider hammerColl = animatedSprite.GetComponentInChildren<HammerCollider>();
			if (hammerColl != null) {
				HammerWeaponComponent weapon = gameObject.AddComponent<HammerWeaponComponent>();
				mainWeapon = weapon;
				this.hammerCollider = hammerColl;
				this.hammerCollider.owner = weapon;
			}
		}
	}

	void Start() {
		aliveTimer = 0f;
		// Only the player gets the grenade launcher as secondary weapon.
		if(creatureFaction == Faction.PLAYER) {
			GrenadeWeaponComponent grenadeWeapon = gameObject.AddComponent<GrenadeWeaponComponent>();
			secondaryWeapon = grenadeWeapon;
		}

		characterController = GetComponent<CharacterController>();
		characterAnimator = GetComponent<CharacterAnimator>();

		if (animatedSpriteRef != null) {
			characterAnimator.animatedSprite = animatedSpriteRef;
		}

		motor = GetComponent<CharacterMotor>();
		// Paused may have been set before the motor was found, so the stored value is pushed to
		// the motor here.
		if (paused) { motor.SetPaused(paused); }
		playerComponent = GetComponent<PlayerComponent>();

		// Has to follow the CharacterController lookup, because the collider size comes from its
		// radius and height.
		createCreatureCollider();

		transform.eulerAngles = startRotation;

		// Fills HP to MaxHp through AddHp's clamp. Example: MaxHp 10 gives min(0 + 9999, 10) = 10.
		// The player's value is then overwritten from saved game data below.
		AddHp(9999);

		CoreSystems.GameMaster.newActiveCreature(this);
		
		if (creatureFaction == Faction.PLAYER) {
			SetVisible(false);
			currentHp = CoreSystems.GameData.hp;
		}
	}

	void createCreatureCollider() {
		// Adds a child trigger box sized from the controller: radius 0.5 and height 2 give 1.4 ×
		// 2.5 × 1.4. Setting overrideAutoColliderSize replaces that size with manualColliderSize.
		// Its CollisionDelegator points back at this object.
		GameObject creatureCollGO = new GameObject();
		creatureCollGO.name = "creature collider";
		creatureCollGO.transform.parent = this.transform;
		creatureCollGO.transform.localPosition = Vector3.zero;
		creatureCollider = creatureCollGO.gameObject.AddComponent<BoxCollider>();
		creatureCollider.size = new Vector3(characterController.radius*2.8f, characterController.height*1.25f, characterController.radius*2.8f);
		if (overrideAutoColliderSize) {
			creatureCollider.size = manualColliderSize;
		}
		creatureCollider.isTrigger = true;
		
		CollisionDelegator del = creatureCollGO.AddComponent<CollisionDelegator>();
		del.parent = this.gameObject;
	}

	public void OnTouchTrigger(Trigger t, Sequence postSequence) {
		// Only dialogue triggers touched by the player have an effect.
		if (t.type == TriggerType.trigger_dialogue) {
			if (creatureFaction == Faction.PLAYER) {
				CoreSystems.GameMaster.displayDialogue(t.prefab.GetComponent<Dialogue>(), postSequence);
			}
		}
	}

	public bool setKeyOnDeath = false;
	public string key;
	public void SetKey(string theKey) { key = theKey; setKeyOnDeath = true; }
	/// <summary>
	/// With silent set, death effects, spawns, sounds and camera shake are skipped, but the kill
	/// report, key flag and removal still happen. When a deathSequence is assigned, it is triggered
	/// in place of Destroy, so the object stays alive here.
	/// </summary>
	public void Kill(bool silent) {
		if (killLock) { return; }
		killLock = true;
		// Only creatures of the Animals faction are reported as killed enemies.
		if (creatureFaction == Faction.Animals) {
			CoreSystems.GameMaster.EnemyWasKilled(this, silent);
		}
		if (setKeyOnDeath) {
			CoreSystems.GameMaster.FlagChanged(this.key, true);
		}

		if (!silent) {
			if (DeathEffect != null) {
				if (AnchorEffects != null) {
					Instantiate(DeathEffect, AnchorEffects.transform.position, Quaternion.identity);
				} else {
					Instantiate(DeathEffect, transform.position, Quaternion.identity);
				}
			}

			if (spawnOnDeath != null) {
				foreach (var obj in spawnOnDeath) {
					Instantiate(obj, transform.position, Quaternion.identity);
				}
			}

			if (deathSounds != null) {
				CoreSystems.SoundManager.PlaySoundEffect(deathSounds, transform.position);
			}

			CoreSystems.PlayerCamera.ShakeCamera(shakeOnDeath, transform.position);
		}

		if (deathSequence != null) {
			deathSequence.triggerSequence();
		} else {
			Destroy(this.gameObject);
		}
	}

	float lastAttackPress = 0f;
	/// <summary>
	/// True for half a second of real time after PressAttack reached a main weapon. Example: a
	/// press at 10.0 reads true at 10.4 and false at 10.5.
	/// </summary>
	public bool JustPressedAttack {
		get {
			if (lastAttackPress + 0.5f > Time.realtimeSinceStartup) {
				return true;
			} else {
				return false;
			}
		}
	}

	public void PressAttack() {
		if (mainWeapon != null) {
			mainWeapon.PressAttack();
			lastAttackPress = Time.realtimeSinceStartup;
		}
	}
	public void ReleaseAttack() {
		if (mainWeapon != null) {
			mainWeapon.ReleaseAttack();
		}
	}

	public void PressSecondaryAttack() {
		if (secondaryWeapon != null) {
			secondaryWeapon.PressAttack();
		}
	}
	public void ReleaseSecondaryAttack() {
		if (secondaryWeapon != null) {
			secondaryWeapon.ReleaseAttack();
		}
	}

	Interactive currentInteractive = null;
	public Interactive CurrentInteractive { get { return currentInteractive; } set { currentInteractive = value; } }

	bool paused = false;
	/// <summary>
	/// The setter forwards to the motor only once Start has found one.
	/// </summary>
	public bool Paused { get {return paused; } set {
			paused = value;
			if (motor != null) {
				motor.SetPaused(paused);
			}
		}
	}

	public bool overrideAutoColliderSize;
	public Vector3 manualColliderSize;
	public GameObject RunEffectPrefab;
	public float walkEffectFrequency = 0.5f;
	public float runEffectFrequency = 0.333f;
	float lastRunEffect = 0f;
	public GameObject JumpEffectPrefab;
	public GameObject LandEffectPrefab;

	void Update() {
		// Places anchor depths as mirror images for each facing direction, and the hammer's depth
		// also changes while the main weapon is charging.
		if (updateAnchorZPos) {
			if (characterAnimator.xDir > 0) {
				AnchorEffects.transform.localPosition = new Vector3(-0.5f,0f,0f);
				AnchorFetchItem.transform.localPosition = new Vector3(AnchorFetchItem.transform.localPosition.x,AnchorFetchItem.transform.localPosition.y, 0.5f);
				AnchorHammerCharge.transform.localPosition = new Vector3(AnchorHammerCharge.transform.localPosition.x,AnchorHammerCharge.transform.localPosition.y,-1f);

				if (mainWeapon.IsCharging()) {
					AnchorHammer.transform.localPosition = new Vector3(AnchorHammer.transform.localPosition.x,AnchorHammer.transform.localPosition.y,-0.5f);
				} else {
					AnchorHammer.transform.localPosition = new Vector3(AnchorHammer.transform.localPosition.x,AnchorHammer.transform.localPosition.y,0.75f);
				}
			} else {
				AnchorEffects.transform.localPosition = new Vector3(-0.5f,0f,0f);
				AnchorFetchItem.transform.localPosition = new Vector3(AnchorFetchItem.transform.localPosition.x,AnchorFetchItem.transform.localPosition.y,-0.5f);
				AnchorHammerCharge.transform.localPosition = new Vector3(AnchorHammerCharge.transform.localPosition.x,AnchorHammerCharge.transform.localPosition.y, 1f);

				if (mainWeapon.IsCharging()) {
					AnchorHammer.transform.localPosition = new Vector3(AnchorHammer.transform.localPosition.x,AnchorHammer.transform.localPosition.y, 0.5f);
				} else {
					AnchorHammer.transform.localPosition = new Vector3(AnchorHammer.transform.localPosition.x,AnchorHammer.transform.localPosition.y,-0.75f);
				}
			}
		}

		// Footsteps need a grounded motor, horizontal speed beyond 0.5 either way, and the Air
		// medium.
		if (motor.IsGrounded()) {
			if ((motor.movement.velocity.x < -0.5 || motor.movement.velocity.x > 0.5)) {
				if (motor.CurrentMedium == PhysicalMediumType.Air) {
					OnWalk();
				}
			}
		}

		aliveTimer += Time.deltaTime;
	}

	/// <summary>
	/// Running repeats every runEffectFrequency seconds and walking every walkEffectFrequency, both
	/// timed against the shared lastRunEffect. Nothing plays on the map screen or during dialogue,
	/// and the timestamp is then left unchanged.
	/// </summary>
	private void OnWalk() {
		if (AnchorFeet == null || motor.CurrentMedium != PhysicalMediumType.Air) return;
		if (motor.isRunning) {
			if (lastRunEffect + runEffectFrequency < Time.realtimeSinceStartup) {
				if (CoreSystems.GameMaster.state != GameMasterState.MapScreen && !CoreSystems.GameMaster.isDisplayingDialogOrInfoBox) {
					lastRunEffect = Time.realtimeSinceStartup;
					Instantiate(RunEffectPrefab, AnchorFeet.transform.position, Quaternion.identity);
					CoreSystems.SoundManager.PlaySoundEffect(footSteps, transform.position);
				}
			}
		} else {
			if (lastRunEffect + walkEffectFrequency < Time.realtimeSinceStartup) {
				if (CoreSystems.GameMaster.state != GameMasterState.MapScreen && !CoreSystems.GameMaster.isDisplayingDialogOrInfoBox) {
					lastRunEffect = Time.realtimeSinceStartup;
					Instantiate(RunEffectPrefab, AnchorFeet.transform.position, Quaternion.identity);
					CoreSystems.SoundManager.PlaySoundEffect(footSteps, transform.position);
				}
			}
		}
	}

	private void OnJump() {
		// The jump sound plays even when the feet anchor or the Air medium check below stops the
		// visual effect.
		if(jumpSounds != null) {
			CoreSystems.SoundManager.PlaySoundEffect(jumpSounds, transform.position);
		}

		if (AnchorFeet == null || motor.CurrentMedium != PhysicalMediumType.Air) return;
		if (JumpEffectPrefab != null) {
			Instantiate(JumpEffectPrefab, AnchorFeet.transform.position, Quaternion.identity);
		}
	}

	private void OnLand() {
		if (AnchorFeet == null || motor.CurrentMedium != PhysicalMediumType.Air) return;
		if (landSounds != null) {
			CoreSystems.SoundManager.PlaySoundEffect(landSounds, transform.position);
		}
		if (LandEffectPrefab != null) {
			Instantiate(LandEffectPrefab, AnchorFeet.transform.position, Quaternion.identity);
		}
	}


	public void OnDamageArea(DamageArea a) {
		// Area damage is always 1 point of Normal damage, knocked back away from the area's
		// position.
		wasHurt(a.gameObject.transform.position, 1, DamageType.Normal);
	}

	public void OnCollisionDelegator(Collider other) {
		// Contacts forwarded from elsewhere are handled exactly like a direct trigger enter.
		OnTriggerEnter(other);
	}

	public void OnTriggerEnter(Collider other) {
		Creature creature = other.gameObject.GetComponent<Creature>();

		HammerCollider hammer = other.gameObject.GetComponent<HammerCollider>();
		// Hammer hits go through HammerCollider to its weapon, so they are ignored here.
		if (hammer != null) {
			return;
		}

		// Touch damage goes to the other creature, only across factions, and only while neither
		// side is in its hurt lock.
		if (creature != null &&
			creatureFaction != creature.creatureFaction &&
			dealsDamageOnTouch &&
			!HurtLock && !creature.HurtLock) {
			creature.wasHurt(transform.position, damageOnTouch, DamageType.Normal);
		}

		EnemyDrop drop = other.gameObject.GetComponent<EnemyDrop>();
		if (drop != null) {
			if (creatureFaction == Faction.PLAYER) {
				drop.TriggerPickupEffect();
			}
		}

		Grenade grenade = other.gameObject.GetComponent<Grenade>();
		if (grenade != null) {
			grenade.HitCreature(this);
		}

		SpikeBall spikeBall = other.gameObject.GetComponent<SpikeBall>();
		if (spikeBall != null) {
			spikeBall.HitCreature(this);
		}

		GhostNPC ghost = other.gameObject.GetComponent<GhostNPC>();
		if (ghost != null) {
			// One soul stone is spent only when the ghost was not already triggered and reports
			// that it disappeared.
			if(currentSoulStones > 0) {
				if(!ghost.wasTriggered) {
					if(ghost.TriggerDissapearance()) {
						SubtractSoulStones(1);
					}
				}
			}
		}

		return;
	}
	
	private void OnControllerColliderHit(ControllerColliderHit hit) {
		DestructibleWall wall = hit.collider.gameObject.GetComponent<DestructibleWall>();
		// Only an intact wall with positive touch damage hurts, and creatures marked immune to
		// wall damage are spared.
		if (wall != null && wall.doesDamageOnTouch > 0 && !wall.destroyed) {

			if(!immuneToWallDamage) {
				Debug.LogWarning("Creature " + creatureFaction.ToString() + " collided with destructibleWall");
				wasHurt(wall.gameObject.transform.position, wall.doesDamageOnTouch, DamageType.Normal);
			}
		}
	}

	void OnTriggerStay(Collider other)  {
		// Runs on every physics step while the overlap lasts, so the spike ball gets repeated hit
		// calls and not only the first.
		SpikeBall spikeBall = other.gameObject.GetComponent<SpikeBall>();
		if (spikeBall != null) {
			spikeBall.HitCreature(this);
		}
	}

	/// <summary>
	/// Unlike wasHurt, this applies damage without looking at hurt lock, invincibility,
	/// takesNoDamage or knockback. It flashes the sprite pink, and the screen for the player.
	/// </summary>
	public void hurtByFluid(int damage) {
		if (immuneToFluidsDamage) {
			return;
		}

		currentHp -= damage;
		characterAnimator.QuickFlash(new Color(1,0.5f,0.5f,1), 0.5f);
		if (creatureFaction == Faction.PLAYER) {
			CoreSystems.GameMaster.flashRedShorter();
		}
		if (currentHp <= 0) {
			Kill(false);
		}
	}

	public void wasHurt(Vector3 fromPosition, int damage, DamageType type) {
		// Any of these early returns drops the hit completely: a player in hurt lock, an
		// invincible creature, or one that takes no damage.
		if (characterAnimator.HurtLock && creatureFaction == Faction.PLAYER) { return; }
		if (IsInvincible) { return; }
		if (takesNoDamage) { return; }

		if (type == DamageType.Grenade) {
			// The cast truncates toward zero, so 3 damage × 1.5 becomes 4.
			damage = (int)(damage * GrenadeDamageModifier);
		}
		if (type == DamageType.Hammer) {
			damage = (int)(damage * HammerDamageModifier);
		}
		if (creatureFaction == Faction.PLAYER) {
			CoreSystems.PlayerCamera.ShakeCamera(shakeOnHurtPlayerOnly, transform.position);
			CoreSystems.GameMaster.flashRed();
		}
		if (hurtSounds != null && hurtSounds.Length > 0) {
			CoreSystems.SoundManager.PlaySoundEffect(hurtSounds, transform.position);
		}

		// Movement and attacks stay off and both weapons are aborted until the animator's hurt
		// completion calls HurtAnimationComplete.
		motor.canControl = false;
		canAttack = false;

		if (mainWeapon != null) {
			mainWeapon.Abort();
		}
		if (secondaryWeapon != null) {
			secondaryWeapon.Abort();
		}

		characterAnimator.WasHurt();

		if (hurtMode == HurtMode.StunKnockback) {
			// Knockback points away from the source. With the source to the right and
			// hurtKnockback 100, the velocity becomes (-100, 100, 0). The player uses a shared
			// constant in place of this creature's value.
			Vector3 knockbackVector = fromPosition - this.gameObject.transform.position;
			int knockbackDir = 1;
			if (knockbackVector.x > 0) {
				knockbackDir = -1;
			}

			float hurtKnockback = this.hurtKnockback;

			if (creatureFaction == Faction.PLAYER) {
				hurtKnockback = CoreSystems.Constants.PLAYER_HURT_KNOCKBACK;
			}

			UnityEngine.Vector3 knockback = new Vector3(knockbackDir*hurtKnockback, hurtKnockback, 0);
			motor.SetVelocity(knockback);
		}

		if (creatureFaction == Faction.PLAYER) {
			StartCoroutine(TemporaryInvincibility());
		} else {
			characterAnimator.QuickFlash(new Color(1,1,1,1), 0.2f);
		}

		// HP drops only after the effects, so feedback still plays on the killing blow. The color
		// update after Kill still runs, because Destroy takes effect later in the frame.
		currentHp -= damage;
		if (currentHp <= 0) {
			Kill(false);
		}

		if (setColorWithDamage) {
			updateColorByDamage();
		}
	}

	void updateColorByDamage() {
		// Tints toward endColor as HP falls. Example: 4 of 10 HP gives a ratio of 0.4, and the
		// lerp factor is 0.6.
		float hpPerc = (float)currentHp / (float) MaxHp;
		Color color = Color.Lerp(startColor, endColor, 1f - hpPerc);
		SpriteFlasher spriteFlasher = characterAnimator.spriteFlasher.GetComponent<SpriteFlasher>();
		spriteFlasher.defaultColor = color;
	}

	/// <summary>
	/// Lasts a configured number of seconds. Hits arriving during that time are dropped by the
	/// IsInvincible check in wasHurt.
	/// </summary>
	IEnumerator TemporaryInvincibility() {	
		temporaryInvincibility = true;
		yield return new WaitForSeconds(CoreSystems.Constants.PLAYER_HURT_INVINCIBILITY_SECONDS);
		temporaryInvincibility = false;	
	}


	public void HurtAnimationComplete() {
		motor.canControl = true;
		canAttack = true;

		if (mainWeapon != null) {
			mainWeapon.ReEnable();
		}
		if (secondaryWeapon != null) {
			secondaryWeapon.ReEnable();
		}
	}
}
