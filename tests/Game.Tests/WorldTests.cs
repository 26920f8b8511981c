/*
 * Builds small scenes in a fresh game and steps the engine frame by frame to check how enemies,
 * spawners, fluids, bouncers, platforms and launchers behave. Enemies come from Prefab, are placed
 * with Put, and get their behaviour components through the caller's callback. Shots and effects
 * carry a Probe, so Count can tally each launch by clone name through the static Probe.Started
 * list. Each test steps with Engine.Frame or Engine.Frames, asserts on positions, hit points and
 * launch counts, and ends by requiring that Engine.Errors stayed empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Enemies, spawners, platforms, fluids, bouncers and forces in the host's Area1 (floor top at
// y 8, walls at x -8 and 504), with the player of a new game standing at (96, 22).
public class WorldTests : GameTest
{
	/// <summary>
	/// Set by the constructor; xUnit builds a new instance for each Fact, so each test starts from
	/// its own new game.
	/// </summary>
	readonly Creature player;

	public WorldTests()
	{
		player = NewGame();
	}

	// An enemy prefab built like the host's player: Creature, CharacterController, CharacterMotor and
	// CharacterAnimator with its animated sprite child, then the caller's parts.
	static GameObject Prefab(Action<GameObject> add)
	{
		GameObject p = Engine.CreatePrefab("Enemy");
		// The death effect is a counted "Poof" prefab, so Count("Poof") tells how many of these
		// enemies died through Kill rather than being removed. MaxHp 3 is the baseline the tank
		// test checks against.
		Boot.Add<Creature>(p, c => { c.creatureFaction = Faction.Animals; c.MaxHp = 3; c.hurtMode = HurtMode.StunKnockback; c.shakeOnDeath = new CameraShakeOnDestruct(); c.DeathEffect = Counted("Poof"); });
		Boot.Add<CharacterController>(p, c => { c.radius = 6; c.height = 28; });
		p.AddComponent<CharacterMotor>();
		// The 16x32 sprite sits on a child at the root's origin and is the same sprite handed to
		// the animator on the next line.
		tk2dAnimatedSprite sprite = Boot.Add<tk2dAnimatedSprite>(Boot.Obj("Sprite", p, 0, 0), s => s.size = new Vector3(16, 32, 0));
		Boot.Add<CharacterAnimator>(p, a => a.animatedSprite = sprite);
		// The caller's parts go on last, so they find the creature, controller, motor and animator
		// already attached.
		add(p);
		return p;
	}

	static T Put<T>(GameObject prefab, float x, float y) where T : Component
	{
		// Instantiate returns an Object, hence the cast. GetComponent looks only on the clone's
		// root, which is where Prefab's callback adds the behaviour being asked for.
		return ((GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity)).GetComponent<T>();
	}

	static SimpleMovementModule Walker(float x, float y, Action<SimpleMovementModule> set)
	{
		// The random start direction is off and the walker faces +x, so runs are repeatable. The
		// caller's set runs after these defaults and may override them, as the flyer does with its
		// diagonal.
		return Put<SimpleMovementModule>(Prefab(p => Boot.Add<SimpleMovementModule>(p, m => { m.startRandomDirection = false; m.currentDirection = new Vector3(1, 0, 0); set(m); })), x, y);
	}

	// A projectile prefab that counts its launches by name.
	static GameObject Shot(string name)
	{
		GameObject g = Engine.CreatePrefab(name);
		// As with the sensor boxes, the true flag makes this 4x4x16 box a trigger.
		Boot.Box(g, new Vector3(4, 4, 16), true);
		Boot.Add<Projectile>(g, p => { p.damage = 1; p.spawnOnDeath = new GameObject[0]; p.limitLifetime = true; p.lifeTime = 1; });
		// A kinematic body without gravity keeps the shot moving only by the projectile's own
		// speed.
		Boot.Add<Rigidbody>(g, r => { r.isKinematic = true; r.useGravity = false; });
		g.AddComponent<Probe>();
		return g;
	}

	/// <summary>
	/// Unity names instances "&lt;prefab&gt;(Clone)", so this counts launched instances of the
	/// named prefab, never the prefab itself.
	/// </summary>
	static int Count(string shot) { return Probe.Started.Count(p => p.name == shot + "(Clone)"); }

	static void Aim(ShooterModule s, string shot, float range, float reload)
	{
		s.projectilePrefab = Shot(shot); s.minimumAimDistanceTreshold = range; s.reloadTime = reload;
		// A mask value of 1 selects only layer 0, the default layer the test boxes use.
		s.projectileVelocity = 4; s.raycastLayerMask = new LayerMask { value = 1 };
	}

	[Fact]
	public void WalkersTurnAtWallsAndLedgesChaseAndJump()
	{
		// The 64-wide platform spans x 218 to 282, so the ledge walker must turn near both edges
		// to get below 230 and above 270.
		Boot.Box(Boot.Obj("Platform", null, 250, 100), new Vector3(64, 16, 16), false);
		SimpleMovementModule wall = Walker(440, 22, m => { });
		SimpleMovementModule ledge = Walker(250, 130, m => { });
		// Jump frequency 1000 of 1000 makes jumping as likely as the setting allows. The chaser
		// starts facing right, away from the player at x 96, so ending below 160 shows that
		// chasing overrode its start direction.
		SimpleMovementModule chaser = Walker(200, 22, m => { m.alwaysChasePlayer = true; m.jumpRandomly = true; m.jumpFrequencyPartPerThousand = 1000; });
		float wallMax = 0, ledgeMin = 999, ledgeMax = 0, chaserTop = 0;
		for (int i = 0; i < 150; i++)
		{
			Engine.Frame();
			wallMax = Mathf.Max(wallMax, wall.transform.position.x);
			// Extents are recorded only while grounded, so only walking on the platform counts.
			if (ledge.GetComponent<CharacterMotor>().IsGrounded())
			{
				ledgeMin = Mathf.Min(ledgeMin, ledge.transform.position.x);
				ledgeMax = Mathf.Max(ledgeMax, ledge.transform.position.x);
			}
			chaserTop = Mathf.Max(chaserTop, chaser.transform.position.y);
		}
		// Walls stand at x 504. The walker starts at 440 and must come within 14 of the wall, then
		// end at least 40 back from its furthest point.
		Assert.True(wallMax > 490, "reached the wall: " + wallMax);
		Assert.True(wall.transform.position.x < wallMax - 40, "walked back: " + wall.transform.position.x);
		Assert.True(ledge.transform.position.y > 100, "stayed on the platform");
		Assert.True(ledgeMin < 230 && ledgeMax > 270, "walked the platform: " + ledgeMin + ".." + ledgeMax);
		Assert.True(chaser.transform.position.x < 160, "chased the player: " + chaser.transform.position.x);
		Assert.True(chaserTop > 50, "jumped: " + chaserTop);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FlyerStupidAiAndTurnLeftFollowTheirDirections()
	{
		// With gravity zeroed on the next lines, the flyer moves only along (-1, 1). The asserts
		// expect (300, 60) to become (240, 120) after 60 frames, one unit per axis per frame.
		SimpleMovementModule flyer = Walker(300, 60, m => { m.isPatternFlyer = m.enableYAxisMovement = true; m.currentDirection = new Vector3(-1, 1, 0); });
		flyer.gameObject.AddComponent<PatternFlyer>();
		flyer.GetComponent<CharacterMotor>().gravity = 0;
		StupidAiTest stupid = Put<StupidAiTest>(Prefab(p => p.AddComponent<StupidAiTest>()), 440, 40);
		// TurnLeft is given a leftward direction. The asserts then expect the motor to remember -1
		// as its last x direction with no move input left, so it drifts less than 2 units.
		CharacterMotor turner = Put<CharacterMotor>(Prefab(p => Boot.Add<TurnLeft>(p, t => t.turnDirection = new Vector3(-1, 0, 0))), 200, 22);
		float stupidMax = 0;
		for (int i = 0; i < 60; i++) { Engine.Frame(); stupidMax = Mathf.Max(stupidMax, stupid.transform.position.x); }
		Assert.Equal(240, flyer.transform.position.x, 1);
		Assert.Equal(120, flyer.transform.position.y, 1);
		Assert.True(stupidMax > 490, "walked to the wall: " + stupidMax);
		Assert.True(stupid.transform.position.x < stupidMax - 20, "turned at it: " + stupid.transform.position.x);
		Assert.Equal(-1, turner.lastMoveDirectionX);
		Assert.Equal(Vector3.zero, turner.inputMoveDirection);
		Assert.True(turner.transform.position.x < 200 && turner.transform.position.x > 198, "a frame's nudge: " + turner.transform.position.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShootersFireAtThePlayerInRangeAndJumpAndShootJumps()
	{
		int hp = player.currentHp;
		// At x 200 this shooter is 104 from the player at x 96, inside its 150 range. The one at
		// 450 is 354 away, so "F" must never launch.
		Put<ShooterModule>(Prefab(p => Boot.Add<ShooterModule>(p, s => Aim(s, "S", 150, 0.5f))), 200, 22);
		ShooterModule far = Put<ShooterModule>(Prefab(p => Boot.Add<ShooterModule>(p, s => Aim(s, "F", 150, 0.5f))), 450, 22);
		// The jumper's 5-second reload is longer than the shooters' 0.5. It is still expected to
		// launch "J" twice while jumping above y 60.
		JumpAndShoot jumper = Put<JumpAndShoot>(Prefab(p => { Boot.Add<ShooterModule>(p, s => Aim(s, "J", 150, 5)); Boot.Add<JumpAndShoot>(p, j => j.fireAtTopOfJump = true); }), 0, 22);
		float top = 0;
		for (int i = 0; i < 70; i++) { Engine.Frame(); top = Mathf.Max(top, jumper.transform.position.y); }
		Assert.Equal(3, Count("S"));
		Assert.Equal(0, Count("F"));
		Assert.Equal(2, Count("J"));
		Assert.True(top > 60, "jumped: " + top);
		// Comparing with the hit points read before the loop shows that at least one shot reached
		// the player.
		Assert.True(player.currentHp < hp, "hit");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TankRaisesItsTurretIsHurtOnlyWhileUpAndPausesItsLaunchers()
	{
		// Kept in a local so the test can check that the turret animation ends on this very clip.
		AnimationClip up = new AnimationClip { name = "TankUp", length = 0.2f };
		Tank tank = Put<Tank>(Prefab(p =>
		{
			Animation turret = Boot.Obj("Turret", p, 0, 8).AddComponent<Animation>();
			SimpleProjectileLauncher idle = Boot.Add<SimpleProjectileLauncher>(Boot.Obj("Launcher", p, 0, 16), l =>
			{
				// The idle launcher fires straight up with a fixed 0.2-second first wait and
				// reload, and ignores distance, so only the tank's pausing stops it.
				l.prefabs = new[] { Shot("L") }; l.direction = new Vector3(0, 1, 0); l.projectileVelocity = 4; l.ignoreMaxDistance = true;
				l.reloadTimeSecondsMin = l.reloadTimeSecondsMax = 0.2f; l.useFixedFirstDuration = true; l.firstDuration = 0.2f;
			});
			Boot.Add<Tank>(p, t =>
			{
				// Range 200 covers the player at x 96 from the tank at 250, a distance of 154. Aim
				// sets a 1-second reload, and ShotsFired 2 allows two turret shots.
				Aim(t, "T", 200, 1); t.TurretBase = turret; t.TurretSprite = turret.gameObject; t.LaunchersDuringIdle = new[] { idle };
				t.TankUp = up; t.TankDown = new AnimationClip { name = "TankDown", length = 0.2f }; t.ShotsFired = 2;
				t.DisableLaunchersTime = t.waitBeforeFirstShot = t.waitBetweenShots = 0.1f; t.TurretUpTime = 2;
			});
		}), 250, 22);
		Creature body = tank.GetComponent<Creature>();
		SimpleProjectileLauncher launcher = tank.LaunchersDuringIdle[0];
		Engine.Frames(2);
		// Two frames in, with DisableLaunchersTime 0.1, the idle launcher is already paused.
		Assert.False(launcher.LauncherEnabled);
		// Struck while the turret is still down, the tank keeps all 3 of its hit points.
		body.wasHurt(player.transform.position, 1, DamageType.Normal);
		Assert.Equal(3, body.currentHp);
		Engine.Frames(30);
		Assert.Same(up, tank.TurretBase.clip);
		Assert.Equal(2, Count("T"));
		Assert.Equal(0, Count("L"));
		// With the turret up, the same blow now costs a hit point, from 3 to 2.
		body.wasHurt(player.transform.position, 1, DamageType.Normal);
		Assert.Equal(2, body.currentHp);
		Engine.Frames(2);
		// Two frames after the hit the tank is invulnerable again and its idle launcher is back
		// on. Over the next 50 frames it must launch five times.
		Assert.True(body.takesNoDamage);
		Assert.True(launcher.LauncherEnabled);
		Engine.Frames(50);
		Assert.Equal(5, Count("L"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SensorsReportOccupantsAndHeadTrackerFollowsThePlayer()
	{
		GameObject room = Boot.Obj("Room", null, 300, 22);
		// The trigger box spans x 276 to 324, so the enemy placed at 290 is inside from its first
		// frame.
		Boot.Box(room, new Vector3(48, 32, 16), true);
		OccupationSensor sensor = room.AddComponent<OccupationSensor>();
		Interactive interactive = Boot.Add<Interactive>(room, i => i.sensor1 = sensor);
		List<string> log = new List<string>();
		sensor.OnNewOccupant += c => log.Add("+" + c.creatureFaction);
		sensor.OnLostOccupant += c => log.Add("-" + c.creatureFaction);
		Put<Creature>(Prefab(p => { }), 290, 22);
		HeadTracker head = Boot.Add<HeadTracker>(Boot.Obj("Head", null, 200, 60), h => { h.radius = 40; h.trackSpeed = 0.2f; });
		HeadTracker clamped = Boot.Add<HeadTracker>(Boot.Obj("Clamped", null, 170, 40), h => { h.radius = 40; h.trackSpeed = 0.2f; h.clampAngle = true; h.minAngle = -60; h.maxAngle = 60; });
		Engine.Frames(5);
		Assert.Null(interactive.occupant);
		player.transform.position = new Vector3(310, 22, 0);
		Engine.Frames(10);
		Assert.Same(player, interactive.occupant);
		Assert.Same(interactive, player.CurrentInteractive);
		player.transform.position = new Vector3(190, 22, 0);
		Engine.Frames(20);
		// The enemy never leaves, so its arrival is logged with no matching departure. The
		// player's entry and exit follow it in order.
		Assert.Equal(new[] { "+Animals", "+PLAYER", "-PLAYER" }, log);
		Assert.Null(interactive.occupant);
		Assert.Null(player.CurrentInteractive);
		float z = head.transform.eulerAngles.z;
		// The player at (190, 22) is about 39.3 units from the head at (200, 60), just inside its
		// radius 40. The clamped tracker at (170, 40) is about 26.9 away.
		Assert.True(z > 120 && z < 180, "turned to the player below left: " + z);
		// A -60 degree rotation reads back from eulerAngles as 360 - 60 = 300.
		Assert.Equal(300, clamped.transform.eulerAngles.z, 1);   // below right, held at its -60 limit
		player.transform.position = new Vector3(96, 22, 0);
		Engine.Frames(60);
		// At (96, 22) the player is about 110.7 from the head, outside its radius, so the head
		// should turn back toward zero.
		Assert.True(head.transform.eulerAngles.z < z / 10, "eased back: " + head.transform.eulerAngles.z);
		Assert.Empty(Engine.Errors);
	}

	static CreatureSpawner Spawner(GameObject prefab, float x, bool singleKey)
	{
		return Boot.Add<CreatureSpawner>(Boot.Obj("Spawner", null, x, 22), s =>
		{
			// The player at x 96 lies in the 50 to 300 band of both spawners: 76 from the one at x
			// 20 and 104 from the one at x 200. A live spawn is kept within 250.
			s.Prefab = prefab.GetComponent<Creature>(); s.UseSingleSpawnKey = singleKey; s.waitSpawnTimeSeconds = 2;
			s.minFirstTimeSpawnDistance = s.minSpawnDistance = 50; s.maxSpawnDistance = 300; s.maxLiveDistance = 250;
		});
	}

	[Fact]
	public void SpawnerSpawnsInItsBandRespawnsAfterTheWaitDespawnsWhenFarAndKeepsItsSingleSpawnKey()
	{
		GameObject prefab = Prefab(p => { });
		CreatureSpawner spawner = Spawner(prefab, 20, false), once = Spawner(prefab, 200, true);
		Engine.Frames(2);
		Assert.NotNull(spawner.instance);
		Assert.Equal(1, once.noTimesSpawned);
		spawner.instance.Kill(false);
		once.instance.Kill(false);
		// Sixty frames are not enough for the 2-second respawn wait, but the hundred that follow
		// are.
		Engine.Frames(60);
		Assert.Equal(1, spawner.noTimesSpawned);
		Engine.Frames(100);
		Assert.Equal(2, spawner.noTimesSpawned);
		// The single-key spawner records its spawn as a game flag built from the area name.
		Assert.True(CoreSystems.GameDataUtil.getFlagState(once.generateKey("Area1")));
		// At x 400 the player is 380 from the spawner at x 20, beyond maxLiveDistance 250, so its
		// instance is removed.
		player.transform.position = new Vector3(400, 22, 0);
		Engine.Frames(60);
		Assert.True(spawner.instance == null, "despawned");
		Assert.Equal(2, Count("Poof"));   // silently: only the two kills left a death effect
		player.transform.position = new Vector3(96, 22, 0);
		// A new single-key spawner with the same settings at the same spot. The test expects it
		// never to spawn while the first one's flag stays set.
		CreatureSpawner again = Spawner(prefab, 200, true);
		Engine.Frames(60);
		Assert.Equal(3, spawner.noTimesSpawned);
		Assert.Equal(1, once.noTimesSpawned);
		Assert.Equal(0, again.noTimesSpawned);
		Assert.Empty(Engine.Errors);
	}

	// A prefab that counts its launches (an effect, a sprite); with a size it carries a tk2dSprite.
	static GameObject Counted(string name, float size = 0)
	{
		GameObject g = Engine.CreatePrefab(name);
		// Only sized prefabs get a square tk2dSprite, which the fluid tiles use for their top and
		// deep sprites.
		if (size > 0) Boot.Add<tk2dSprite>(g, s => s.size = new Vector3(size, size, 0));
		g.AddComponent<Probe>();
		return g;
	}

	[Fact]
	public void FluidBodyBuildsPillarsSplashesRipplesHurtsAndLetsGo()
	{
		GameObject water = Boot.Obj("Water", null, 248, 56);
		FluidTile top = Boot.Add<FluidTile>(water, t =>
		{
			t.FluidType = PhysicalMediumType.Water; t.DealsDamagePerTimeSeconds = 0.5f; t.rippleDamping = 0.2f; t.rippleSpring = 0.05f;
			t.topSprite = Counted("Top", 16); t.sprite = Counted("Deep", 16); t.splashDownEffect = Counted("SplashDown"); t.splashUpEffect = Counted("SplashUp");
			t.trailEffectDown = Boot.Add<TimedTrailEffect>(Counted("Trail"), e => e.lifeTime = 0.3f).gameObject;
			t.splashDownSfx = new AudioClip { name = "splash-down" }; t.splashUpSfx = new AudioClip { name = "splash-up" };
		});
		FluidBody body = Boot.Add<FluidBody>(water, b =>
		{
			b.fluidType = PhysicalMediumType.Water; b.topLeft = top;
			// The corners span x 248 to 312 and y 56 to 24. Five columns 16 apart (248, 264, 280,
			// 296, 312) match the five pillars and five top sprites asserted below.
			b.topRight = Boot.Obj("TopRight", null, 312, 56).AddComponent<FluidTile>();
			b.bottomRight = Boot.Obj("BottomRight", null, 312, 24).AddComponent<FluidTile>();
		});
		Engine.Frames(25);   // a creature splashes once it has lived SPLASH_MIN_LIVE_TIMER
		FluidPillar[] pillars = water.GetComponentsInChildren<FluidPillar>();
		Assert.Equal(5, pillars.Length);
		Assert.Equal(5, Count("Top"));
		Assert.Equal(15, Count("Deep"));   // every row below the top of each pillar
		int hp = player.currentHp;
		// x 280 is the middle of those five columns. The player drops into it, and the dip of
		// pillars[2] is tracked.
		player.transform.position = new Vector3(280, 22, 0);
		float low = 99;
		for (int i = 0; i < 30; i++) { Engine.Frame(); low = Mathf.Min(low, pillars[2].transform.position.y - pillars[2].startPosition.y); }
		Assert.Equal(PhysicalMediumType.Water, player.Motor.CurrentMedium);
		Assert.Equal(1, Count("SplashDown"));
		Assert.Equal(1, Count("Trail"));
		Assert.True(low < -1, "the surface dipped: " + low);
		// With DealsDamagePerTimeSeconds 0.5, the test expects one point of damage within 30
		// frames in the water and four more over the next 100.
		Assert.Equal(hp - 1, player.currentHp);
		Engine.Frames(100);
		Assert.Equal(hp - 5, player.currentHp);
		// After the ripple damps out, the tracked pillar is back at its start height, to the
		// nearest unit.
		Assert.Equal(pillars[2].startPosition.y, pillars[2].transform.position.y, 0);
		player.transform.position = new Vector3(330, 22, 0);   // out past the last pillar
		Engine.Frames(2);
		Assert.Equal(PhysicalMediumType.Air, player.Motor.CurrentMedium);
		Assert.Equal(1, Count("SplashUp"));
		Assert.Empty(Engine.Errors);
	}


	static OccupationSensor Sensor(GameObject parent, float size)
	{
		GameObject g = Boot.Obj("Sensor", parent, 0, 0);
		Boot.Box(g, new Vector3(size, size, 16), true);
		return g.AddComponent<OccupationSensor>();
	}

	float Top(int frames)
	{
		float top = 0;
		for (int i = 0; i < frames; i++) { Engine.Frame(); top = Mathf.Max(top, player.transform.position.y); }
		return top;
	}

	[Fact]
	public void BouncersLaunchTheirCreaturesAndTheMirrorReflectsShots()
	{
		Boot.Add<MirrorBouncer>(Boot.Obj("Mirror", null, 250, 150), m => m.BouncerRotation = 45);
		// The shot starts 40 left of the mirror moving +x. The 45-degree mirror must turn it to
		// (0, -4) without changing its speed.
		Projectile shot = Put<Projectile>(Shot("M"), 210, 150);
		shot.speed = new Vector3(4, 0, 0);
		// The hammer strikes a button wired to the pad the player stands on.
		CoreSystems.PlayerData.HasAtLeastOneHammer = true;
		// The player needs an unlocked hammer for Fire1 to swing one at the button.
		CoreSystems.PlayerData.HammerInventory[0].IsUnlocked = true;
		GameObject pad = Boot.Obj("Pad", null, 96, 12);
		Boot.Box(pad, new Vector3(32, 16, 16), true);
		pad.AddComponent<Animation>();
		HammerBouncer hammerPad = Boot.Add<HammerBouncer>(pad, h =>
		{
			h.polarity = 1; h.ChildEffectPrefab = Counted("Launch"); h.bounceSound = new AudioClip { name = "boing" };
			// A solid plate under the pad. The test later checks that it is still not a trigger
			// after the launch.
			h.buttonCollider = Boot.Box(Boot.Obj("Plate", pad, 0, -12), new Vector3(32, 8, 16), false);
		});
		GameObject button = Boot.Obj("Button", null, 112, 22);
		Boot.Box(button, new Vector3(16, 16, 16), true);
		Boot.Add<GenericHammerButton>(button, b => b.trigger = hammerPad);
		Engine.Frames(20);
		Assert.Equal(0, shot.speed.x, 3);
		Assert.Equal(-4, shot.speed.y, 3);
		Input.SetButton("Fire1", true);
		// Swinging hits the button at x 112, which triggers the pad under the player. Polarity 1
		// goes with the player ending right of x 110.
		Assert.True(Top(30) > 45, "the hammer pad launched the player");
		Input.SetButton("Fire1", false);
		Assert.True(player.transform.position.x > 110);
		Assert.Equal(1, Count("Launch"));
		Assert.False(hammerPad.buttonCollider.isTrigger);
		GameObject emptyPad = Boot.Obj("Empty pad", null, 300, 150);
		emptyPad.AddComponent<Animation>();
		HammerBouncer empty = Boot.Add<HammerBouncer>(emptyPad, h => h.buttonCollider = Boot.Box(Boot.Obj("Plate", emptyPad, 0, -12), new Vector3(32, 8, 16), false));
		Engine.Frame();
		// Here only the absence of errors is checked.
		empty.Trigger(HammerChargeLevel.normal);   // struck before anything ever stood on it

		GameObject radial = Boot.Obj("Radial", null, 300, 40);
		Boot.Add<RadialBouncer>(radial, b => { b.Power = 200; b.GetComponent<SphereCollider>().radius = 12; });
		player.transform.position = new Vector3(300, 90, 0);
		// Dropped from y 90 onto the 12-radius radial bouncer, the player must rise above 130
		// within 40 frames. The bouncer is then destroyed so it cannot act on the flower part of
		// the test.
		Assert.True(Top(40) > 130, "bounced up");
		UnityEngine.Object.Destroy(radial);

		GameObject flower = Boot.Obj("Flower", null, 420, 40);
		flower.AddComponent<Animation>();
		GameObject headBase = Boot.Obj("HeadBase", flower, 0, 0), head = Boot.Obj("Head", headBase, 0, 16);
		head.AddComponent<Animation>();
		AudioClip sound = new AudioClip { name = "flower" };
		Boot.Add<FlowerBouncer>(flower, f =>
		{
			f.Angle = 45; f.Power = 300; f.HeadBase = headBase; f.Head = head; f.Forward = Boot.Obj("Forward", head, 0, 16);
			f.HeadOpenSprite = Boot.Obj("Open", head, 0, 0); f.HeadClosedSprite = Boot.Obj("Closed", head, 0, 0);
			// Two nested trigger sensors on the flower: 96 wide to follow the player, 24 wide to
			// devour.
			f.FollowRadius = Sensor(flower, 96); f.DevourRadius = Sensor(flower, 24);
			f.DevourAnim = f.ShakingAnim = f.ShotAnim = new AnimationClip { name = "Chomp" }; f.DevourSfx = f.ShakeSfx = f.ShotSfx = sound;
		});
		player.transform.position = new Vector3(420, 22, 0);
		Engine.Frames(30);
		// Standing at the flower's x, the player is swallowed, paused and held within a unit of
		// the head.
		Assert.True(player.Paused);
		Assert.True((head.transform.position - player.transform.position).magnitude < 1, "held in the head");
		Engine.Frames(50);
		Assert.False(player.Paused);
		// Once released, the player must rise above y 70 and move left past x 390 from 420.
		Assert.True(Top(10) > 70 && player.transform.position.x < 390, "shot up left: " + player.transform.position);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PlatformsForcesDamageAreasAndGravityMoveWhatTheyHold()
	{
		MovingPlatform platform = Boot.Add<MovingPlatform>(Boot.Obj("Platform", null, 200, 150), m => { m.initialDirection = new Vector3(3, 4, 0); m.maxVelocity = 50; });
		Creature victim = Put<Creature>(Prefab(p => { }), 200, 22);
		GameObject hurt = Boot.Obj("Spikes", null, 200, 22);
		Boot.Box(hurt, new Vector3(32, 32, 16), true);
		hurt.AddComponent<DamageArea>();
		GameObject updraft = Boot.Obj("Updraft", null, 300, 40);
		Boot.Box(updraft, new Vector3(32, 64, 16), true);
		Boot.Add<ContinousForce>(updraft, c => { c.Direction = new Vector3(0, 2, 0); c.Power = 60; });
		GameObject hover = Boot.Obj("Hover", null, 400, 100);
		Boot.Add<Rigidbody>(hover, r => r.useGravity = false);
		Boot.Add<SimpleGravity>(hover, g => g.force = new Vector3(0, -100, 0));
		Boot.Add<SimpleHoverModule>(hover, h => { h.raycastDirection = new Vector3(0, -1, 0); h.hoverDistance = 32; h.hoverPower = 300; h.layerMask = new LayerMask { value = 1 }; });
		player.transform.position = new Vector3(300, 22, 0);
		float low = 999;
		for (int i = 0; i < 50; i++) { Engine.Frame(); low = Mathf.Min(low, hover.transform.position.y); }
		// Moving (30, 40) from (200, 150) is 50 units along (3, 4)/5, the platform's initial
		// direction at its maxVelocity of 50.
		Assert.Equal(230, platform.transform.position.x, 1);
		Assert.Equal(190, platform.transform.position.y, 1);
		// The victim stands inside the 32x32 spikes at (200, 22). A destroyed Unity object
		// compares equal to null.
		Assert.True(victim == null, "killed by the damage area");
		// The updraft box spans y 8 to 72 around the player at (300, 22), so an upward push is
		// expected to carry it above y 50.
		Assert.True(player.transform.position.y > 50, "lifted: " + player.transform.position.y);
		// Gravity of -100 pulls the hover body down until its downward ray on layer 0, with
		// hoverDistance 32, holds it between 16 and 60.
		Assert.True(low < 60 && low > 16, "fell to its hover height: " + low);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShotsAreHeldByAWallAKeyAndTheLiveCap()
	{
		GameObject wall = Boot.Obj("Wall", null, 150, 40);
		// The wall at x 150 stands between the shooter at 200 and the player at 96. The test
		// expects no "S" shot while the wall stands, though the player is in range.
		Boot.Box(wall, new Vector3(8, 64, 16), false);
		Put<ShooterModule>(Prefab(p => Boot.Add<ShooterModule>(p, s => Aim(s, "S", 150, 0.5f))), 200, 22);
		Boot.Add<SimpleProjectileLauncher>(Boot.Obj("Launcher", null, 300, 22), l =>
		{
			l.prefabs = new[] { Shot("L") }; l.direction = new Vector3(0, 1, 0); l.projectileVelocity = 4; l.ignoreMaxDistance = true;
			l.reloadTimeSecondsMin = l.reloadTimeSecondsMax = l.firstDuration = 0.1f; l.useFixedFirstDuration = true;
			// maxProjectilesAlive 2 limits the launcher to two shots alive at once. The "gate"
			// flag is the key it listens for.
			l.keepTrackOfCount = true; l.maxProjectilesAlive = 2; l.listenForKey = "gate";
		});
		Engine.Frames(30);
		Assert.Equal(0, Count("S"));
		Assert.Equal(2, Count("L"));
		CoreSystems.GameDataUtil.setFlagState("gate", true);
		UnityEngine.Object.Destroy(wall);
		Engine.Frames(60);
		Assert.True(Count("S") > 0, "fired once the wall was gone");
		// With the flag set and the wall gone, the shooter fires but the launcher adds no shots.
		Assert.Equal(2, Count("L"));
		CoreSystems.GameDataUtil.setFlagState("gate", false);
		Engine.Frames(10);
		// Ten frames after the flag is cleared, two more shots have launched, for 4 in all.
		Assert.Equal(4, Count("L"));
		Assert.Empty(Engine.Errors);
	}
}
