/*
 * Tests presentation components: camera follow and shake, aspect and fades, spawners and
 * self-destroying objects, pulsing and flashing sprites, music and sound effects, parallax,
 * scripted sequences and charge effects. Tests either build small object graphs with the Boot
 * helpers or start a full NewGame, then step Engine frames and check transforms, colors, sounds,
 * GUILayout.Drawn and Probe.Started. Prefabs given a Probe record each started clone in
 * Probe.Started, which gives counts and positions of spawned objects. The timings treat one frame
 * as 0.02 s, as the RandomAnimation check computes. Most tests end by requiring Engine.Errors to
 * be empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Camera, fades, background, sound and music, sequences and small effects.
public class PresentationTests : GameTest
{
	// A new game, the player standing at Area1's first entrance.
	Creature Play() { return NewGame(); }

	/// <summary>
	/// Prefab makes a named prefab, Probed also attaches a Probe so its clones can be counted, and
	/// Clone instantiates an object.
	/// </summary>
	static GameObject Prefab(string name) { return Engine.CreatePrefab(name); }
	static GameObject Probed(string name) { return Prefab(name).AddComponent<Probe>().gameObject; }
	static GameObject Clone(GameObject g) { return (GameObject)UnityEngine.Object.Instantiate(g); }

	[Fact]
	public void CameraFollowsByItsDirectnessInsideTheAreaBoundsAndSnaps()
	{
		Creature player = Play();
		CameraPlayerFollower cam = CoreSystems.PlayerCamera;
		// Area1 is 512 x 256 from (-8, -8); the view is 341.3 x 192 wide, so x stays in 162.7..333.3, y in 88..152.
		Assert.Equal("(162.7, 88.0, -10.0)", cam.transform.position.ToString());
		player.transform.position = new Vector3(250, 24, 0);
		Engine.Frame();
		// One frame closes 0.15 of the gap from 162.67 toward 250, which puts the camera near
		// 175.8.
		Assert.Equal(162.67f + 0.15f * (250 - 162.67f), cam.transform.position.x, 1);
		Engine.Frames(60);
		// After 60 frames x has reached the player and y is still clamped to the lower bound of
		// 88.
		Assert.Equal("(250.0, 88.0, -10.0)", cam.transform.position.ToString());
		player.transform.position = new Vector3(480, 200, 0);
		// The snap moves without easing, and (480, 200) clamps to the upper bounds of 333.3 and
		// 152.
		cam.SnapToPlayer();
		Assert.Equal("(333.3, 152.0, -10.0)", cam.transform.position.ToString());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShakeInHearingRangeOffsetsThenSettlesAndRefreshEffectSwaps()
	{
		Creature player = Play();
		CameraPlayerFollower cam = CoreSystems.PlayerCamera;
		GameObject shaker = Prefab("Shaker");
		// At x 1000 the shaker is out of range, so its clone's shake must leave shakeDuration at
		// 0.
		shaker.transform.position = new Vector3(1000, 0, 0);
		shaker.AddComponent<ShakeOnStart>().shake = new CameraShakeOnDestruct { duration = 0.4f, intensity = 4 };
		Clone(shaker);
		Engine.Frames(2);
		Assert.Equal(0f, cam.shakeDuration);
		shaker.transform.position = player.transform.position;
		Clone(shaker);
		Engine.Frames(2);
		Assert.True(cam.shakeDuration == 0.4f && cam.currentOffset != Vector3.zero);
		// Twenty frames are 0.4 s, the shake's duration, after which the duration and the offset
		// must both be back to zero.
		Engine.Frames(20);
		Assert.Equal((0f, Vector3.zero), (cam.shakeDuration, cam.currentOffset));
		// GROW starts small: 0.04 of the intensity after one frame.
		cam.ShakeCamera(new CameraShakeOnDestruct { duration = 0.5f, intensity = 100, style = ShakeStyle.GROW }, player.transform.position);
		Engine.Frame();
		// Even at intensity 100, the first-frame offset must stay within 4 units.
		Assert.InRange(Mathf.Abs(cam.currentOffset.x), 0.001f, 4f);

		cam.RefreshEffect(Prefab("Rain"));
		// Refreshing with the same prefab twice must leave one Rain clone, not two.
		cam.RefreshEffect(Prefab("Rain"));
		Engine.Frame();
		Transform box = cam.transform.Cast<Transform>().Single(t => t.name == "EffectContainer");
		Func<string> shown = () => string.Join(",", box.Cast<Transform>().Select(t => t.name));
		Assert.Equal("Rain(Clone)", shown());
		cam.RefreshEffect(Prefab("Snow"));
		Engine.Frame();
		Assert.Equal("Snow(Clone)", shown());
		// Null clears the container.
		cam.RefreshEffect(null);
		Engine.Frame();
		Assert.Equal("", shown());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AspectControllerLetterboxesWiderTargetsAndPillarboxesNarrowerOnes()
	{
		Engine.Reset();   // the screen is 1280 x 720
		Camera wide = Aspect(21, 9), narrow = Aspect(4, 3);
		Engine.Frame();
		// 21:9 is 2.333 against the screen's 1.778, so the height is 1.778 / 2.333 = 0.762 and y
		// is (1 - 0.762) / 2 = 0.119.
		Assert.Equal("0.000 0.119 1.000 0.762", R(wide.rect));
		// 4:3 is 1.333, so the width is 1.333 / 1.778 = 0.75 and x is (1 - 0.75) / 2 = 0.125.
		Assert.Equal("0.125 0.000 0.750 1.000", R(narrow.rect));
	}

	static Camera Aspect(float a, float b)
	{
		// The controller is added and configured before the Camera it adjusts, and the Camera is
		// returned so its rect can be read.
		return Boot.Add<CameraAspectController>(new GameObject("Camera"), c => { c.targetAspectA = a; c.targetAspectB = b; }).gameObject.AddComponent<Camera>();
	}

	/// <summary>
	/// Invariant formatting keeps the decimal point regardless of the machine's culture.
	/// </summary>
	static string R(Rect r) { return FormattableString.Invariant($"{r.x:0.000} {r.y:0.000} {r.width:0.000} {r.height:0.000}"); }

	[Fact]
	public void FadesSetTheOverlayAtOnceOrOverFramesAndANewFadeStopsTheOld()
	{
		Engine.Reset();
		GameObject cam = new GameObject("Main Camera");
		// The overlay is a sprite child of the camera, and FadeUtil only changes its color.
		tk2dSprite black = Boot.Obj("Fade", cam, 0, 0).AddComponent<tk2dSprite>();
		FadeUtil fade = Boot.Add<FadeUtil>(cam, f => f.black = black);
		Engine.Frame();
		// GoWhite starts from transparent white, and alpha climbs to 0.5 after five of ten frames.
		fade.GoWhite(10);
		Assert.Equal(new Color(1, 1, 1, 0), black.color);
		Engine.Frames(5);
		Assert.Equal(0.5f, black.color.a, 3);
		fade.GoBack(4);
		Engine.Frames(2);
		// After two of four frames alpha is 0.5, not the 0.7 that the unfinished GoWhite would
		// have reached, so the earlier fade has been stopped.
		Assert.Equal(new Color(1, 1, 1, 0.5f), black.color);
		fade.GoRed();
		Engine.Frames(10);
		Assert.Equal(new Color(1, 0, 0, 1), black.color);
		fade.GoBlack();
		// Called with no argument, GoBlack applies at once, with no frame in between.
		Assert.Equal(Color.black, black.color);
		fade.GoBack();
		Assert.Equal(new Color(1, 1, 1, 0), black.color);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DelayedSpawnerSpawnsOnceAutoDestructEndsWithItsParticlesExpireQuitsAndKeptObjectsSurviveALoad()
	{
		Engine.Reset();
		// The empty scene only gives LoadLevel a target.
		Engine.RegisterScene("Next", () => { });
		GameObject effect = Probed("Spark");
		// The particle duration is what AutoDestruct waits for.
		effect.AddComponent<ParticleSystem>().duration = 0.3f;
		effect.AddComponent<AutoDestruct>();
		GameObject spawner = Boot.Obj("Spawner", null, 5, 6);
		Boot.Add<DelayedSpawner>(spawner, d => { d.Prefab = effect; d.delaySeconds = 0.5f; });
		// Twenty-five frames are exactly the 0.5 s delay. Nothing has spawned yet; two frames
		// later the spark has spawned and the spawner has destroyed itself.
		Engine.Frames(25);
		Assert.True(Probe.Started.Count == 0 && spawner != null);
		Engine.Frames(2);
		Assert.True(spawner == null);
		Probe spark = Probe.Started.Single();
		Assert.Equal(new Vector3(5, 6, 0), spark.transform.position);
		// 12 frames are 0.24 s, still under the particles' 0.3 s; 5 more make 0.34 s, and the
		// spark is gone.
		Engine.Frames(12);
		Assert.True(spark != null);   // its particles last 0.3 s
		Engine.Frames(5);
		Assert.True(spark == null);

		GameObject kept = new GameObject("Kept"), lost = new GameObject("Lost");
		kept.AddComponent<DontDestroyOnLoad>();
		// One frame lets DontDestroyOnLoad start before the load.
		Engine.Frame();
		Application.LoadLevel("Next");
		Engine.Frame();
		Assert.True(kept != null && lost == null);
		Assert.False(Engine.QuitRequested);
		new GameObject("Quit").AddComponent<Expire>();
		Engine.Frame();
		// The count staying at 1 shows that the destroyed spawner never fired again.
		Assert.True(Engine.QuitRequested && Probe.Started.Count == 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PrefabsContainerFindsByNameAndLogsAMissingOneWhileListenersLogEachFrame()
	{
		Boot.Start(folder);
		Engine.Frame();
		GameObject listener = new GameObject("Listener");
		listener.AddComponent<DestructionListener>();
		GameObject mesh = new GameObject("Unikron");
		mesh.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		mesh.AddComponent<UnikronScript>();
		// Console.Error is swapped to capture the logs and restored in finally, so a failure does
		// not leave later output redirected.
		TextWriter err = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { Engine.Frames(2); }
		finally { Console.SetError(err); }
		string[] lines = log.ToString().Split('\n');
		// Each of the two frames logs once from each component.
		Assert.Equal(new[] { 2, 2 }, new[] { lines.Count(l => l == "Hello from Listener"), lines.Count(l => l == "hello") });
		Assert.Equal("Player", CoreSystems.PrefabsContainer.GetPrefab("Player").name);
		Assert.Null(CoreSystems.PrefabsContainer.GetPrefab("Dragon"));
		// A missing name returns null and is logged as an error.
		Assert.Equal(new[] { "Could not find prefab named:Dragon" }, Engine.Errors);
		UnityEngine.Object.Destroy(listener);
		Engine.Frame();
		Assert.Equal("Listener was destroyed!", Engine.Errors[1]);
	}

	[Fact]
	public void FlashersAndPulsesSwingBetweenTheirRangesAndRandomAnimationsStartOutOfStep()
	{
		Engine.Reset();
		GameObject g = new GameObject("Glow");
		tk2dSprite sprite = g.AddComponent<tk2dSprite>();
		Boot.Add<PulsatingAlpha>(g, p => { p.lowerRange = 0.2f; p.upperRange = 0.8f; p.speed = Mathf.PI; });
		Boot.Add<PulsatingScale>(g, p => { p.baseScale = 1; p.pulseScale = 0.5f; p.frequency = Mathf.PI; });
		float[] a = new float[100], x = new float[100];
		for (int i = 0; i < 100; i++) { Engine.Frame(); a[i] = sprite.color.a; x[i] = g.transform.localScale.x; }
		// The ranges must reach exactly their ends. Alpha stays in 0.2 to 0.8, and scale stays in
		// baseScale minus to plus pulseScale, 0.5 to 1.5.
		Assert.Equal("0.20 0.80 0.50 1.50", FormattableString.Invariant($"{a.Min():0.00} {a.Max():0.00} {x.Min():0.00} {x.Max():0.00}"));

		GameObject spin = Prefab("Spin");
		Boot.Add<Animation>(spin, n => n.clip = new AnimationClip { name = "Spin", length = 2 });
		spin.AddComponent<RandomAnimation>();
		Animation one = Clone(spin).animation, two = Clone(spin).animation;
		Engine.Frame();
		Assert.InRange(one["Spin"].time, 0.001f, 2f);
		// Both clones come from one prefab, so different times show that each picked its own
		// random start.
		Assert.NotEqual(one["Spin"].time, two["Spin"].time);
		// Each plays from its own random time, so each ends after the rest of its 2 s clip.
		Animation[] spins = { one, two };
		float[] left = spins.Select(n => 2 - n["Spin"].time).ToArray(), ended = new float[2];
		Assert.True(one.isPlaying && two.isPlaying);
		for (int i = 1; i <= 110; i++)
		{
			Engine.Frame();
			// ended keeps the first frame time at which a clip was seen stopped.
			for (int k = 0; k < 2; k++) if (ended[k] == 0 && !spins[k].isPlaying) ended[k] = i * 0.02f;
		}
		// Each clip must stop within one frame after its remaining time.
		for (int k = 0; k < 2; k++) Assert.InRange(ended[k] - left[k], 0f, 0.021f);

		// SpriteFlasher ignores a flash while one runs; AutoFlasher flashes on real time.
		GameObject f = new GameObject("Flasher");
		tk2dSprite fs = f.AddComponent<tk2dSprite>();
		SpriteFlasher flasher = f.AddComponent<SpriteFlasher>();
		Engine.Frame();
		Assert.Equal(Color.black, fs.color);
		flasher.FlashColor(Color.red, 0.1f);
		// The white flash arrives while the red one runs, so it is ignored and the sprite stays
		// red.
		flasher.FlashWhite(0.1f);
		Assert.Equal(Color.red, fs.color);
		// Seven frames are 0.14 s, past the 0.1 s flash.
		Engine.Frames(7);
		Assert.Equal(Color.black, fs.color);
		Assert.False(flasher.IsBusy);
		f.AddComponent<AutoFlasher>().flashSeconds = 0.2f;
		// With scaled time stopped, white frames must still appear.
		Time.timeScale = 0;
		int flashes = 0;
		for (int i = 0; i < 50; i++) { Engine.Frame(); if (fs.color.Equals(Color.white)) flashes++; }
		Assert.InRange(flashes, 3, 5);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ThemesChangeTrackWithFadesDialogMusicTakesOverAndAnUnknownKeyFadesOut()
	{
		Boot.Start(folder);
		Engine.Frame();
		CoreSystems.Constants.SOUND_DEFAULT_FADETIME = 0.1f;   // track fades of 0.4 s
		SoundManager sound = CoreSystems.SoundManager;
		AudioSource music = sound.audio;
		// A one-second track time forces several track changes within 250 frames (5 s).
		foreach (MusicTheme t in sound.MusicThemes) t.timePerTrack = 1;
		var started = new List<string>();
		float counter = 0, low = 1;
		for (int i = 0; i < 250; i++)
		{
			Engine.Frame();
			// A drop in currentMusicCounter marks a new track, whose clip is recorded.
			if (sound.currentMusicCounter < counter) started.Add(music.clip.name);
			counter = sound.currentMusicCounter;
			// The volume is tracked only after the first change, so the minimum reflects a fade
			// between tracks.
			if (started.Count > 0) low = Mathf.Min(low, music.volume);
		}
		Assert.InRange(started.Count, 3, 4);
		for (int i = 1; i < started.Count; i++) Assert.NotEqual(started[i - 1], started[i]);
		Assert.True(low < 0.1f);
		// A long track time stops further changes, and the loop waits for any running change to
		// finish.
		foreach (MusicTheme t in sound.MusicThemes) t.timePerTrack = 90;
		while (sound.isChangingTrack) Engine.Frame();
		Engine.Frames(30);
		Assert.True(sound.IsPlayingMusic && music.volume > 0.95f);
		counter = sound.currentMusicCounter;
		// Asking for the clip already playing must not restart the counter.
		sound.PlayAreaMusic(music.clip);
		Assert.Equal(counter, sound.currentMusicCounter);

		sound.PlayDialogMusic(Boot.Clip("talk"));
		Engine.Frames(60);
		Assert.True(!sound.IsPlayingMusic && sound.isInDialogMode);
		sound.ReturnFromDialogMusic();
		Engine.Frames(60);
		Assert.True(sound.IsPlayingMusic && music.volume > 0.95f && !sound.isInDialogMode);
		// A return while the fade into the dialog still runs waits for it.
		sound.PlayDialogMusic(Boot.Clip("talk"));
		Engine.Frames(2);
		sound.ReturnFromDialogMusic();
		Engine.Frames(60);
		Assert.True(sound.IsPlayingMusic && music.volume > 0.95f && !sound.isInDialogMode);

		// Away from the title menu (which asks for its theme), an unknown key fades out and stays silent.
		UnityEngine.Object.Destroy(Live<MainMenu>().Single().gameObject);
		Engine.Frame();
		foreach (MusicTheme t in sound.MusicThemes) t.timePerTrack = 1;
		// The five following checks only pass if silence persists past the one-second track time
		// set just above.
		sound.PlayAreaMusic(MusicTrackKey.silence);
		Engine.Frames(55);
		Assert.False(sound.IsPlayingMusic);
		Engine.Frames(60);
		Assert.False(sound.IsPlayingMusic);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SoundEffectsPlayOnlyInRangeNotTooOftenAndNotWhenDisabled()
	{
		Vector3 at = Play().transform.position;
		SoundManager sound = CoreSystems.SoundManager;
		AudioClip boom = Boot.Clip("boom"), a = Boot.Clip("a"), b = Boot.Clip("b");
		// The second call in the same frame is dropped as too frequent.
		sound.PlaySoundEffect(boom, at);
		sound.PlaySoundEffect(boom, at);
		Engine.Frames(3);
		sound.PlaySoundEffect(boom, at + new Vector3(401, 0, 0));
		sound.PlaySoundEffect(boom, at + new Vector3(399, 0, 0));
		Engine.Frames(3);
		sound.enableSound = false;
		sound.PlaySoundEffect(boom, at);
		sound.enableSound = true;
		// The expected 2 comes from the first pair (1), 401 units away (0), 399 units away (1) and
		// sound disabled (0).
		Assert.Equal(2, Sounds().Count(n => n == "boom"));
		// Calls 3 frames apart all play, and each picks one of the two clips.
		for (int i = 0; i < 20; i++) { sound.PlaySoundEffect(new[] { a, b }, at); Engine.Frames(3); }
		Assert.Equal(20, Sounds().Count(n => n == "a" || n == "b"));
		Assert.True(Sounds().Contains("a") && Sounds().Contains("b"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BackgroundLayerCamerasMoveByTheirSpeedWithTheMainCameraAndGoOnQuit()
	{
		Creature player = Play();
		// Private reads the GameMaster's currentBackground member.
		Background bg = (Background)Private(CoreSystems.GameMaster, "currentBackground");
		ParallaxLayer layer = bg.ParallaxLayers[0];
		Camera cam = layer.camera, main = CoreSystems.MainCamera;
		// Layer 10 gets its own camera, named after the layer, which culls only that layer at
		// depth 22.
		Assert.Equal(("BackgroundCamera Layer:10", 1 << 10, 22f, 10), (cam.name, cam.cullingMask, cam.depth, layer.LayerRoot.layer));
		float mainX = main.transform.position.x, camX = cam.transform.position.x;
		player.transform.position = new Vector3(300, 24, 0);
		Engine.Frames(60);
		Assert.True(main.transform.position.x > mainX + 100);
		// With a layer speed of 0.5, the layer camera moves half of the main camera's x shift.
		Assert.Equal(0.5f * (main.transform.position.x - mainX), cam.transform.position.x - camX, 1);
		// On y the layer camera sits half as far from 96 as the main camera does.
		Assert.Equal(0.5f * (main.transform.position.y - 96) + 96, cam.transform.position.y, 1);
		GameObject hills = layer.LayerRoot;
		// Quitting to the menu must destroy both the layer root and its camera.
		CoreSystems.GameMaster.quitToMenu();
		Engine.Frames(2);
		Assert.True(hills == null && cam == null);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void IntroSequenceElectrifiesFlashesItsNpcsIntoBallsPulledToItsTargetAndReportsDone()
	{
		Play();
		GameObject ball = Probed("EnergyBall");
		Boot.Add<Rigidbody>(ball, r => r.useGravity = false);
		IntroSequence intro = Boot.Add<IntroSequence>(new GameObject("Intro"), q =>
		{
			// Both NPCs stand to the right of the vortex at x 100, so a smaller x - 100 means a
			// ball has come closer.
			q.npcs = new[] { Boot.Obj("Npc1", null, 150, 24), Boot.Obj("Npc2", null, 180, 24) };
			q.targetObject = q.timeVortexLocation = Boot.Obj("Vortex", null, 100, 24);
			q.flashTime = 0.2f; q.spiralingTime = 0.6f;
			// One Spark prefab serves as all three effects.
			q.timeVortexEffectPrefab = q.electrifyEffectPrefab = q.flashEffect = Prefab("Spark");
			q.energyBallPrefab = ball;
			q.electrifySound = Boot.Clip("electrify"); q.flashSound = Boot.Clip("flash");
			q.shakeParams = new CameraShakeOnDestruct { duration = 1, intensity = 2 };
			q.panicDialog = Boot.dialoguePrefab.GetComponent<Dialogue>();
		});
		Engine.Frame();
		intro.triggerSequence();
		// Five frames in, only the electrify step has run.
		Engine.Frames(5);
		Assert.True(intro.npcs[0].activeSelf);
		string[] fx = { "electrify", "flash" };
		Assert.Equal(new[] { "electrify" }, Sounds().Intersect(fx));
		// By frame 13 both NPCs are hidden, the flash has sounded, the camera is shaking and the
		// Welcome dialogue is drawn.
		Engine.Frames(8);
		Assert.False(intro.npcs[0].activeSelf || intro.npcs[1].activeSelf);
		Assert.Equal(fx, Sounds().Intersect(fx));
		Assert.True(CoreSystems.PlayerCamera.shakeDuration > 0);
		Assert.Contains(GUILayout.Drawn, t => t.Contains("Welcome"));
		float[] from = Probe.Started.Select(b => b.transform.position.x - 100).ToArray();
		// One energy ball is expected per NPC.
		Assert.Equal(2, from.Length);
		// The sequence must not be done at frame 38 and must be done by frame 48.
		Engine.Frames(25);
		Assert.False(intro.isDone);
		Engine.Frames(10);
		Assert.True(intro.isDone);
		// Each ball must end closer to the target than where it started.
		Assert.True(Probe.Started.Select((b, k) => b.transform.position.x - 100 < from[k]).All(x => x));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BossDeathSequenceDriftsAndExplodesTheDetachedSpriteThenRemovesItAndReportsDone()
	{
		Play();
		GameObject boss = Boot.Obj("Boss", null, 200, 40), sprite = Boot.Obj("BossSprite", boss, 0, 0);
		GameObject end = Probed("BossDust");
		BossDeathSequence death = Boot.Add<BossDeathSequence>(new GameObject("Death"), d =>
		{
			d.bossObject = boss; d.bossSpriteObject = sprite;
			// The sprite is expected to fall 40 units over 0.5 s.
			d.fallVector = new Vector3(0, -40, 0); d.deathTime = 0.5f;
			d.explosionPrefab = d.dieEffect = Prefab("Blast");
			d.deathParticleEffect = end;
			d.explosionAudioClips = Boot.Clips("explode");
			d.deathAudioClip = Boot.Clip("boss-death");
			d.shake = new CameraShakeOnDestruct { duration = 0.2f, intensity = 2 };
		});
		Engine.Frame();
		death.triggerSequence();
		// After one frame the boss is destroyed while its sprite lives on, detached.
		Engine.Frame();
		Assert.True(boss == null && sprite != null);
		// 24 frames are 0.48 s, still within deathTime; by 28 frames (0.56 s) the sequence is done
		// and the sprite removed.
		Engine.Frames(23);
		Assert.True(!death.isDone && sprite != null);
		Engine.Frames(4);
		Assert.True(death.isDone && sprite == null && CoreSystems.PlayerCamera.shakeDuration > 0);
		// The closing dust is expected at (200, 20).
		Assert.Equal(new Vector3(200, 20, 0).ToString(), Probe.Started.Single().transform.position.ToString());
		List<string> booms = Sounds().Where(n => n == "explode" || n == "boss-death").ToList();
		// Several explosions must sound, with boss-death last.
		Assert.True(booms.Count >= 3 && booms.Last() == "boss-death");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FinalBossSequenceMakesItsBossDamageableMovingAndShooting()
	{
		Play();
		GameObject shot = Probed("BossShot");
		GameObject suit = Prefab("BossSuit");
		suit.AddComponent<tk2dAnimatedSprite>();
		GameObject p = Prefab("Boss");
		// The boss starts immune, with its movement and launcher disabled, so the sequence has to
		// enable all three.
		Boot.Add<Creature>(p, c => { c.creatureFaction = Faction.Animals; c.MaxHp = 20; c.takesNoDamage = true; c.animatedSpritePrefab = suit; });
		Boot.Add<CharacterController>(p, c => { c.radius = 8; c.height = 30; });
		p.AddComponent<CharacterMotor>();
		p.AddComponent<CharacterAnimator>();
		Boot.Add<SimpleMovementModule>(p, m => m.enabled = false);
		Boot.Add<SimpleProjectileLauncher>(p, l => { l.enabled = false; l.prefabs = new[] { shot }; l.reloadTimeSecondsMax = 0.2f; l.ignoreMaxDistance = true; });
		p.transform.position = new Vector3(300, 30, 0);
		Creature boss = Clone(p).GetComponent<Creature>();
		boss.initAnimatedSprite();
		FinalBossSequence final = Boot.Add<FinalBossSequence>(new GameObject("Final"), f => { f.boss = boss.gameObject; f.shakeSettings = new CameraShakeOnDestruct { duration = 0.5f, intensity = 2 }; });
		Engine.Frames(30);
		float x = boss.transform.position.x;
		Action hit = () => boss.wasHurt(boss.transform.position + new Vector3(1, 0, 0), 1, DamageType.Normal);
		hit();
		Engine.Frames(30);
		// Before the trigger the hit costs nothing, the boss has not moved and nothing has been
		// fired.
		Assert.Equal((20, x, 0), (boss.currentHp, boss.transform.position.x, Probe.Started.Count));
		final.triggerSequence();
		Assert.True(CoreSystems.PlayerCamera.shakeDuration > 0);
		Engine.Frames(40);
		Assert.True(boss.transform.position.x != x && Probe.Started.Count > 0);
		hit();
		// After the trigger one hit costs 1 HP out of 20.
		Assert.Equal(19, boss.currentHp);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ChargeEffectFollowsTheHammerChargeAnchorsFollowFacingAndParticlesQuickenAsHpFalls()
	{
		Creature player = Play();
		PlayerData data = CoreSystems.PlayerData;
		data.HasAtLeastOneHammer = data.HasHammerCharge = data.HammerInventory[0].IsUnlocked = true;
		GameObject fx = Prefab("Charge"), done = Probed("Charged");
		ParticleSystem ps = fx.AddComponent<ParticleSystem>();
		Hammer hammer = data.HammerInventory[0].Hammer;
		hammer.HasChargeAbility = true;
		hammer.ChargeEffect = Boot.Add<ChargeEffect>(fx, c => { c.particleSystems = new[] { ps }; c.maxEmission = 100; c.maxSize = 10; c.chargeCompleteEffect = done; c.doneSfx = Boot.Clip("charged"); });
		Input.SetButton("Fire1", true);
		ChargeEffect charge = null;
		// Polls up to 60 frames for the effect to appear under the charge anchor.
		for (int i = 0; i < 60 && charge == null; i++) { Engine.Frame(); charge = player.AnchorHammerCharge.GetComponentInChildren<ChargeEffect>(); }
		Engine.Frames(10);
		// After 10 more frames emission is partway up toward the maximum of 100.
		Assert.InRange(charge.particleSystems[0].emissionRate, 20, 60);
		Assert.Empty(Probe.Started);
		Engine.Frames(30);
		// At full charge emission reaches the maximum and the completion effect spawns exactly
		// once.
		Assert.Equal((100f, 1), (charge.particleSystems[0].emissionRate, Probe.Started.Count));
		Assert.Contains("charged", Sounds());
		Input.SetButton("Fire1", false);
		Engine.Frames(2);
		// Releasing Fire1 removes the effect.
		Assert.True(charge == null);

		GameObject front = player.AnchorHammer, back = player.AnchorGrenade;
		// Facing right puts the plus anchors at z 0.5 and the minus anchors at -0.5; facing left
		// swaps them.
		Boot.Add<AnchorManager>(player.gameObject, a => { a.AnchorsPlus = new[] { front }; a.AnchorsMinus = new[] { back }; });
		Input.SetAxis("Horizontal", 1);
		Engine.Frames(10);
		Assert.Equal((0.5f, -0.5f), (front.transform.localPosition.z, back.transform.localPosition.z));
		Input.SetAxis("Horizontal", -1);
		Engine.Frames(10);
		Assert.Equal((-0.5f, 0.5f), (front.transform.localPosition.z, back.transform.localPosition.z));
		Input.SetAxis("Horizontal", 0);

		// Half the HP: a spawn every 0.3 s, between 0.1 s at none and 0.5 s at full.
		Probe.Started.Clear();
		player.currentHp = player.MaxHp / 2;
		Boot.Add<ParticleSpawner>(player.gameObject, s => { s.prefab = done; s.startDuration = 0.1f; s.endDuration = 0.5f; });
		Engine.Frames(70);
		// Seventy frames are 1.4 s, which holds four 0.3 s intervals.
		Assert.Equal(4, Probe.Started.Count);
		// Spawns are placed 5 units below the player's z.
		Assert.Equal(player.transform.position.z - 5, Probe.Started[0].transform.position.z);
		Assert.Empty(Engine.Errors);
	}
}
