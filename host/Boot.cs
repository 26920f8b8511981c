// The Unity player's part: the boot objects, prefabs and scenes that scene files would hold, built in
// code with their inspector values. Art and sound are blank placeholders (named textures and clips).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using tk2dRuntime.TileMap;

/// <summary>
/// Start resets the engine, builds the CoreSystems object with its prefabs, and registers one build
/// method per scene name. It then asks for the title scene, so every other scene is built only when
/// the engine loads it by that name.
/// </summary>
public static class Boot
{
	// Two areas of 32 x 16 tiles of 16 units, side by side on the world map (4 area tiles a map tile).
	const int AreaW = 32, AreaH = 16, MapW = 16, MapH = 4;
	/// <summary>
	/// The floor box in AreaScene is 16 high and centred at y 0, so its top is at 8. The player's
	/// controller is 28 high, so a centre at 24 puts its bottom at 10, two units above the floor,
	/// and gravity settles it there.
	/// </summary>
	const float StandY = 24f;   // standing on a floor whose top is at y 8
	const string MapScene = "MapScene";

	/// <summary>
	/// One area scene: its world map column, its entrances and its single exit. AreaScene and
	/// MakeCoreSystems both read it, so the entrance numbers in each Area match those in
	/// GlobalGameData.
	/// </summary>
	class AreaDef
	{
		public string Scene;
		/// <summary>
		/// Each area is 32 x 16 area tiles, at 4 to a map tile that makes 8 x 4 map tiles. So Area1
		/// takes columns 0 to 7 and Area2 starts at column 8.
		/// </summary>
		public int MapX;
		public float[] Entrances;   // x of entrance 1, 2, ...
		/// <summary>
		/// This is the x of the one exit object, index 0. Area1's exit at 488 is near its right
		/// wall, which starts at 504. Area2's exit at 8 is near its left wall, which ends at -8.
		/// </summary>
		public float ExitX;
		public string Target;
		public int TargetEntrance;
		public bool Extras;         // holds the powerup and the dialogue trigger
	}

	/// <summary>
	/// The two areas form a loop. Area1's exit leads to Area2 entrance 1 at x 48. Area2's exit
	/// leads to Area1 entrance 2 at x 440, which lies just left of Area1's own exit.
	/// </summary>
	static readonly AreaDef[] Areas = {
		new AreaDef { Scene = "Area1", MapX = 0, Entrances = new float[] { 96, 440 }, ExitX = 488, Target = "Area2", TargetEntrance = 1, Extras = true },
		new AreaDef { Scene = "Area2", MapX = 8, Entrances = new float[] { 48 }, ExitX = 8, Target = "Area1", TargetEntrance = 2 },
	};

	/// <summary>
	/// MakeCameras sets both of these. The main camera goes to CoreSystems and the background
	/// camera to each Background, so MakeCameras must run before any background scene is built.
	/// </summary>
	static Camera cameraPrefab, backgroundCameraPrefab;
	/// <summary>
	/// MakeCoreSystems sets both. MainMenuScene and AreaScene read them, so they stay null until it
	/// has run.
	/// </summary>
	public static GameObject creditsPrefab, dialoguePrefab;

	// Starts the game as the player would: saves go in saveFolder; the title screen loads with the first frame.
	public static void Start(string saveFolder)
	{
		Engine.Reset();
		// GetFullPath turns a relative saveFolder into an absolute one, so a later change of
		// working directory does not move the saves.
		Application.dataPath = Path.Combine(Path.GetFullPath(saveFolder), "Data");   // saves land in its parent
		// This runs before any scene loads, so the prefabs and static fields the scene builders
		// read already exist.
		MakeCoreSystems();
		Engine.RegisterScene("MainMenuScene", MainMenuScene);
		Engine.RegisterScene(MapScene, MapSceneBuild);
		foreach (AreaDef area in Areas)
		{
			// Since C# 5 the foreach variable is a new variable on each pass, so each lambda
			// builds its own area and not the last one in the array.
			Engine.RegisterScene(area.Scene, () => AreaScene(area));
			Engine.RegisterScene(area.Scene + "Background", () => BackgroundScene(area));
		}
		Application.LoadLevel("MainMenuScene");
	}

