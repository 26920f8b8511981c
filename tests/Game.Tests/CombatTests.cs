using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Hammer, grenades, projectiles, spike balls, creature damage and drops, with the player of a new
// game standing in the host's Area1 at (96, 22) facing right, its hammer collider reaching x 102-118.
public class CombatTests : GameTest
{
	readonly Creature player;

	public CombatTests()
	{
		player = NewGame();
	}

	static PlayerData Data { get { return CoreSystems.PlayerData; } }

	// An enemy built like the player: Creature, CharacterController, motor and animator, its suit given
	// as the animated sprite prefab.
	static Creature Enemy(float x, Action<Creature> set = null)
	{
		GameObject suit = Engine.CreatePrefab("EnemySuit");
		Boot.Add<tk2dAnimatedSprite>(suit, s => s.size = new Vector3(16, 16, 0));
		GameObject p = Engine.CreatePrefab("Enemy");
		Boot.Add<Creature>(p, c => { c.creatureFaction = Faction.Animals; c.MaxHp = 20; c.animatedSpritePrefab = suit; c.shakeOnDeath = new CameraShakeOnDestruct(); if (set != null) set(c); });
		Boot.Add<CharacterController>(p, c => { c.radius = 6; c.height = 14; });
		p.AddComponent<CharacterMotor>();
		p.AddComponent<CharacterAnimator>();
		Creature e = Put<Creature>(p, x, 16);
		e.initAnimatedSprite();
		Engine.Frame();
		return e;
	}

	static T Put<T>(GameObject prefab, float x, float y) where T : Component
	{
		return ((GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity)).GetComponent<T>();
	}

	static void Hold(string button, int frames)
	{
		Input.SetButton(button, true);
		Engine.Frames(frames);
		Input.SetButton(button, false);
	}

	// A projectile prefab: a small trigger with a kinematic body, so it meets walls as well as creatures.
	static GameObject Shot(string name, Action<Projectile> set)
	{
		GameObject g = Engine.CreatePrefab(name);
		Boot.Box(g, new Vector3(4, 4, 16), true);
		Boot.Add<Rigidbody>(g, r => { r.isKinematic = true; r.useGravity = false; });
		Boot.Add<Projectile>(g, p => { p.damage = 2; p.spawnOnDeath = new GameObject[0]; p.fluidEffects = new ProjectileFluidEffect[0]; set(p); });
		return g;
	}

	static ChargeEffect Charge(bool super)
	{
		GameObject g = Engine.CreatePrefab(super ? "SuperCharge" : "Charge");
		return Boot.Add<ChargeEffect>(g, c => { c.super = super; c.particleSystems = new ParticleSystem[0]; c.chargeCompleteEffect = Engine.CreatePrefab("ChargeDone"); });
	}

	static Hammer ArmHammer()
	{
		Data.HasAtLeastOneHammer = true;
		Data.HammerInventory[0].IsUnlocked = true;
		return Data.HammerInventory[0].Hammer;
	}

	// Holding Fire1 past a swing charges; an enemy put in reach then takes the released swing and the shot.
	[Fact]
	public void HeldFire1ChargesThenSuperChargesAndReleaseSwingsAndFiresAtThatLevel()
	{
		Data.HasHammerCharge = true;
		Hammer hammer = ArmHammer();
		hammer.HasChargeAbility = true;
		hammer.ChargeEffect = Charge(false);
		hammer.SuperChargeEffect = Charge(true);
		hammer.Projectile = Shot("Ring", p => p.damage = 1);
		hammer.SuperProjectile = Shot("BigRing", p => p.damage = 2);
		HammerWeaponComponent weapon = player.GetComponent<HammerWeaponComponent>();
		foreach (int level in new[] { 1, 2 })
		{
			Data.HasSuperHammerCharge = level == 2;
			Input.SetButton("Fire1", true);
			Engine.Frames(20);
			Assert.True(weapon.Charging);
			Engine.Frames(level * 40);
			Assert.Equal(1f, level == 1 ? weapon.ChargeLevel : weapon.SuperChargeLevel);
			Creature enemy = Enemy(112);
			Input.SetButton("Fire1", false);
			Engine.Frames(2);
			Assert.False(weapon.Charging);
			Assert.Equal(level == 1 ? 20 - 6 - 1 : 20 - 12 - 2, enemy.currentHp);
			UnityEngine.Object.Destroy(enemy.gameObject);
			Engine.Frames(20);
		}
		Assert.Contains("hammer-hit-charged", Sounds());
		Assert.Contains("hammer-hit-supercharged", Sounds());
		// A full super charge with no super projectile swings on and knocks a grenade three times as hard as a plain swing.
		hammer.SuperProjectile = null;
		Input.SetButton("Fire1", true);
		Engine.Frames(100);
		Grenade grenade = Put<Grenade>(player.GetComponent<PlayerComponent>().GrenadePrefab.gameObject, 112, player.transform.position.y);
		Input.SetButton("Fire1", false);
		Engine.Frames(4);
		Assert.True(grenade.rigidbody.velocity.magnitude > 25000, "knocked: " + grenade.rigidbody.velocity);
		Assert.Empty(Engine.Errors);
	}

	// An enemy pinned against a wall in reach takes HAMMER_DAMAGE plus the boost once a swing; an ally none.
	[Fact]
	public void ASwingHitsEachEnemyInReachOnceWithItsBoostAndSparesAllies()
	{
		ArmHammer().damageBoost = 1;
		Boot.Box(Boot.Obj("Wall", null, 126, 24), new Vector3(8, 32, 64), false);
		Creature enemy = Enemy(112);
		Creature ally = Enemy(108, c => { c.creatureFaction = Faction.PLAYER; c.HealthGainEffectPrefab = Engine.CreatePrefab("Gain"); });
		int allyHp = ally.currentHp;
		HammerWeaponComponent weapon = player.GetComponent<HammerWeaponComponent>();
		Hold("Fire1", 2);
		Assert.NotNull(weapon.currentTrail);
		Engine.Frames(30);
		Assert.Equal(20 - 4, enemy.currentHp);
		Hold("Fire1", 2);
		Engine.Frames(30);
		Assert.Equal(20 - 8, enemy.currentHp);
		Assert.Equal(allyHp, ally.currentHp);
		Assert.Equal(2, Sounds().Count(s => s == "hammer-swosh"));
		Assert.Contains("hammer-hit", Sounds());
		Assert.Empty(Engine.Errors);
	}

	// A shot coming at the player is sent back by a swing and hurts the enemy behind it; a hammer that
	// fires every swing fires its own shot the way the player faces.
	[Fact]
	public void ASwingKnocksAShotBackAndAFiringHammerShootsWhereThePlayerFaces()
	{
		Hammer hammer = ArmHammer();
		Creature enemy = Enemy(260);
		Projectile shot = Put<Projectile>(Shot("Shot", p => p.speed = new Vector3(-2, 0, 0)), 170, player.transform.position.y);
		Engine.Frames(20);
		Hold("Fire1", 2);
		Engine.Frames(10);
		Assert.Equal(new Vector3(2, 0, 0), shot.speed);
		Assert.Same(player, shot.parent);
		Engine.Frames(60);
		Assert.Equal(20 - 2, enemy.currentHp);

		hammer.firesProjectileEverySwing = true;
		hammer.Projectile = Shot("Spark", p => { });
		hammer.projectileVelocity = 4;
		Input.SetAxis("Horizontal", -1);
		Engine.Frames(3);
		Input.SetAxis("Horizontal", 0);
		Engine.Frames(10);
		Hold("Fire1", 2);
		Projectile spark = Live<Projectile>().Single();
		Assert.Equal(new Vector3(-4, 0, 0), spark.speed);
		Assert.Equal(-1, spark.xDir);
		Assert.Same(player, spark.parent);
		Assert.Empty(Engine.Errors);
	}