	// What the GUI drew in the last frame, the music, and the player when there is one.
	public static string Status()
	{
		// Newlines in the drawn text become spaces, so the whole gui part stays on one output
		// line.
		StringBuilder sb = new StringBuilder("gui: " + string.Join(" | ", GUILayout.Drawn).Replace("\n", " "));
		// When CoreSystems.isNull() is true only the gui part is returned, because the music and
		// player parts read through CoreSystems.
		if (CoreSystems.isNull()) return sb.ToString();
		SoundManager sound = CoreSystems.SoundManager;
		if (sound != null && sound.currentMusicTheme != null)
		{
			AudioSource music = sound.GetComponent<AudioSource>();
			// The invariant culture always prints the volume with a dot, as in 0.80, whatever the
			// machine's locale. The clip is read only while music is playing.
			sb.Append("\nmusic: " + sound.currentMusicTheme.key + (sound.IsPlayingMusic
				? string.Format(System.Globalization.CultureInfo.InvariantCulture, ", playing {0} at volume {1:0.00}", music.clip.name, music.volume)
				: ", stopped"));
		}
		GameMaster master = CoreSystems.GameMaster;
		// PlayerAsCreature is read only when a GameMaster exists; otherwise player stays null and
		// the player line is left out.
		Creature player = master != null ? master.PlayerAsCreature : null;
		if (player != null)
		{
			Vector3 p = player.transform.position;
			sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
				"\nplayer: ({0:0.0}, {1:0.0}) hp {2} gold {3} area {4}", p.x, p.y, player.currentHp, player.currentGold,
				master.CurrentArea != null ? master.CurrentArea.SceneName : "-");
		}
		return sb.ToString();
	}

	// ---- helpers ----

	public static GameObject Obj(string name, GameObject parent, float x, float y, float z = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent.transform;
		// The position is set after parenting and as a local position. So x, y and z are relative
		// to the parent when there is one, and world coordinates when there is none.
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	/// <summary>
	/// Adds the component and runs set on it before returning it, so the caller gets an already
	/// filled component that it can store in a field directly.
	/// </summary>
	public static T Add<T>(GameObject g, Action<T> set) where T : Component
	{
		T c = g.AddComponent<T>();
		set(c);
		return c;
	}

	// A private [SerializeField], as the inspector sets it.
	static void SetField(object target, string field, object value)
	{
		// Only instance fields declared on the runtime type itself are searched, so a private
		// field of a base class is not found. A name that is not found makes GetField return null,
		// and SetValue then throws NullReferenceException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static Texture Tex(string name) { return new Texture { name = name }; }
	/// <summary>
	/// A clip is half a second long unless a length is given; the music tracks pass 120.
	/// </summary>
	public static AudioClip Clip(string name, float length = 0.5f) { return new AudioClip { name = name, length = length }; }
	public static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }
	/// <summary>
	/// The value is a bit set of layers. Mask(1) selects layer 0 only, and Mask(1 &lt;&lt; 10),
	/// that is 1024, selects layer 10 only.
	/// </summary>
	static LayerMask Mask(int value) { return new LayerMask { value = value }; }

	// A one-shot effect that removes itself.
	static GameObject Effect(string name)
	{
		GameObject g = Engine.CreatePrefab(name);
		// Each effect is a half-second particle system with AutoDestruct. Every call builds a new
		// prefab, so MakeGrenade gets a separate GrenadeExplosion and SuperGrenadeExplosion.
		Add<ParticleSystem>(g, p => p.duration = 0.5f);
		g.AddComponent<AutoDestruct>();
		return g;
	}

	/// <summary>
	/// Size is the full extent, centred on the object. A trigger box reports overlaps without
	/// blocking movement.
	/// </summary>
	public static BoxCollider Box(GameObject g, Vector3 size, bool trigger)
	{
		return Add<BoxCollider>(g, b => { b.size = size; b.isTrigger = trigger; });
	}

	static tk2dSprite Sprite(GameObject g, float w, float h)
	{
		return Add<tk2dSprite>(g, s => s.size = new Vector3(w, h, 0));
	}

	public static tk2dTileMap TileMap(GameObject g, int w, int h, params string[] layers)
	{
		tk2dTileMap map = Add<tk2dTileMap>(g, m => { m.width = w; m.height = h; });
		map.Layers = new Layer[layers.Length];
		for (int i = 0; i < layers.Length; i++)
			map.Layers[i] = new Layer(w, h) { gameObject = Obj(layers[i], g, 0, 0) };
		return map;
	}

	// ---- the boot objects and prefabs ----

	static void MakeCoreSystems()
	{
		GameObject go = new GameObject("CoreSystems");
		CoreSystems core = go.AddComponent<CoreSystems>();   // first, so its Start sets the instance the others use
		go.AddComponent<AudioSource>();                      // the music
		go.AddComponent<Constants>();

		GameWorld world = Add<GameWorld>(go, w =>
		{
			// startSceneName and startEntranceIndex put a new game at Area1's entrance 1, x 96.
			w.mapSceneFolder = "Map"; w.mapSceneName = MapScene; w.levelsFolder = "Levels"; w.backgroundsFolder = "Backgrounds";
			w.startSceneName = Areas[0].Scene; w.startEntranceIndex = 1;
		});
		GlobalGameSetings settings = Add<GlobalGameSetings>(go, s => s.gameWorld = world);

		GlobalGameData data = Add<GlobalGameData>(go, d =>
		{
			d.time = "";
			d.allValidMapTiles = new List<Tile2>();
			// All 16 x 4 = 64 map tiles are listed as valid, which exactly covers the two areas' 8
			// x 4 blocks of map tiles.
			for (int x = 0; x < MapW; x++)
				for (int y = 0; y < MapH; y++) d.allValidMapTiles.Add(new Tile2(x, y));
			d.areaConfigurations = new List<AreaConfiguration>();
			foreach (AreaDef a in Areas)
			{
				// Each configuration repeats its scene's Area: the same scene and background
				// names, and entrances numbered from 1 at the same x and StandY that AreaScene
				// uses.
				AreaConfiguration conf = new AreaConfiguration { SceneName = a.Scene, BackgroundScene = a.Scene + "Background", EntrancePoints = new List<AreaEntranceConfiguration>() };
				for (int i = 0; i < a.Entrances.Length; i++)
					conf.EntrancePoints.Add(new AreaEntranceConfiguration { EntranceIndex = i + 1, position = new Vector3(a.Entrances[i], StandY, 0) });
				d.areaConfigurations.Add(conf);
			}
			// GoldArtifact gives the same key, Area1.goldArtifact, that AreaScene gives the
			// pickup's own configuration.
			d.powerupConfigurations = new List<PowerupConfiguration> { GoldArtifact() };
			d.ghostKeys = new List<string>();
			d.goldHarvestScenes = d.smallArtifactsScenes = d.largeArtifactsScenes = "";
			// This matches the single small gold artifact that is built in Area1.
			d.totalSmallGoldArtifacts = 1;
		});

		Add<AssetContainer>(go, a =>
		{
			a.HPIcon = Tex("HPIcon"); a.GrenadesIcon = Tex("GrenadesIcon"); a.GoldIcon = Tex("GoldIcon");
			a.NextDialogIcon = Tex("NextDialogIcon"); a.SoulStoneIcon = Tex("SoulStoneIcon");
			a.DialogStart = Clip("dialog-start"); a.DialogEnd = Clip("dialog-end"); a.DialogNext = Clip("dialog-next");
			a.HpWarningBeep = Clip("hp-warning-beep"); a.takePowerupSound = Clip("take-powerup");
		});

		Add<SoundManager>(go, s =>
		{
			s.sfxAudioVolume = 1f;
			// The third key comes from MusicTrackKey.GuardonSanctum, the value every AreaScene
			// sets as musicTrackKey. The other two keys are plain strings.
			s.MusicThemes = new[] { Theme("titlescreen"), Theme("endgame"), Theme(MusicTrackKey.GuardonSanctum.ToString()) };
		});

		Add<GameDataUtil>(go, u =>
		{
			u.gameStats = new GameStats();
			// playerData is private, so it is set by reflection; the inventory holds the single
			// hammer that MakeHammer builds.
			SetField(u, "playerData", new PlayerData { HammerInventory = new[] { new HammerConfiguration { Hammer = MakeHammer() } } });
		});

		// The list holds the Player, then one Normal suit per Character value, named character
		// plus suit (for example CharANormal). It ends with one drop per EnemyDropType, named
		// after the type.
		List<GameObject> prefabs = new List<GameObject> { MakePlayer() };
		foreach (Character c in Enum.GetValues(typeof(Character)))
			prefabs.Add(MakeSuit(c.ToString() + CharacterSuit.Normal));
		foreach (EnemyDropType t in Enum.GetValues(typeof(EnemyDropType)))
			prefabs.Add(MakeDrop(t));
		Add<PrefabsContainer>(go, p => p.prefabs = prefabs);

		// The cameras are built here, so cameraPrefab is set before core.mainCameraPrefab reads it
		// further down.
		MakeCameras();
		creditsPrefab = Engine.CreatePrefab("CreditsRoll");
		Add<CreditsRoll>(creditsPrefab, c => { c.scrollSpeed = 40; c.stopAtY = 600; });
		dialoguePrefab = Engine.CreatePrefab("Dialogue Welcome");
		// The welcome dialogue has a single branch, for CharA (the "Hero" below), with two
		// narrator steps. It is the prefab the Area1 dialogue trigger refers to.
		Add<Dialogue>(dialoguePrefab, d => d.dialogues = new[]
		{
			new DialogueBranch { character = Character.CharA, steps = new[]
			{
				new DialogueStep { actor = CharacterDialogueName.Narrator, actorIcon = Tex("NarratorIcon"), text = "Welcome, %7." },
				new DialogueStep { actor = CharacterDialogueName.Narrator, actorIcon = Tex("NarratorIcon"), text = "The gold artifact is yours to take." },
			} }
		});

		core.currentGameInfo = new CurrentGameInfo();
		core.playableCharacters = new[]
		{
			new PlayableCharacter { name = "Hero", character = Character.CharA },
			new PlayableCharacter { name = "Heroine", character = Character.CharB },
		};
		core.mainCameraPrefab = cameraPrefab;
		// All three masks select layer 0 alone (value 1). destructibleWallsLayer is a layer
		// number, 8, not a mask.
		core.mainCameraMask = Mask(1);
		core.sensorsRaycastMask = Mask(1);
		core.physicsRaycastMask = Mask(1);
		core.destructibleWallsLayer = 8;
		core.globalGameData = data;
		core.globalGameSettings = settings;
		core.gameplayDepth = 0;
		core.hideMouseIfNotMovedSeconds = 3;
		core.guiSkin = new GUISkin { name = "GameSkin" };
		core.flashingSpriteShader = new Shader { name = "FlashingSprite" };
		// This private name must equal the name MakePlayer gives its prefab, "Player".
		SetField(core, "playerPrefabName", "Player");
	}

	static MusicTheme Theme(string key)
	{
		// Each theme has two tracks of 120 seconds, named key-1 and key-2 (for example
		// titlescreen-1), and a timePerTrack of 90.
		return new MusicTheme { key = key, timePerTrack = 90, Tracks = new[] { Clip(key + "-1", 120), Clip(key + "-2", 120) } };
	}

	static PowerupConfiguration GoldArtifact()
	{
		// Each call returns a new object. MakeCoreSystems keeps one in the global list, and
		// AreaScene fills another with the pickup's Powerup; both share one key.
		return new PowerupConfiguration { Key = "Area1.goldArtifact", PowerupType = PowerupType.gold_artifact_small };
	}

	static Hammer MakeHammer()
	{
		GameObject g = Engine.CreatePrefab("Hammer");
		// The sprite and the trail are separate prefabs that the hammer refers to, not children of
		// the hammer object.
		GameObject sprite = Engine.CreatePrefab("HammerSprite");
		Sprite(sprite, 8, 16);
		GameObject trail = Engine.CreatePrefab("HammerTrail");
		Add<TimedTrailEffect>(trail, t => t.lifeTime = 0.3f);
		return Add<Hammer>(g, h =>
		{
			h.Type = PowerupType.hammer;
			h.HammerElement = Element.Regular;
			h.HammerHudIcon = Tex("HammerHud"); h.HammerHudSelectedIcon = Tex("HammerHudSelected");
			h.HammerSprite = sprite;
			h.SwingTrailEffect = trail;
			h.HammerHitEffect = Effect("HammerHit");
			h.HammerHitChargedEffect = Effect("HammerHitCharged");
			h.HammerHitSuperChargedEffect = Effect("HammerHitSuperCharged");
			h.HammerHitSfx = Clips("hammer-hit"); h.HammerHitGrenadeSfx = Clips("hammer-hit-grenade");
			h.HammerHitChargedSfx = Clips("hammer-hit-charged"); h.HammerHitSuperChargedSfx = Clips("hammer-hit-supercharged");
			h.HammerSwosh = Clips("hammer-swosh");
			h.HasChargeAbility = false;
		});
	}

	static GameObject MakePlayer()
	{
		GameObject p = Engine.CreatePrefab("Player");
		Add<Creature>(p, c =>
		{
			c.creatureFaction = Faction.PLAYER;
			c.hurtMode = HurtMode.StunKnockback;
			c.attackMode = AttackMode.melee;
			c.HealthGainEffectPrefab = Effect("HealthGain");
			c.RunEffectPrefab = Effect("RunDust");
			c.JumpEffectPrefab = Effect("JumpDust");
			c.LandEffectPrefab = Effect("LandDust");
			c.DoubleJumpEffectPrefab = Effect("DoubleJumpDust");
			c.DeathEffect = Effect("PlayerDeath");
			c.AnchorEffects = Obj("Anchor effects", p, 0, 0);   // where trails and launch effects hang
			c.shakeOnDeath = new CameraShakeOnDestruct { duration = 0.5f, intensity = 4 };
			c.shakeOnHurtPlayerOnly = new CameraShakeOnDestruct { duration = 0.2f, intensity = 2 };
			c.jumpSounds = Clips("jump"); c.landSounds = Clips("land"); c.footSteps = Clips("footstep");
			c.hurtSounds = Clips("hurt"); c.deathSounds = Clips("death");
		});
		// The controller has a radius of 6 and a height of 28; StandY is chosen for this height.
		Add<CharacterController>(p, c => { c.radius = 6; c.height = 28; });
		p.AddComponent<CharacterMotor>();
		p.AddComponent<CharacterAnimator>();
		Add<PlayerComponent>(p, c =>
		{
			// These clip names and lengths match the ones MakeSuit adds to the hammer anchor's
			// Animation.
			c.hammerSwing = new AnimationClip { name = "HammerSwing", length = 0.3f };
			c.hammerCharge = new AnimationClip { name = "HammerCharge", length = 0.5f };
			// Each grenade is a prefab of its own, with 10 or 20 damage.
			c.GrenadePrefab = MakeGrenade("Grenade", 10);
			c.SuperGrenadePrefab = MakeGrenade("SuperGrenade", 20);
		});
		return p;
	}

	// A thrown grenade: a body falling by its own gravity, with a blast trigger that keeps the walls near it.
	static Grenade MakeGrenade(string name, int damage)
	{
		GameObject g = Engine.CreatePrefab(name);
		Box(g, new Vector3(6, 6, 16), false);
		// Rigidbody gravity is off, so the fall comes from the Grenade's Gravity of -300 set
		// below.
		Add<Rigidbody>(g, r => r.useGravity = false);
		Add<Projectile>(g, p => { p.DisableSimpleProjectile = true; p.impactSfx = Clip("explosion"); p.spawnOnDeath = new GameObject[0]; p.fluidEffects = new ProjectileFluidEffect[0]; });
		GameObject blast = Obj("Blast", g, 0, 0);
		// The blast trigger is 64 x 64, four tiles across, centred on the grenade, so it reaches
		// 32 units each way. The solid 6 x 6 box above only handles contact.
		Box(blast, new Vector3(64, 64, 16), true);
		DestructiveCollisionCache cache = blast.AddComponent<DestructiveCollisionCache>();
		Grenade grenade = Add<Grenade>(g, n =>
		{
			n.damage = damage; n.Gravity = -300; n.AddTorque = 5; n.lifeTime = 2; n.collisionCache = cache;
			n.destructionMode = DestructionMode.onfunction; n.deathEffectPrefab = Effect(name + "Explosion");
			n.shake = new CameraShakeOnDestruct { duration = 0.3f, intensity = 3 };
		});
		cache.parent = grenade;   // Grenade's own Start hides the Destructive one that would set it
		return grenade;
	}

	// A character in a suit: the animated sprite with its anchors and the hammer's collider. The art
	// faces left (front at local -x); the animator flips it with localScale.x.
	static GameObject MakeSuit(string name)
	{
		GameObject s = Engine.CreatePrefab(name);
		Add<tk2dAnimatedSprite>(s, a =>
		{
			a.size = new Vector3(16, 32, 0);
			a.clipNames = new List<string> { "Idle", "Walk", "Jump", "Hurt", "Attack" };
			// The clip names are CharacterAnimator's defaults, and the lengths in seconds match
			// them index for index. For example, the 0.3 second Attack clip ending is what ends a
			// swing there.
			a.clipLengths = new List<float> { 1f, 0.6f, 0.5f, 0.4f, 0.3f };
		});
		// Forward is negative x because the art faces left. In the 16 x 32 sprite, feet at -14 lie
		// 2 units above the bottom edge at -16, and the projectile point at -14 lies 6 units
		// beyond the front edge at -8.
		MakeAnchor(s, AnchorType.feet, 0, -14);
		MakeAnchor(s, AnchorType.fetch_item, 0, 20);
		MakeAnchor(s, AnchorType.grenade, -6, 4);
		MakeAnchor(s, AnchorType.projectile, -14, 2);
		MakeAnchor(s, AnchorType.hammercharge, -6, 8);
		Animation swing = MakeAnchor(s, AnchorType.hammer, -6, 2).AddComponent<Animation>();
		swing.AddClip(new AnimationClip { name = "HammerSwing", length = 0.3f });
		swing.AddClip(new AnimationClip { name = "HammerCharge", length = 0.5f });
		// The hit box sits at the projectile anchor's spot. Being 16 wide, it reaches from x -22
		// to -6, entirely in front of the body.
		GameObject hit = Obj("HammerCollider", s, -14, 2);
		Box(hit, new Vector3(16, 24, 16), true);
		hit.AddComponent<HammerCollider>();
		return s;
	}

	static GameObject MakeAnchor(GameObject parent, AnchorType type, float x, float y)
	{
		// Anchor objects are named "Anchor " plus the type, for example "Anchor feet".
		GameObject g = Obj("Anchor " + type, parent, x, y);
		Add<Anchor>(g, a => a.type = type);
		return g;
	}

	static GameObject MakeDrop(EnemyDropType type)
	{
		// The type name also names the drop's pickup clip and pickup effect.
		GameObject g = Engine.CreatePrefab(type.ToString());
		Sprite(g, 8, 8);
		Box(g, new Vector3(8, 8, 16), true);
		// Gravity is off here too, and drag 4 damps any push the drop gets.
		Add<Rigidbody>(g, r => { r.useGravity = false; r.drag = 4; });
		Add<EnemyDrop>(g, d => { d.type = type; d.lifetime = 10; d.pickupSfx = Clip("pickup-" + type); d.pickupEffect = Effect("Pickup" + type); });
		return g;
	}

	static void MakeCameras()
	{
		GameObject cam = Engine.CreatePrefab("Main Camera");
		cam.transform.position = new Vector3(0, 0, -10);
		// An orthographicSize of 96 is half the view height, so the view is 192 units, or 12
		// tiles, high. The camera sits at z -10, in front of gameplay at z 0.
		cameraPrefab = Add<Camera>(cam, c => c.orthographicSize = 96);
		GameObject fade = Obj("Fade", cam, 0, 0, 1);
		// The 4096 square sprite covers far more than the view. With alpha 0 it hides nothing
		// until its colour changes.
		tk2dSprite black = Add<tk2dSprite>(fade, s => { s.size = new Vector3(4096, 4096, 0); s.color = new Color(0, 0, 0, 0); });
		Add<FadeUtil>(cam, f => f.black = black);
		cam.AddComponent<CameraPlayerFollower>();

		GameObject bg = Engine.CreatePrefab("Background Camera");
		backgroundCameraPrefab = Add<Camera>(bg, c => c.orthographicSize = 96);
	}

	// ---- scenes ----

	static void MainMenuScene()
	{
		GameObject camera = Obj("Menu Camera", null, 0, 0, -10);
		Add<Camera>(camera, c => c.orthographicSize = 96);
		GameObject background = Obj("Menu Background", null, 0, 0, 10);
		// The 1280 x 720 backdrop at z 10 lies behind the menu and fills more than the
		// 192-unit-high view.
		Sprite(background, 1280, 720);
		Add<MainMenu>(Obj("MainMenu", null, 0, 0), m =>
		{
			m.defaultSpace = 10;
			m.logotype = Tex("Logo");
			m.menuBlip = Clip("menu-blip");
			m.playBlip = Clip("play-blip");
			m.backgroundObject = background;
			m.cameraObject = camera;
			m.CreditsRollPrefab = creditsPrefab;
		});
	}

	static void MapSceneBuild()
	{
		// The map is built around -2000, -2000, away from the areas, which span x -24 to 520 near
		// the origin.
		GameObject root = Obj("Map", null, -2000, -2000);
		tk2dTileMap map = TileMap(root, MapW, MapH, "fog");
		for (int x = 0; x < MapW; x++)
			for (int y = 0; y < MapH; y++) map.Layers[0].SetTile(x, y, 0);
		GameObject marker = Obj("MapMarker", null, -2000, -2040, -2);
		Sprite(marker, 8, 8);
		GameObject indicator = Obj("PlayerIndicator", null, -2000, -2000, -2);
		Sprite(indicator, 8, 8);
		GameObject camera = Obj("Map Camera", null, -1936, -1984, -10);
		// The camera and the backdrop share one centre, -1936, -1984; a size of 40 shows 80 units
		// of height.
		Camera mapCamera = Add<Camera>(camera, c => c.orthographicSize = 40);
		GameObject renderData = Obj("Map Render Data", null, -2000, -2000);
		GameObject backdrop = Obj("Map Backdrop", null, -1936, -1984, 5);
		Sprite(backdrop, 256, 128);
		Add<MapManager>(root, m =>
		{
			m.defaultSpace = 10;
			m.mapMarker = marker;
			m.playerIndicator = indicator;
			m.mapCamera = mapCamera;
			m.tileMapRenderData = renderData;
			m.backDrop = backdrop;
			m.menuBlip = Clip("menu-blip");
			m.mapMarkers = new MapMarker[0];
		});
	}

	static void AreaScene(AreaDef def)
	{
		GameObject root = Obj(def.Scene, null, 0, 0);
		tk2dTileMap map = TileMap(root, AreaW, AreaH, "1", "2");
		// Tile 1 fills all 32 columns of row 0 in the first layer; the second layer stays empty.
		for (int x = 0; x < AreaW; x++) map.Layers[0].SetTile(x, 0, 1);   // the floor's tiles
		// With tiles of 16 units, w is 512 and h is 256 world units.
		float w = AreaW * 16f, h = AreaH * 16f;
		// The floor box is centred at x 248 and 512 wide, so it spans x -8 to 504; at 16 high it
		// spans y -8 to 8.
		Box(Obj("Floor", root, w / 2 - 8, 0), new Vector3(w, 16, 64), false);
		// The walls are 16 wide and cover x -24 to -8 and 504 to 520. They are centred at y 128
		// and span the full 256 height, so they close both ends of the floor.
		Box(Obj("Left Wall", root, -16, h / 2), new Vector3(16, h, 64), false);
		Box(Obj("Right Wall", root, w, h / 2), new Vector3(16, h, 64), false);

		Area area = Add<Area>(root, a =>
		{
			a.SceneName = def.Scene;
			a.BackgroundScene = def.Scene + "Background";
			a.musicTrackKey = MusicTrackKey.GuardonSanctum;
			a.areaSettings = new AreaSettings();
			a.worldMapAnchor = new Tile2(def.MapX, 0);
			a.Mechanics = new Mechanics
			{
				Buttons = new List<ButtonConfiguration>(), Doors = new List<DoorConfiguration>(),
				destructibleWalls = new List<DestructibleWallConfiguration>(), flagListeners = new List<FlagListener>(),
				foundEnemySpawnKeys = new List<string>()
			};
			a.FluidBodies = new List<FluidBody>();
			a.Powerups = new List<PowerupConfiguration>();
			a.EntrancePoints = new List<EntranceArea>();
			a.ExitPoints = new List<ExitAreaConfiguration>();
		});
		// Entrance objects are numbered from 1, matching GlobalGameData's entrances for the same
		// area.
		for (int i = 0; i < def.Entrances.Length; i++)
		{
			int index = i + 1;
			area.EntrancePoints.Add(Add<EntranceArea>(Obj("Entrance " + index, root, def.Entrances[i], StandY), e => e.EntranceAreaIndex = index));
		}
		// Each area has one exit; its object and its configuration both carry index 0.
		ExitArea exit = Add<ExitArea>(Obj("Exit 0", root, def.ExitX, StandY), e => e.ExitAreaIndex = 0);
		area.ExitPoints.Add(new ExitAreaConfiguration { ExitAreaIndex = 0, TargetAreaScene = def.Target, TargetEntranceIndex = def.TargetEntrance, ExitAreaObjects = new List<ExitArea> { exit } });
		// Only Area1, the area with Extras set, goes on to build the pickup and the dialogue
		// trigger.
		if (!def.Extras) return;

		// The pickup spans x 16 to 32 and the trigger spans 48 to 64. A player starting at
		// entrance 1, x 96, who walks left therefore reaches the trigger first.
		GameObject pickup = Obj("Gold Artifact", root, 24, StandY);
		Sprite(pickup, 16, 16);
		Box(pickup, new Vector3(16, 16, 16), true);
		PowerupConfiguration conf = GoldArtifact();
		// The fresh configuration has the global list's key and gets this Powerup component, which
		// ties the pickup to the key.
		conf.Powerup = Add<Powerup>(pickup, p => { p.itemName = "a Small Gold Artifact"; p.itemDescription = "It is worth %9 gold."; });
		area.Powerups.Add(conf);

		GameObject trigger = Obj("Dialogue Trigger", root, 56, StandY);
		Box(trigger, new Vector3(16, 32, 16), true);
		Add<Trigger>(trigger, t => { t.type = TriggerType.trigger_dialogue; t.prefab = dialoguePrefab; });
	}

	static void BackgroundScene(AreaDef def)
	{
		// The background root at z 50 lies behind gameplay at z 0 and in front of the cameras at z
		// -10.
		GameObject root = Obj(def.Scene + " Background", null, 0, 0, 50);
		// The hills are centred at x 256, half the area's 512 width, and are as wide as the area.
		GameObject hills = Obj("Hills", root, AreaW * 8, 64);
		Sprite(hills, AreaW * 16, 128);
		Add<Background>(root, b =>
		{
			// This reads the camera that MakeCameras stored, so it needs MakeCoreSystems to have
			// run.
			b.cameraPrefabOptional = backgroundCameraPrefab.gameObject;
			// Layer 10 is alone in its mask (1 << 10 = 1024), and the layer moves at half speed on
			// both axes.
			b.ParallaxLayers = new[] { new ParallaxLayer { speedX = 0.5f, speedY = 0.5f, Layer = 10, LayerMask = Mask(1 << 10), LayerRoot = hills } };
		});
	}
}