	static Hammer NewHammer(string name)
	{
		GameObject sprite = Engine.CreatePrefab(name + "Sprite");
		return Boot.Add<Hammer>(Engine.CreatePrefab(name), h => { h.HammerSprite = sprite; h.SwingTrailEffect = sprite; });
	}

	// SelectWeaponRight/Left step over the locked hammer, wrap around, and put the chosen hammer in hand.
	[Fact]
	public void SelectWeaponCyclesThroughTheUnlockedHammersOnly()
	{
		Hammer a = NewHammer("A"), b = NewHammer("B"), c = NewHammer("C");
		Data.HammerInventory = new[] { new HammerConfiguration { Hammer = a, IsUnlocked = true }, new HammerConfiguration { Hammer = b }, new HammerConfiguration { Hammer = c, IsUnlocked = true } };
		Data.HasAtLeastOneHammer = true;
		PlayerComponent pc = player.GetComponent<PlayerComponent>();
		foreach (var step in new[] { ("SelectWeaponRight", c), ("SelectWeaponRight", a), ("SelectWeaponLeft", c) })
		{
			Hold(step.Item1, 2);
			Engine.Frame();
			Assert.Same(step.Item2, pc.CurrentHammer);
			Assert.Equal(new[] { step.Item2.name + "Sprite(Clone)" }, player.AnchorHammer.transform.Cast<Transform>().Select(t => t.name));
		}
		Assert.Empty(Engine.Errors);
	}

	// Fire2 held 0.3 of the charge time while walking throws a grenade at that force plus the walk; it
	// blows up on the enemy and the wall beside it. A quick throw is knocked away by a swing.
	[Fact]
	public void Fire2ThrowsAGrenadeByHeldTimeThatExplodesOnAnEnemyAndIsKnockedByTheHammer()
	{
		Data.HasGrenades = true;
		ArmHammer();
		GrenadeWeaponComponent weapon = player.GetComponent<GrenadeWeaponComponent>();
		weapon.AddAmmo(99);
		Assert.Equal(Data.MaxGrenades, weapon.Ammo);
		Creature enemy = Enemy(200);
		DestructibleWall wall = Boot.Add<DestructibleWall>(Boot.Obj("Wall", null, 216, 16), w => w.CornerType = BodyCorner.None);
		Input.SetAxis("Horizontal", 1);
		Hold("Fire2", 15);
		Input.SetAxis("Horizontal", 0);
		Engine.Frame();
		Grenade grenade = Live<Grenade>().Single();
		Assert.Equal(145f, grenade.AddForce, 2);
		Assert.True(grenade.InheritSpeed.x > 50, "walk: " + grenade.InheritSpeed);
		Assert.Equal(Data.MaxGrenades - 1, weapon.Ammo);
		Engine.Frames(40);
		Assert.Equal(20 - 10, enemy.currentHp);
		Assert.True(wall == null);
		Assert.Empty(Live<Grenade>());
		Assert.Contains("explosion", Sounds());

		Hold("Fire2", 1);
		Hold("Fire1", 2);
		grenade = Live<Grenade>().Single();
		Engine.Frames(2);
		Assert.True(grenade.rigidbody.velocity.magnitude > 1000, "knocked: " + grenade.rigidbody.velocity);
		// One kept on a hit explodes once a lifetime.
		int explosions = Names().Count(n => n == "GrenadeExplosion(Clone)");
		Grenade kept = Put<Grenade>(player.GetComponent<PlayerComponent>().GrenadePrefab.gameObject, 300, 100);
		kept.dontDestructOnHit = true;
		kept.lifeTime = 0.2f;
		Engine.Frames(15);
		Assert.Equal(explosions + 1, Names().Count(n => n == "GrenadeExplosion(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	// An enemy's spawner shot hands its direction and shooter to its children: one seeks the player
	// through its own shooter and hurts it; one rises by its force, held to its top speed, and ends.
	[Fact]
	public void ASpawnerShotsChildrenSeekAndHurtThePlayerOrRiseAndEndAfterTheirLifetime()
	{
		Creature shooter = Enemy(200);
		GameObject bolt = Shot("Bolt", p => { p.speed = new Vector3(1, 0, 0); p.target = player.gameObject; p.targetSeekIntensity = 0.2f; p.maxSpeed = 3; });
		GameObject arc = Shot("Arc", p => { p.speed = new Vector3(1, 0, 0); p.forceOverTime = new Vector3(0, 0.5f, 0); p.maxSpeed = 2; p.limitLifetime = true; p.lifeTime = 0.5f; });
		Projectile spawner = Shot("Spawner", p => { p.IsSpawner = true; p.ProjectilePrefabs = new[] { bolt.GetComponent<Projectile>(), arc.GetComponent<Projectile>() }; }).GetComponent<Projectile>();
		spawner = (Projectile)UnityEngine.Object.Instantiate(spawner, shooter.transform.position, Quaternion.identity);
		spawner.SetDir(-1);
		spawner.parent = shooter;
		Engine.Frames(2);
		Projectile[] shots = Live<Projectile>();
		Assert.Equal(new[] { "Bolt(Clone)", "Arc(Clone)" }, shots.Select(s => s.name));
		Assert.All(shots, s => { Assert.Equal(-1, s.xDir); Assert.Same(shooter, s.parent); });
		Engine.Frames(10);
		Assert.Equal(2f, shots[1].speed.magnitude, 3);
		Assert.True(shots[1].speed.y > 1.5f);
		Engine.Frames(20);
		Assert.True(shots[1] == null, "the arc's lifetime ended");
		Assert.Equal(20, shooter.currentHp);
		Engine.Frames(30);
		Assert.True(shots[0] == null, "the bolt hit");
		Assert.Equal(100 - 2, player.currentHp);
		Assert.Empty(Engine.Errors);
	}

	// A spike ball of 20 hp: three sprite stages with flashers, a blast cache that breaks walls it touches.
	static SpikeBall Ball(float x, float y, int xDir, bool players)
	{
		GameObject g = Engine.CreatePrefab("SpikeBall");
		Boot.Box(g, new Vector3(8, 8, 16), false);
		Boot.Add<Rigidbody>(g, r => r.useGravity = false);
		Boot.Add<Projectile>(g, p => { p.DisableSimpleProjectile = true; p.setFactionToPlayer = players; p.spawnOnDeath = new GameObject[0]; p.fluidEffects = new ProjectileFluidEffect[0]; });
		GameObject[] stages = Enumerable.Range(0, 3).Select(i => Boot.Obj("Stage" + i, g, 0, 0)).ToArray();
		foreach (GameObject st in stages) { st.AddComponent<tk2dSprite>(); st.AddComponent<SpriteFlasher>(); }
		GameObject cache = Boot.Obj("Cache", g, 0, 0);
		Boot.Box(cache, new Vector3(12, 12, 16), true);
		DestructiveCollisionCache c = cache.AddComponent<DestructiveCollisionCache>();
		c.parent = Boot.Add<SpikeBall>(g, b =>
		{
			b.damage = 20; b.AddForce = 100; b.LimitedLifeTime = false; b.sprites = stages; b.knockPowerMultiplier = 0.02f;
			b.deathEffectPrefab = b.DebrisEffect = b.DebrisEffectFinal = Engine.CreatePrefab("Debris");
			b.shake = new CameraShakeOnDestruct(); b.collisionCache = c;
		});
		SpikeBall ball = Put<SpikeBall>(g, x, y);
		ball.GetComponent<Projectile>().SetDir(xDir);
		return ball;
	}

	// A player's ball rolls left breaking a grenade crystal (5 hp) and a wall (2 hp), is hit back by a swing
	// (3 hp) and hurts the enemy behind it by all it has left, breaking on it.
	[Fact]
	public void ASpikeBallBreaksACrystalAndAWallIsSwungBackAndHurtsTheEnemyByItsHpLeft()
	{
		ArmHammer();
		GameObject h = Boot.Obj("Crystal", null, 180, 24);
		Boot.Box(Boot.Add<CollisionDelegator>(Boot.Obj("Hit Box", h, 0, 0), d => d.parent = h).gameObject, new Vector3(16, 16, 16), true);
		BreakableCrystal crystal = Boot.Add<BreakableCrystal>(h, c => { c.stages = new[] { Boot.Obj("Stage", h, 0, 0) }; c.HP = 4; c.RequiredElement = Element.none; c.destructionSfx = new AudioClip(); });
		DestructibleWall wall = Boot.Add<DestructibleWall>(Boot.Obj("Wall", null, 160, 16), w => w.CornerType = BodyCorner.None);
		Creature enemy = Enemy(240);
		SpikeBall ball = Ball(200, player.transform.position.y, -1, true);
		for (int i = 0; i < 100 && ball.transform.position.x > 130; i++) Engine.Frame();
		Assert.True(wall == null && crystal == null, "wall and crystal broken");
		Hold("Fire1", 2);
		Engine.Frames(60);
		Assert.True(ball == null, "ball broken");
		Assert.Equal(20 - 10, enemy.currentHp);
		Assert.Equal(100, player.currentHp);
		// Two blows in one frame break a ball once.
		SpikeBall spent = Ball(300, 100, 1, false);
		Engine.Frame();
		int debris = Names().Count(n => n == "Debris(Clone)");
		spent.reduceHp(20);
		spent.reduceHp(20);
		Engine.Frame();
		Assert.Equal(debris + 2, Names().Count(n => n == "Debris(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	static string[] Names() { return Live<Transform>().Select(t => t.name).ToArray(); }

	// A swing that takes an enemy to 0 hp (hammer modifier 2) kills it once with its effect, spawns, sound,
	// shake and key; a touching enemy hurts the player, knocking it away, and leaves it invincible a while.
	[Fact]
	public void AKillRunsTheDeathAndATouchHurtsThePlayerAwayAndLeavesItInvincible()
	{
		ArmHammer();
		Creature enemy = Enemy(112, c =>
		{
			c.MaxHp = 5; c.HammerDamageModifier = 2; c.DeathEffect = Engine.CreatePrefab("EnemyDeath");
			c.spawnOnDeath = new[] { Engine.CreatePrefab("Remains") }; c.deathSounds = new[] { new AudioClip { name = "enemy-death" } };
			c.shakeOnDeath = new CameraShakeOnDestruct { duration = 0.4f, intensity = 2 };
		});
		enemy.SetKey("Area1.beast");
		Hold("Fire1", 2);
		Assert.True(enemy == null, "killed");
		Assert.Equal(1, Names().Count(n => n == "EnemyDeath(Clone)"));
		Assert.Contains("Remains(Clone)", Names());
		Assert.Contains("enemy-death", Sounds());
		Assert.Equal(0.4f, CoreSystems.PlayerCamera.shakeDuration);
		Assert.True(CoreSystems.GameDataUtil.getFlagState("Area1.beast"));
		Engine.Frames(20);

		float x = player.transform.position.x;
		Action<float> toucher = dx => Enemy(player.transform.position.x + dx, c => { c.dealsDamageOnTouch = true; c.damageOnTouch = 7; });
		toucher(10);
		Assert.Equal(100 - 7, player.currentHp);
		Assert.True(player.TempInvincibility);
		Engine.Frames(10);
		Assert.True(player.transform.position.x < x - 5, "knocked away");
		toucher(-10);
		Assert.Equal(100 - 7, player.currentHp);
		Engine.Frames(80);
		Assert.False(player.TempInvincibility);
		x = player.transform.position.x;
		toucher(-10);
		Engine.Frames(10);
		Assert.True(player.transform.position.x > x + 5, "knocked away");
		Assert.Equal(100 - 14, player.currentHp);
		Assert.Empty(Engine.Errors);
	}

	// A killed enemy's gold comes to its exact value in pebbles; walking over them adds each once; a drop
	// left alone goes after its lifetime.
	[Fact]
	public void AKilledEnemysGoldIsPickedUpOnceAndAnUntouchedDropExpires()
	{
		ArmHammer();
		Creature enemy = Enemy(112, c => { c.MaxHp = 1; c.alwaysDropsGoldValue = 30; });
		Hold("Fire1", 2);
		Assert.True(enemy == null, "killed");
		Assert.Equal(30, Live<EnemyDrop>().Sum(d => d.type == EnemyDropType.GoldLarge ? 20 : d.type == EnemyDropType.GoldMedium ? 5 : d.type == EnemyDropType.GoldSmall ? 1 : 0));
		Input.SetAxis("Horizontal", 1);
		Engine.Frames(20);
		Input.SetAxis("Horizontal", 0);
		Engine.Frames(2);
		Assert.Empty(Live<EnemyDrop>());
		Assert.Equal(30, player.currentGold);
		Assert.Contains("pickup-GoldSmall", Sounds());

		CoreSystems.GameMaster.DropExactValueGoldAtPosition(1, new Vector3(400, 100, 0));
		Engine.Frames(490);
		Assert.Single(Live<EnemyDrop>());
		Engine.Frames(20);
		Assert.Empty(Live<EnemyDrop>());
		Assert.Empty(Engine.Errors);
	}

	// Player-side shots: fire hurts a fire-immune enemy by two thirds, frost spares a frost-immune one; both
	// end there. Water halves one shot's speed and kills another with its effect; a wall ends the last.
	[Fact]
	public void ShotsHeedImmunitiesFluidsAndWalls()
	{
		Creature fireproof = Enemy(200, c => c.immuneToFireDamage = true), frostproof = Enemy(260, c => c.immuneToFrostDamage = true);
		GameObject pool = Boot.Obj("Pool", null, 300, 120), look = Engine.CreatePrefab("Water");
		look.AddComponent<tk2dSprite>();
		Func<float, float, FluidTile> tile = (x, y) => Boot.Add<FluidTile>(Boot.Obj("Tile", pool, x, y), t => { t.FluidType = PhysicalMediumType.Water; t.topSprite = t.sprite = look; });
		Boot.Add<FluidBody>(pool, f => { f.fluidType = PhysicalMediumType.Water; f.topLeft = tile(0, 0); f.topRight = tile(48, 0); f.bottomRight = tile(48, -48); });
		GameObject splash = Engine.CreatePrefab("Splash");
		Func<string, float, float, Action<Projectile>, Projectile> fire = (name, x, y, set) => Put<Projectile>(Shot(name, p => { p.speed = new Vector3(2, 0, 0); p.setFactionToPlayer = true; p.damage = 10; set(p); }), x, y);
		Projectile hot = fire("Hot", 150, 15, p => p.element = Element.fire), cold = fire("Cold", 230, 15, p => p.element = Element.frost);
		Engine.Frames(40);
		Assert.True(hot == null && cold == null, "both ended");
		Assert.Equal(20 - 6, fireproof.currentHp);
		Assert.Equal(20, frostproof.currentHp);
		Func<bool, ProjectileFluidEffect[]> water = kill => new[] { new ProjectileFluidEffect { medium = PhysicalMediumType.Water, kill = kill, speedModifier = 0.5f, killEffect = splash } };
		Projectile slow = fire("Slow", 150, 100, p => p.fluidEffects = water(false)), sunk = fire("Sunk", 150, 90, p => p.fluidEffects = water(true)), far = fire("Far", 150, 200, p => { });
		Engine.Frames(80);
		Assert.True(sunk == null, "killed by the water");
		Assert.Contains("Splash(Clone)", Names());
		float x = slow.transform.position.x;
		Engine.Frames(10);
		Assert.Equal(x + 10, slow.transform.position.x, 2);
		Engine.Frames(110);
		Assert.True(far == null, "ended at the right wall");
		Assert.Empty(Engine.Errors);
	}

	// External invincibility holds until each hold is removed; grenade damage truncates by its modifier;
	// takesNoDamage and fluid immunity spare; two killing blows in a frame kill once.
	[Fact]
	public void DamageHeedsInvincibilityModifiersAndImmunitiesAndKillsOnce()
	{
		Creature e = Enemy(300, c => { c.GrenadeDamageModifier = 0.5f; c.DeathEffect = Engine.CreatePrefab("EnemyDeath"); });
		Vector3 from = e.transform.position;
		e.SetInvincibleExternal(); e.SetInvincibleExternal(); e.RemoveInvincibleExternal();
		e.wasHurt(from, 5, DamageType.Grenade);
		Assert.Equal(20, e.currentHp);
		e.RemoveInvincibleExternal();
		e.wasHurt(from, 3, DamageType.Grenade);
		Assert.Equal(19, e.currentHp);
		e.takesNoDamage = e.immuneToFluidsDamage = true;
		e.wasHurt(from, 5, DamageType.Normal);
		e.hurtByFluid(5);
		Assert.Equal(19, e.currentHp);
		e.immuneToFluidsDamage = false;
		e.hurtByFluid(18);
		e.hurtByFluid(18);
		Engine.Frame();
		Assert.True(e == null);
		Assert.Equal(1, Names().Count(n => n == "EnemyDeath(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	static int DropsAfter(int times, bool barrel)
	{
		foreach (EnemyDrop d in Live<EnemyDrop>()) UnityEngine.Object.Destroy(d.gameObject);
		Engine.Frame();
		for (int i = 0; i < times; i++) CoreSystems.GameMaster.DropHealthOrGrenadesAtPosition(new Vector3(400, 100, 0), barrel);
		return Live<EnemyDrop>().Length;
	}

	// At 834 per thousand a barrel always drops and an enemy not always; at 0 only a player under 10 hp gets
	// a forced health drop, about half the time.
	[Fact]
	public void BarrelsDropMoreAndALowPlayerIsGivenHealth()
	{
		CoreSystems.Constants.DROP_PROBABILITY_PPT = 834;
		Assert.Equal(20, DropsAfter(20, true));
		Assert.InRange(DropsAfter(20, false), 10, 19);
		CoreSystems.Constants.DROP_PROBABILITY_PPT = 0;
		Assert.Equal(0, DropsAfter(20, true));
		player.currentHp = 9;
		Assert.InRange(DropsAfter(20, false), 4, 16);
		Assert.All(Live<EnemyDrop>(), d => Assert.Equal(EnemyDropType.HealthSmall, d.type));
		Assert.Empty(Engine.Errors);
	}

	// Health and grenade drops under the player fill hp and ammo to their caps, with the gain effect and sound.
	[Fact]
	public void HealthAndGrenadeDropsFillUpToTheirCaps()
	{
		player.currentHp = 95;
		GrenadeWeaponComponent grenades = player.GetComponent<GrenadeWeaponComponent>();
		grenades.AddAmmo(4);
		Vector3 at = player.transform.position;
		foreach (string drop in new[] { "HealthSmall", "GrenadesLarge" }) Put<EnemyDrop>(CoreSystems.PrefabsContainer.GetPrefab(drop), at.x, at.y);
		Engine.Frames(2);
		Assert.Equal(100, player.currentHp);
		Assert.Equal(Data.MaxGrenades, grenades.Ammo);
		Assert.Contains("HealthGain(Clone)", Names());
		Assert.Contains("pickup-GrenadesLarge", Sounds());
		Assert.Empty(Live<EnemyDrop>());
		Assert.Empty(Engine.Errors);
	}
}
