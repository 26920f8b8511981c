/*
 * Runs one play session: it spawns the persistent player and camera, moves them between area
 * scenes, and pauses the world by setting time scale to zero and pausing every tracked creature.
 * MoveToArea fades out, parks the player, stores the target entrance and spawn extras, and loads
 * the scene a couple of frames later. The CurrentArea setter then consumes that stored state to
 * place, re-enable and unpause the player. OnGUI draws the HUD and dialogue or info boxes, while
 * Update advances them from input, sounds the low HP warning and starts game over once the player
 * object is gone. Enemy drops, powerups, flags and map tracking are also routed through here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMaster : MonoBehaviour
{
	/// <summary>
	/// Map tile the player was on at the last map update; updateMapPosition tells the map manager
	/// only when the current tile differs from this one.
	/// </summary>
	private Tile2 lastMapTile;
	private bool isPaused;
	
	/// <summary>
	/// The player instance survives scene loads (DontDestroyOnLoad), so it is created once per
	/// session and reused by every area.
	/// </summary>
	private GameObject playerObject;
	private Creature playerAsCreature;
	/// <summary>
	/// Set once the player object disappears, so the game-over check in Update starts the GameOver
	/// coroutine only one time.
	/// </summary>
	public bool playerKilledLock;
	
	/// <summary>
	/// Creatures paused and unpaused with the world; entries may turn into destroyed objects, which
	/// clearMissingCreatures removes on each area change.
	/// </summary>
	public List<Creature> activeCreatures;
	/// <summary>
	/// Play time in seconds, seeded from saved game data and advanced only while the main loop sees
	/// no pause, move or dialog.
	/// </summary>
	private float elapsedGameTime;
	/// <summary>
	/// Refreshed each Update while the player exists, and used as the position for dialog sounds
	/// and for DistanceFromPlayer.
	/// </summary>
	private Vector3 lastKnownPlayerPosition = Vector3.zero;
	
	public GameMasterState state;
	public GameStats stats;
	
	/// <summary>
	/// Starts true so the player-killed check in Update cannot fire before spawnPlayerInLevel has
	/// created the player.
	/// </summary>
	public bool playerSpawnedLock = true;
	
	private bool renderHud;
	
	private InfoBox infoBox;
	private Dialogue dialogue;
	/// <summary>
	/// Sequence triggered once the current dialogue has shown its last step.
	/// </summary>
	private Sequence postDialogSequence;
	
	private Dialogue specialDialog;
	/// <summary>
	/// Seconds the special dialog has been shown, counted only on repaint passes and compared with
	/// the dialog's specialTime.
	/// </summary>
	private float specialDialogTimer;
	
	/// <summary>
	/// Spawn effect and sound are one-shot extras handed from MoveToArea to the CurrentArea setter,
	/// which clears each after use.
	/// </summary>
	private GameObject nextSpawnEffectPrefab;
	private AudioClip nextSpawnSfx;
	
	/// <summary>
	/// nextEntrance and lastFadeType carry the destination and the fade colour across the scene
	/// load, from MoveToArea to the CurrentArea setter.
	/// </summary>
	private AreaEntranceConfiguration nextEntrance;
	private FadeType lastFadeType;
	/// <summary>
	/// True from the start of MoveToArea until the CurrentArea setter finishes, so a second area
	/// move during a load is ignored.
	/// </summary>
	private bool moveLock;
	private bool pickupLock;
	private Background currentBackground;
	
	private Area currentArea;
	
	/// <summary>
	/// Real time (Time.realtimeSinceStartup) of the last low HP beep, so the beep interval holds
	/// even when time scale is zero.
	/// </summary>
	private float lastBeepTime;
	
	public bool IsPaused
	{
		get { return isPaused;}
	}	
	
	public GameObject PlayerObject
	{
		get { return playerObject; }
	}
	
	public Creature PlayerAsCreature
	{
		// Fetches the Creature component lazily and caches it; with no player object it returns
		// null and caches nothing.
		get 
		{ 
			if (playerObject == null)
			{
				return null;
			}
			
			if (playerAsCreature == null)
			{
				playerAsCreature = playerObject.GetComponent<Creature>();
			}
			
			return playerAsCreature;
		}
	}
	
	public float ElapsedGameTime
	{
		get {return elapsedGameTime;}
	}
	
	public bool isDisplayingDialogOrInfoBox
	{
		get {return dialogue != null || infoBox != null;}
	}
	
	public bool MoveLock
	{
		get {return moveLock;}
		set {moveLock = value;}
	}
	
	public bool PickupLock
	{
		get {return pickupLock;}
		set {pickupLock = value;}
	}
	
	public Background CurrentBackground 
	{
		// Write-only; quitToMenu uses it to tear the background down.
		set {this.currentBackground = value;}
	}
	
	public Area CurrentArea
	{
		get {return currentArea;}
		// Setting the area finishes an area move: it applies the fade, places and re-enables the
		// player at the stored entrance, unpauses the world and releases MoveLock, in that order.
		set 
		{
			// Assigned first because the camera bounds, particle effect and music below all read
			// from the new area.
			currentArea = value;
			
			//point camera confiner to new area
			if (CoreSystems.MainCamera != null)
			{
				CoreSystems.MainCamera.GetComponent<CameraPlayerFollower>().CurrentBounds = currentArea.CalculateCameraBounds();
			}
			if (playerObject != null)
			{
				// The screen is forced back to the fade colour used when leaving, then faded back
				// in over the given time.
				if (lastFadeType == FadeType.Black)
				{
					CoreSystems.PlayerCamera.FadeUtil.GoBlack();
				}
				else if (lastFadeType == FadeType.White)
				{
					CoreSystems.PlayerCamera.FadeUtil.GoWhite();
				}
				CoreSystems.PlayerCamera.FadeUtil.GoBack(10);

				//Reenable player object
				Creature player = playerObject.GetComponent<Creature>();
				player.SetVisible(true);
				// Control was not restored during the load; visibility, medium, control and the
				// alive timer are reset here before the player is moved.
				player.Motor.CurrentMedium = PhysicalMediumType.Air;
				player.Motor.canControl = true;
				player.ClearAliveTimer();

				// A hammer trail left over from the previous scene is destroyed so it does not
				// persist into the new area.
				HammerWeaponComponent hammerComp = playerObject.GetComponent<HammerWeaponComponent>();
				if (hammerComp.currentTrail != null)
				{
					Destroy(hammerComp.currentTrail);
				}

				CoreSystems.PlayerCamera.RefreshEffect(currentArea.AreaParticleEffectPrefab);

				// lockZ was cleared in MoveToArea before the player was parked at z -999; it is
				// set again here just before the player is placed at the entrance.
				player.Motor.lockZ = true;
				player.transform.position = nextEntrance.position + new Vector3(0, 0, 0);
				
				//spawn effect
				if (nextSpawnEffectPrefab != null)
				{
					// The effect is spawned 5 units toward the camera on z, and when there is an
					// effect the player also gets a 75 upward velocity.
					Instantiate(nextSpawnEffectPrefab, player.transform.position + new Vector3(0, 0, -5), Quaternion.identity);
					nextSpawnEffectPrefab = null;
					player.Motor.SetVelocity(new Vector3(0, 75.0f, 0));
				}
				// Updated at once so sounds played below and in the next frames use the new
				// position, not the parked one.
				lastKnownPlayerPosition = player.transform.position;

				if (nextSpawnSfx != null)
				{
					CoreSystems.SoundManager.PlaySoundEffect(nextSpawnSfx, player.transform.position);
					nextSpawnSfx = null;
				}
			}

			// Creatures destroyed with the old scene are dropped before UnPauseLowLevel walks the
			// list.
			clearMissingCreatures();

			// LoadSceneLate paused the world before loading, so this is what restores time scale
			// to 1.
			UnPauseLowLevel();
			
			if (currentArea.musicTrackKey != MusicTrackKey.custom)
			{
				CoreSystems.SoundManager.PlayAreaMusic(currentArea.musicTrackKey);
			}
			else 
			{
				// The custom track key means the area supplies its own clip instead of a keyed
				// track.
				CoreSystems.SoundManager.PlayAreaMusic(currentArea.AreaMusic);
			}

			
			
			//render hud!
			renderHud = true;
			
			//Lock pickups for bit after loading, just in case
			StartCoroutine(SetPickupLockToFalseDelayed());
			
			MoveLock = false;
			
			CoreSystems.PlayerCamera.SnapToPlayer();
			
			
		}
	}
	
	/// <summary>
	/// Holds PickupLock true for 10 end-of-frame waits, setting it again each frame, then releases
	/// it. End-of-frame waits still advance when time scale is zero.
	/// </summary>
	private IEnumerator  SetPickupLockToFalseDelayed()
	{
		for (int i = 0; i < 10; i++)
		{
			PickupLock = true;
			yield return new WaitForEndOfFrame();
		}
		PickupLock = false;
	}
	
	/// <summary>
	/// Starts an area change. Returns at once if a move is already running. It resolves the
	/// entrance by index from the area configuration, fades out, moves the player out of the way
	/// and defers the scene load to LoadSceneLate. isFirstLoad is not read here.
	/// </summary>
	public void  MoveToArea(string sceneName, int entranceIndex, bool isFirstLoad, FadeType fadeType, GameObject theNextSpawnEffectPrefab, AudioClip theNextSpawnSfx)
	{
		if (MoveLock)
			return;
		
		MoveLock = true;
		// Pickups stay locked through the load; SetPickupLockToFalseDelayed releases them after
		// the new area is set.
		PickupLock = true;
		this.nextSpawnEffectPrefab = theNextSpawnEffectPrefab;
		this.nextSpawnSfx = theNextSpawnSfx;
		
		AreaConfiguration areaConf = CoreSystems.GameDataUtil.GetAreaConfiguration(sceneName);
		AreaEntranceConfiguration entrance = null;
		List<AreaEntranceConfiguration> entrances = areaConf.EntrancePoints;
		// The first entrance with a matching EntranceIndex wins; when none matches, an error is
		// logged and nextEntrance is stored as null.
		foreach (AreaEntranceConfiguration thisEntrance in entrances)
		{
			if (thisEntrance.EntranceIndex == entranceIndex)
			{
				entrance = thisEntrance;
				break;
			}
		}
		
		if (entrance == null)
		{
			Debug.LogError("GameMaster: ERROR! Found no entrance for scene:" + sceneName + " entrance index:" + entranceIndex);
		}

		nextEntrance = entrance;
		lastFadeType = fadeType;

		//fade out
		if (CoreSystems.PlayerCamera != null && CoreSystems.PlayerCamera.FadeUtil != null)
		{
			if (fadeType == FadeType.Black)
			{
				CoreSystems.PlayerCamera.FadeUtil.GoBlack();
			}
			else if (fadeType == FadeType.White)
			{
				CoreSystems.PlayerCamera.FadeUtil.GoWhite();
			}
		}
		
		//remove player from old scene
		if (playerObject != null)
		{
			Creature c = playerObject.GetComponent<Creature>();
			if (c != null && c.Motor != null)
			{
				c.Motor.lockZ = false;
			}
			// The player is not destroyed (it persists across loads), so it is parked far off on z
			// instead.
			playerObject.transform.position = new Vector3(0, 0, -999);
		}
						
		StartCoroutine(LoadSceneLate(sceneName));
	}
	
	/// <summary>
	/// Waits two end-of-frames, pauses, then replaces the current scene and loads the area's
	/// background scene additively on top of it.
	/// </summary>
	private IEnumerator  LoadSceneLate(string sceneName )
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame(); // wait a little for anything scheduled by player object in destroy methods
		// Pausing before the load keeps creatures and time frozen until the CurrentArea setter
		// unpauses.
		PauseLowLevel();
		
		//load new scene
			AreaConfiguration areaConf = CoreSystems.GameDataUtil.GetAreaConfiguration(sceneName);
			Application.LoadLevel(sceneName);
			Application.LoadLevelAdditive(areaConf.BackgroundScene);
	}	
	
	void  Start()
	{
		// Resets time scale, since a previous session may have ended while paused or slowed.
		Time.timeScale = 1.0f;
		StartCoroutine(GameMasterMainLoop());			
		state = GameMasterState.Game;
	}
	
	/// <summary>
	/// The player and camera are DontDestroyOnLoad objects, so they are destroyed explicitly
	/// together with the game master.
	/// </summary>
	void  OnDestroy()
	{
		if (playerObject != null)
		{
			Destroy(playerObject.gameObject);
		}
		if (CoreSystems.PlayerCamera != null && CoreSystems.PlayerCamera.gameObject != null)
		{
			Destroy(CoreSystems.PlayerCamera.gameObject);
		}
	}

	/// <summary>
	/// Session startup followed by the per-frame clock. The map scene is loaded additively first,
	/// then after a one-second wait the player is spawned and gold, soul stones, hammer and map
	/// marker are restored from saved data.
	/// </summary>
	private IEnumerator GameMasterMainLoop()
	{
		elapsedGameTime = CoreSystems.GameData.elapsedGameTime;

		loadMapScreen();

		// Scaled-time wait; time scale is 1 here because Start set it before starting this
		// coroutine.
		yield return new WaitForSeconds (1.0f);

		if(CoreSystems.GameData.NewGame)
		{
			CoreSystems.GameData.ClearNewGame();
		}
		
		//Spawn player
		spawnPlayerInLevel();
		
		//set player Gold and Stones - strange
		Creature player = playerObject.GetComponent<Creature>();
		player.currentGold = CoreSystems.GameData.gold;
		player.currentSoulStones = CoreSystems.GameData.soulstones;
		
		//select player hammer
		PlayerComponent playerComponent = playerObject.GetComponent<PlayerComponent>();
		playerComponent.SelectHammer(CoreSystems.GameData.selectedHammerIndex);
		
		//setup map marker?
		if (CoreSystems.GameData.hasMapMarker)
		{
			CoreSystems.MapManager.UpdateMapMarkerLocation(CoreSystems.GameData.mapMarkerPosition);
		}
		
		while (true)
		{		
			// The clock and map tracking stop while paused, moving between areas, or showing a
			// dialogue or info box.
			if (!isPaused && !MoveLock && dialogue == null && infoBox == null)
			{
				elapsedGameTime += Time.deltaTime;
				updateMapPosition();
			}
			
			// End-of-frame waits keep the loop running even when time scale is zero, while the
			// condition above keeps the clock still.
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Shows a title and details box and pauses the world; the next Next press in Update closes it
	/// and unpauses.
	/// </summary>
	public void displayInfo(string title, string details)
	{
		InfoBox info = new InfoBox();
		info.Title = title;
		info.Details = details;
		infoBox = info;

		PauseLowLevel();
	}

	/// <summary>
	/// Unlike info boxes, dialogues do not pause the world: the player is frozen by disabling
	/// control and zeroing velocity, and Update restores control after the last step.
	/// </summary>
	public void displayDialogue(Dialogue dialoguePrefab, Sequence thePostDialogSequence)
	{
		//freeze player
		Creature player = playerObject.GetComponent<Creature>();
		player.Motor.canControl = false;
		player.Motor.SetVelocity(Vector3.zero);

		//create dialogue prefab
		dialogue = (Dialogue) Instantiate(dialoguePrefab);
		postDialogSequence = thePostDialogSequence;
		
		CoreSystems.SoundManager.PlaySoundEffect(CoreSystems.AssetContainer.DialogStart, lastKnownPlayerPosition);
		if (dialogue.music != null)
		{
			CoreSystems.SoundManager.PlayDialogMusic(dialogue.music);
		}
	}

	/// <summary>
	/// Only one special dialog exists at a time; a new one replaces the old and restarts its timer.
	/// It needs no input and closes when the timer passes specialTime.
	/// </summary>
	public void displaySpecialDialog(Dialogue dialogPrefab)
	{
		if (specialDialog != null)
			Destroy(specialDialog.gameObject);
		specialDialog = (Dialogue) Instantiate(dialogPrefab);
		CoreSystems.SoundManager.PlaySoundEffect(CoreSystems.AssetContainer.DialogStart, lastKnownPlayerPosition);
		specialDialogTimer = 0;
	}
	
	/// <summary>
	/// Draw order sets the layering: speed-run timer, HUD (hidden on the map screen), info box,
	/// dialogue, then special dialog on top.
	/// </summary>
	void  OnGUI()
	{
		if (CoreSystems.GameData.isSpeedRunGame)
		{
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("TIME: " + CoreSystems.formatSeconds(elapsedGameTime), CoreSystems.GuiSkin.textField);
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		
		//hud
		if (playerObject != null && renderHud && state != GameMasterState.MapScreen)
		{
			RenderHUD();
		}
		
		//render any dialogue box
		if (infoBox != null)
		{			
			renderInfoBox(infoBox);
		}
		
		if (dialogue != null)
		{
			renderDialogue();
		}
		
		if (specialDialog != null)
		{
			renderSpecialDialog();
		}		
	}
	
	/// <summary>
	/// Left column shows HP, then either grenades, gold and soul stones (when held) or just gold
	/// with padding. Right column lists the unlocked hammers, drawing the selected icon for the one
	/// matching the current hammer.
	/// </summary>
	private void  RenderHUD()
	{
		Creature creature = playerObject.gameObject.GetComponent<Creature>();
		PlayerComponent playerComponent = playerObject.gameObject.GetComponent<PlayerComponent>();
		GrenadeWeaponComponent grenadeComp = playerObject.gameObject.GetComponent<GrenadeWeaponComponent>();
		
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.BeginHorizontal();
		//Left (and Right column with all stuff inside)
		{
			GUILayout.BeginVertical();
			
			GUILayout.BeginHorizontal();
			GUILayout.Box(CoreSystems.AssetContainer.HPIcon, CoreSystems.GuiSkin.box);
			GUILayout.Label("" + creature.currentHp, CoreSystems.GuiSkin.GetStyle("HPText"));
			
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			
			bool isCarryingSoulStone = creature.currentSoulStones > 0;
			bool showGrenades = CoreSystems.GameDataUtil.PlayerData.HasGrenades;
			if (showGrenades)
			{
				GUILayout.Box(CoreSystems.AssetContainer.GrenadesIcon, CoreSystems.GuiSkin.box);
				GUILayout.Label("" + grenadeComp.Ammo, CoreSystems.GuiSkin.GetStyle("GuiText"));
				GUILayout.Box(CoreSystems.AssetContainer.GoldIcon, CoreSystems.GuiSkin.box);
				GUILayout.Label("" + creature.currentGold, CoreSystems.GuiSkin.GetStyle("GuiText"));
				
				if (isCarryingSoulStone)
				{
					GUILayout.Box(CoreSystems.AssetContainer.SoulStoneIcon, CoreSystems.GuiSkin.box);
					GUILayout.Label("" + creature.currentSoulStones, CoreSystems.GuiSkin.GetStyle("GuiText"));	
				}
			}
			else 
			{
				GUILayout.Box(CoreSystems.AssetContainer.GoldIcon, CoreSystems.GuiSkin.box);
				GUILayout.Label("" + creature.currentGold, CoreSystems.GuiSkin.GetStyle("GuiText"));
				GUILayout.Space(100);
			}
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			
			GUILayout.EndVertical();
		}
		
		//Right column with only hammer icons inside
		{
		    if (CoreSystems.GameDataUtil.PlayerData.HasAtLeastOneHammer)
			{
				// With no current hammer, the lowest one is selected first so the loop below can
				// read CurrentHammer.Type.
				if(playerComponent.CurrentHammer == null)
				{
					playerComponent.SelectLowestHammer();
				}

				foreach(HammerConfiguration hammerConf in CoreSystems.GameDataUtil.PlayerData.HammerInventory)
				{
					if (hammerConf.IsUnlocked)
					{
						PowerupType hammerType = playerComponent.CurrentHammer.Type;
						if (hammerConf.Hammer.Type == hammerType)
						{
							GUILayout.Box(hammerConf.Hammer.HammerHudSelectedIcon, CoreSystems.GuiSkin.GetStyle("GuiIcon"));
						}
						else
						{
							GUILayout.Box(hammerConf.Hammer.HammerHudIcon, CoreSystems.GuiSkin.GetStyle("GuiIcon"));
						}
					}
				}
			} 			
		}
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Box width is the screen width minus 200, capped at 1024, height 200, centred. At 1280x720:
	/// width 1024, x 640-512=128, y 360-100=260.
	/// </summary>
	private void  renderInfoBox(InfoBox info)
	{
		int boxWidth = Mathf.Min(Screen.width - 200, 1024);
		int boxHeight = 200;
		
		float boxX = (Screen.width / 2 - boxWidth / 2);
		float boxY = (Screen.height / 2 - boxHeight / 2);
		
		GUILayout.BeginArea(new Rect(boxX, boxY, boxWidth, boxHeight), CoreSystems.GuiSkin.window);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.Label(processText(info.Title), CoreSystems.GuiSkin.label);
		GUILayout.Label(processText(info.Details), CoreSystems.GuiSkin.label);
		GUILayout.FlexibleSpace();		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();				
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		// The [Enter] label and next icon are pinned 114 and 32 pixels in from the box's right
		// edge, near its bottom.
		GUILayout.BeginArea(new Rect(boxX + boxWidth - 114, boxY + boxHeight - 25, boxX + boxWidth, boxY + boxHeight));
		GUILayout.Label("[Enter]", CoreSystems.GuiSkin.GetStyle("EnterLabel"));
		GUILayout.EndArea();
		GUILayout.BeginArea(new Rect(boxX + boxWidth - 32, boxY + boxHeight - 32, boxX + boxWidth, boxY + boxHeight));
		GUILayout.Box(CoreSystems.AssetContainer.NextDialogIcon, CoreSystems.GuiSkin.box);
		GUILayout.EndArea();
	}
	
	private void  renderDialogue()
	{
		renderSpecificDialogue(dialogue, true);
	}

	private void renderSpecialDialog()
	{
		renderSpecificDialogue(specialDialog, false);
		
		// OnGUI can run several times per frame, so only the repaint pass adds deltaTime to the timer.
		if (Event.current.type == EventType.Repaint)
			specialDialogTimer += Time.deltaTime;
		if (specialDialogTimer > specialDialog.specialTime)
		{
			Destroy(specialDialog.gameObject);
			specialDialog = null;
		}
	}
	
	/// <summary>
	/// Draws the current step of the dialogue branch chosen for the playing character. The box sits
	/// below screen centre: y = height/2 + 200/3, so at height 720 it is 360+66=426 with integer
	/// division.
	/// </summary>
	private void  renderSpecificDialogue(Dialogue d, bool displayEnterIcon)
	{
		DialogueBranch branch = d.getBranch(CoreSystems.GameData.getCharacter());
		
		int boxWidth = Mathf.Min(Screen.width - 200, 1024);
		int boxHeight = 200;
		
		float boxX = (Screen.width / 2 - boxWidth / 2);
		float boxY = (Screen.height / 2 + boxHeight / 3) ;
		
		GUILayout.BeginArea(new Rect(boxX, boxY, boxWidth, boxHeight), CoreSystems.GuiSkin.window);
		GUILayout.BeginVertical();
		
		GUILayout.Box(branch.steps[d.currentStep].actorIcon, CoreSystems.GuiSkin.box);
		GUILayout.FlexibleSpace();
		GUILayout.Label(processText(branch.steps[d.currentStep].text), CoreSystems.GuiSkin.GetStyle("DialogText"));
		GUILayout.FlexibleSpace();		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		//character name:
		if (branch.steps[d.currentStep].actorIcon != null)
		{
			GUILayout.BeginArea(new Rect(boxX + 60 + 32, boxY + 70, 250, boxHeight-75));
			GUILayout.Label("" + branch.steps[d.currentStep].actor, CoreSystems.GuiSkin.GetStyle("NameLabel"));
			GUILayout.EndArea();
		}
		else
		{
			GUILayout.BeginArea(new Rect(boxX + 15, boxY + 70, 250, boxHeight-75));
			GUILayout.Label("" + branch.steps[d.currentStep].actor, CoreSystems.GuiSkin.GetStyle("NameLabel"));
			GUILayout.EndArea();
		}
		
		if (displayEnterIcon)
		{
			GUILayout.BeginArea(new Rect(boxX + boxWidth - 114, boxY + boxHeight - 25, boxX + boxWidth, boxY + boxHeight));
			GUILayout.Label("[Enter]", CoreSystems.GuiSkin.GetStyle("EnterLabel"));
			GUILayout.EndArea();
			GUILayout.BeginArea(new Rect(boxX + boxWidth - 32, boxY + boxHeight - 32, boxX + boxWidth, boxY + boxHeight));
			GUILayout.Box(CoreSystems.AssetContainer.NextDialogIcon, CoreSystems.GuiSkin.box);
			GUILayout.EndArea();
		}
		
	}

	/// <summary>
	/// Replaces placeholder tokens with game constants, key labels or character names. "%10" is
	/// tested before "%1" because "%1" would also match the first two characters of "%10"; through
	/// the else-if, a text containing "%10" has "%1" left as is.
	/// </summary>
	private string processText(string text)
	{
		//info text
		if (text.Contains("%10"))
		{
			text = text.Replace("%10", CoreSystems.Constants.ARTIFACT_GOLD_LARGE.ToString());
		}
		else if (text.Contains("%1"))
		{
			text = text.Replace("%1", CoreSystems.Constants.GRENADES_PER_UPGRADE.ToString());
		}		
		if (text.Contains("%2"))
		{
			text = text.Replace("%2", CoreSystems.Constants.HP_PER_UPGRADE.ToString());
		}
		if (text.Contains("%3"))
		{
			text = text.Replace("%3", "V (Default)");
		}
		if (text.Contains("%4"))
		{
			text = text.Replace("%4", "Z (Default)");
		}
		if (text.Contains("%5"))
		{
			text = text.Replace("%5", "X (Default)");
		}
		if (text.Contains("%6"))
		{
			text = text.Replace("%6", "C (Default)");
		}
		if (text.Contains("%7"))
		{
			text = text.Replace("%7", CoreSystems.PlayableCharacters[(int)Character.CharA].name);
		}
		if (text.Contains("%8"))
		{
			text = text.Replace("%8", CoreSystems.PlayableCharacters[(int)Character.CharB].name);
		}
		if (text.Contains("%9"))
		{
			text = text.Replace("%9", CoreSystems.Constants.ARTIFACT_GOLD_SMALL.ToString());
		}		
		
		return text;
	}

	
	void  Update()
	{
		// Escape or the Start button toggles between play and the map screen, but only with a live
		// player and no dialogue or info box showing.
		if (Input.GetKeyDown((KeyCode.Escape)) || Input.GetButtonDown("Start"))
		{
			//only pause on game screen
			if (playerObject != null && dialogue == null && infoBox == null)
			{
				if (!isPaused)
				{
					PauseToMapScreen();					
				}
				else 
				{
					ResumeGame();
				}
				

			}
		}
		
		//advance dialog if necessary
		if (Input.GetButtonDown("Next"))
		{
			if (dialogue != null)
			{
				//>progress dialogue
				dialogue.currentStep++;
				if (dialogue.currentStep >= dialogue.getBranch(CoreSystems.GameData.getCharacter()).steps.Length)
				{					
					//end dialog
					if(dialogue.music != null)
					{
						CoreSystems.SoundManager.ReturnFromDialogMusic();
					}
					if(dialogue.addMapMarker)
					{
						CoreSystems.MapManager.UpdateMapMarkerLocation(dialogue.markerLocation);
					}
					Destroy(dialogue.gameObject);
					dialogue = null;
					
					//sequence?
					if (postDialogSequence != null)
					{
						postDialogSequence.triggerSequence();
					}
					
					//unfreeze player
					Creature player = playerObject.GetComponent<Creature>();
					player.Motor.canControl = true;
					CoreSystems.SoundManager.PlaySoundEffect(CoreSystems.AssetContainer.DialogEnd, lastKnownPlayerPosition);
				}
				else 
				{
					CoreSystems.SoundManager.PlaySoundEffect(CoreSystems.AssetContainer.DialogNext, lastKnownPlayerPosition);
				}
			}
				
			
			//next info box
			if (infoBox != null)
			{
				UnPauseLowLevel();
				infoBox = null;
			}
		}

		if (playerObject != null)
		{
			lastKnownPlayerPosition = playerObject.transform.position;
			
			//beep warning?
			Creature creature = this.PlayerAsCreature;
			if (creature != null)
			{
				// Warning threshold: MaxHp times the warning percentage, truncated, then clamped
				// to the min and max constants. For MaxHp 100 and a percentage of 0.2 the
				// threshold is 20, then clamped; HP at or below it beeps and flashes red once per
				// beep interval.
				int minHpForWarning = (int) (creature.MaxHp * CoreSystems.Constants.HP_WARNING_BEEP_IF_BELOW_PERCENT);
				minHpForWarning = Mathf.Clamp(minHpForWarning, CoreSystems.Constants.HP_WARNING_BEEP_MIN_HP, CoreSystems.Constants.HP_WARNING_BEEP_MAX_HP);
				if (creature.currentHp <= minHpForWarning)
				{
					if (lastBeepTime + CoreSystems.Constants.HP_WARNING_BEEP_TIME_SECONDS < Time.realtimeSinceStartup)
					{
						lastBeepTime = Time.realtimeSinceStartup;
						CoreSystems.SoundManager.PlaySoundEffect(CoreSystems.AssetContainer.HpWarningBeep, creature.transform.position);
						flashRed();
					}
				}
			}
		}
		
		

		//player killed?
		if (!playerKilledLock && !playerSpawnedLock && playerObject == null)
		{
			playerKilledLock = true;
			
			//save game data into last played slot
			bool neverSavedBefore = CoreSystems.GameData.NumberOfSaves < 1;
			CoreSystems.CurrentGameInfo.lastGameNeverSaved = neverSavedBefore;
			CoreSystems.CurrentGameInfo.lastGameTime = elapsedGameTime;
			CoreSystems.CurrentGameInfo.lastGameStats = CoreSystems.GameDataUtil.gameStats;
			
			StartCoroutine(GameOver());
		}
		
	}

	/// <summary>
	/// Flashes the main camera red and fades back; skipped while paused. flashRedShorter does the
	/// same with a shorter fade.
	/// </summary>
	public void flashRed()
	{
		if (IsPaused)
		{
			return;
		}
		
		FadeUtil cameraFade = CoreSystems.MainCamera.GetComponent<FadeUtil>();
		cameraFade.GoRed();
		cameraFade.GoBack(8, 0.075f, 0f);
	}
	
	public void flashRedShorter()
	{
		if (IsPaused)
		{
			return;
		}
		
		FadeUtil cameraFade = CoreSystems.MainCamera.GetComponent<FadeUtil>();
		cameraFade.GoRed();
		cameraFade.GoBack(6, 0.065f, 0f);
	}
	
	/// <summary>
	/// In hardcore mode the last played slot's save data is cleared. The screen goes black, music
	/// goes silent, and time runs at 0.75 for a scaled one-second wait (about 1.33 real seconds)
	/// before returning to the menu.
	/// </summary>
	private IEnumerator  GameOver()
	{
		//hardcore mode?
		if (CoreSystems.GameData.isHardCoreGame)
		{
			//clear last played game data
			PersistenceManager.ClearGameData(CoreSystems.CurrentGameInfo.lastPlayedSlot);
			CoreSystems.CurrentGameInfo.lastGameWasHardcoreGame = true;
		}		
		else 
		{
			CoreSystems.CurrentGameInfo.lastGameWasHardcoreGame = false;
		}
		
		//Find fade util
		CoreSystems.PlayerCamera.FadeUtil.GoBlack(30);
		CoreSystems.SoundManager.PlayAreaMusic(MusicTrackKey.silence);
		
		CoreSystems.CurrentGameInfo.state = ReturnToMenuState.GameOver;
		Time.timeScale = 0.75f;	
		yield return new WaitForSeconds(1.0f);				
		Time.timeScale = 1.0f;		
		
		quitToMenu();
	}
	
	/// <summary>
	/// Pauses the world, blacks out the main camera, computes stats for display and shows the map;
	/// ResumeGame reverses these steps.
	/// </summary>
	public void PauseToMapScreen()
	{
		PauseLowLevel();
		
		FadeUtil cameraFade = CoreSystems.MainCamera.GetComponent<FadeUtil>();
		cameraFade.GoBlack();
		
		stats = GameDataUtil.calculateGameStats(CoreSystems.GameData);
		
		CoreSystems.MapManager.ShowMapScreen();
		
		state = GameMasterState.MapScreen;
	}
	
	/// <summary>
	/// Logs every configured powerup whose key is not marked as taken in the game data.
	/// </summary>
	private void  investigateSaveFile()
	{
		foreach (PowerupConfiguration powerUpConf in CoreSystems.GlobalGameData.powerupConfigurations)
		{
			if (CoreSystems.GameDataUtil.isPowerupTaken(powerUpConf.Key))
			{
				//ok
			}
			else 
			{
				Debug.Log("Powerup:" + powerUpConf.Key + "was not taken!");
			}
		}
	}
	

	
	public void  ResumeGame()
	{
		UnPauseLowLevel();
		
		CoreSystems.MapManager.HideMapScreen();
		
		FadeUtil cameraFade = CoreSystems.MainCamera.GetComponent<FadeUtil>();
		cameraFade.GoBack();
		
		state = GameMasterState.Game;
	}
	
	/// <summary>
	/// Destroying this object also runs OnDestroy, which removes the persistent player and camera.
	/// Time scale is reset because quitting can happen while paused.
	/// </summary>
	public void  quitToMenu()
	{
		Destroy(CoreSystems.MapManager.gameObject);
		if(currentBackground != null)
		{
			currentBackground.Destroy();
		}
		Destroy(gameObject);
		
		Time.timeScale = 1.0f;		
		Application.LoadLevel("MainMenuScene");
	}
	
	/// <summary>
	/// Idempotent through isPaused: the player is made externally invincible, every tracked
	/// creature is paused and time scale goes to 0. UnPauseLowLevel reverses each step.
	/// </summary>
	public void  PauseLowLevel()
	{
		if (!isPaused)
		{
			isPaused = true;
			//pause player
			playerObject.GetComponent<Creature>().SetInvincibleExternal();
			
			//pause creatures
			if (activeCreatures != null)
			{
				foreach (Creature thisCreature in activeCreatures)
				{
					thisCreature.Paused = true;
				}
			}
			Time.timeScale = 0.0f;
			
		}
	}
	
	public void  UnPauseLowLevel()
	{
		if (isPaused)
		{
			isPaused = false;
			
			//unpause player
			playerObject.GetComponent<Creature>().RemoveInvincibleExternal();
			
			//unpause creatures
			foreach (Creature thisCreature in activeCreatures)
			{
				thisCreature.Paused = false;
			}
			
			Time.timeScale = 1.0f;
		}
	}
	
	/// <summary>
	/// The camera is created first so the player prefab can be handed to its follower. The player's
	/// sprite prefab name is the saved character string joined with the suit string. After
	/// spawning, the start area is chosen in order: quick-spawn setting, saved area, world start
	/// scene.
	/// </summary>
	private void  spawnPlayerInLevel()
	{
		//spawn the main camera first
		Camera cam = (Camera) Instantiate(CoreSystems.MainCameraPrefab);
		cam.cullingMask = CoreSystems.MainCameraMask;
		CoreSystems.MainCamera = cam;
		
		//add camera player follow script next
		CameraPlayerFollower follower = cam.GetComponent<CameraPlayerFollower>();
		if (follower == null)
		{
			follower = cam.gameObject.AddComponent<CameraPlayerFollower>();
		}
		
		//instatiate prefab of the character and store it in
		GameObject playerCharacterPrefab = CoreSystems.PrefabsContainer.GetPrefab(CoreSystems.PlayerPrefabName);
		GameObject playerCharacter = (GameObject) Instantiate(playerCharacterPrefab, Vector3.zero, playerCharacterPrefab.transform.rotation);
		
		//so the camera can follow
		follower.playerObject = playerCharacter;
		follower.directness = 0.15f;
		
		//load suit prefab
		playerCharacter.GetComponent<Creature>().animatedSpritePrefab = CoreSystems.PrefabsContainer.GetPrefab(CoreSystems.GameData.character + CoreSystems.GameData.suit);
		playerCharacter.GetComponent<Creature>().initAnimatedSprite();
		
		//store player instance in game master
		playerObject = playerCharacter;
		// Clearing this lets the player-killed check in Update run from now on.
		playerSpawnedLock = false;
		CoreSystems.PlayerCamera = follower;
		
		//objects survive between levels
		DontDestroyOnLoad(playerCharacter.gameObject);
		DontDestroyOnLoad(follower.gameObject);
		
		//bring fetch item
		if (CoreSystems.GameDataUtil.IsCarryingFetchItem())
		{
			AttachFetchItemToPlayer(CoreSystems.GameDataUtil.CarriedFetchItem());
		}

		//jump to entrace point in level we are supposed to play in
		if (CoreSystems.GlobalGameSetings.loadQuickspawnLocationOnStartup && CoreSystems.GlobalGameSetings.quickSpawnScene != null)
		{
			//for testing, jump to area "stash test"
			MoveToArea(CoreSystems.GlobalGameSetings.quickSpawnScene, CoreSystems.GlobalGameSetings.quickSpawnEntranceIndex, true, FadeType.Black, null, null);
		}
		else 
		{
			if (CoreSystems.GameData.AreaSceneName != null)
			{
				MoveToArea(CoreSystems.GameData.AreaSceneName, CoreSystems.GameData.AreaEntranceIndex, true, FadeType.Black, null, null);
			}
			else
			{
				MoveToArea(CoreSystems.GlobalGameSetings.gameWorld.StartSceneName, CoreSystems.GlobalGameSetings.gameWorld.StartEntranceIndex, true, FadeType.Black, null, null);	
			}
		}
		
	}
	
	/// <summary>
	/// Registers a creature to be paused with the world; the list is created on first use.
	/// </summary>
	public void  newActiveCreature(Creature creature)
	{
		if(activeCreatures == null)
		{
			activeCreatures = new List<Creature>();	
		}
		activeCreatures.Add(creature);
	}
	
	/// <summary>
	/// Rebuilds the list with only the creatures that still exist, since destroyed Unity objects
	/// compare equal to null.
	/// </summary>
	private void  clearMissingCreatures()
	{
		if (activeCreatures != null)
		{
			List<Creature> creaturesToNotRemove = new List<Creature>();
			
			//active creatures might be null?
			foreach (Creature creature in activeCreatures)
			{
				if (creature != null)
				{
					creaturesToNotRemove.Add(creature);
				}
			}
			
			activeCreatures = creaturesToNotRemove;
		}
	}
	
	//actived by chests or similar
	public void FlagChanged(string key, bool state)
	{
		// Doors are told first, then the flag is stored, so flag listeners that check after
		// setFlagState can read the new value; listeners are only checked when they contain this
		// key.
		foreach (DoorConfiguration doorConf in currentArea.Mechanics.Doors)
		{
			doorConf.Obj.KeyChanged(key, state);
		}
		
		CoreSystems.GameDataUtil.setFlagState(key, state);
		
		foreach (FlagListener listener in currentArea.Mechanics.flagListeners)
		{
			if (listener.ContainsKey(key))
			{
				listener.CheckFlagListener();
			}
		}
		
		CoreSystems.MapManager.KeyChanged(key);
	}
	
	private void  loadMapScreen()
	{
		Application.LoadLevelAdditive(CoreSystems.GlobalGameSetings.gameWorld.mapSceneName);
	}	
	
	/// <summary>
	/// Records the powerup and raises its flag, then applies its effect by type: 9999 grenade ammo
	/// or HP for the refill types, fixed gold for artifacts, one soul stone. Fetch items are also
	/// stored and shown on the player, and an info box (which pauses) follows.
	/// </summary>
	public void  TakePowerup(PowerupConfiguration powerupConf, string itemName, string itemDescription)
	{
		CoreSystems.GameDataUtil.TakePowerup(powerupConf);
		FlagChanged(powerupConf.Key, true);
		
		//actually give the player the powerup
		if (powerupConf.PowerupType == PowerupType.grenades_max_up || powerupConf.PowerupType == PowerupType.grenades)
		{
			playerObject.GetComponent<GrenadeWeaponComponent>().AddAmmo(9999);
		}
		if (powerupConf.PowerupType == PowerupType.hp_up)
		{
			playerObject.GetComponent<Creature>().AddHp(9999);
		}
		if (powerupConf.PowerupType == PowerupType.gold_artifact_small)
		{
			playerObject.GetComponent<Creature>().AddGold(CoreSystems.Constants.ARTIFACT_GOLD_SMALL);
		}
		if (powerupConf.PowerupType == PowerupType.gold_artifact_large)
		{
			playerObject.GetComponent<Creature>().AddGold(CoreSystems.Constants.ARTIFACT_GOLD_LARGE);
		}
		if (powerupConf.PowerupType == PowerupType.soulstone)
		{
			playerObject.GetComponent<Creature>().AddSoulStones(1);
		}
		
		if (powerupConf.Powerup.isFetchItem)
		{
			CoreSystems.GameData.SetCarriedFetchItem(powerupConf);
			AttachFetchItemToPlayer(powerupConf);
		}
		
		//sound!
		CoreSystems.SoundManager.PlaySoundEffect(CoreSystems.AssetContainer.takePowerupSound, this.playerObject.transform.position);
		
		//info box
		displayInfo("You found " + itemName + " !", itemDescription);
	}
	
	/// <summary>
	/// Silent kills drop nothing. Otherwise gold pebbles drop with a per-thousand chance,
	/// fixed-value gold always drops when set, and health or grenades may drop.
	/// </summary>
	public void EnemyWasKilled(Creature c, bool silent)
	{
		if (silent)
		{
			return;
		}
		
		//drop gold?
		if (UnityEngine.Random.Range(0, 1000) < CoreSystems.Constants.DROP_GOLD_BASE_PROBABILITY && c.dropsGoldPebblesUpTo > 0)
		{
			// Random.Range with ints excludes its upper bound, so the pebble count runs from 0 to
			// dropsGoldPebblesUpTo minus 1.
			DropGoldAtPosition(UnityEngine.Random.Range(0, c.dropsGoldPebblesUpTo), c.transform.position);		
		}
		if (c.alwaysDropsGoldValue > 0)
		{
			DropExactValueGoldAtPosition(c.alwaysDropsGoldValue, c.transform.position);
		}

		//drop health and/or grenades NOT XP!!!
		DropHealthOrGrenadesAtPosition(c.transform.position, c.isBarrel);
	}
	
	/// <summary>
	/// Drop rolls are per thousand. A barrel raises the drop threshold by 1.2, so a threshold of
	/// 100 becomes 120, a 12% chance. A drop is grenades when the player has them and the second
	/// roll passes, otherwise health; a third roll picks the large size.
	/// </summary>
	public void DropHealthOrGrenadesAtPosition (Vector3 worldPosition, bool isBarrel)
	{
		// Drops are placed at gameplay depth, whatever the z of the given position.
		worldPosition.z = CoreSystems.GameplayDepth;
		float probabilityModifier = isBarrel ? 1.2f : 1.0f;
		
		if (UnityEngine.Random.Range(0, 1000) < CoreSystems.Constants.DROP_PROBABILITY_PPT * probabilityModifier)
		{					
			//hp or grenades?
			int randNo = UnityEngine.Random.Range(0, 1000);
			if (CoreSystems.GameDataUtil.PlayerData.HasGrenades && randNo < CoreSystems.Constants.DROP_GRENADES_PROBABILITY_PPT)
			{
				//drop grenades
				int betterProb = UnityEngine.Random.Range(0, 1000);
				if (betterProb < CoreSystems.Constants.DROP_BETTER_PROBABILITY_PPT)
				{
					Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GrenadesLarge.ToString()), worldPosition, Quaternion.identity);
				}
				else 
				{
					Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GrenadesSmall.ToString()), worldPosition, Quaternion.identity);
				}
			}
			else 
			{
				//drop health
				int betterProb = UnityEngine.Random.Range(0, 1000);
				if (betterProb < CoreSystems.Constants.DROP_BETTER_PROBABILITY_PPT)
				{
					Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.HealthLarge.ToString()), worldPosition, Quaternion.identity);
				}
				else 
				{
					Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.HealthSmall.ToString()), worldPosition, Quaternion.identity);
				}
			}		
		}
		else 
		{
			//no drop, check if player really needs it
			bool forceDrop = UnityEngine.Random.Range(0, 1000) < 500 ;
			Creature playerCreature = playerObject.GetComponent<Creature>();
			if (playerCreature.currentHp < 10 && forceDrop)
			{
				Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.HealthSmall.ToString()), worldPosition, Quaternion.identity);
			}
			else 
			{
				if (CoreSystems.GameDataUtil.PlayerData.HasGrenades)
				{
					GrenadeWeaponComponent grenadeComp = playerCreature.GetComponent<GrenadeWeaponComponent>();
					if (grenadeComp.Ammo == 0 && forceDrop)
					{
						Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GrenadesSmall.ToString()), worldPosition, Quaternion.identity);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns pebbles until the summed value reaches goldValue. Large and medium pebbles are only
	/// allowed while the remaining value strictly exceeds their worth, and small pebbles are always
	/// allowed, so the total can end above goldValue. A goldValue of 0 or less spawns nothing.
	/// </summary>
	public void  DropExactValueGoldAtPosition(int goldValue, Vector3 worldPosition)
	{
		int soFarGoldValue = 0;
		while (soFarGoldValue < goldValue)
		{
			int distanceToGoal = goldValue - soFarGoldValue;
			
			Rigidbody newGoldPebbleRigidBody = null;
			//chooise pebble size
			if (UnityEngine.Random.Range(0, 1000) < 100 && distanceToGoal > CoreSystems.Constants.DROP_GOLD_LARGE)
			{
				GameObject newGoldPebble = (GameObject) Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GoldLarge.ToString()), worldPosition, Quaternion.identity);
				newGoldPebbleRigidBody = newGoldPebble.GetComponent<Rigidbody>();
				soFarGoldValue += CoreSystems.Constants.DROP_GOLD_LARGE;
			}
			else if (UnityEngine.Random.Range(0, 1000) < 500 && distanceToGoal > CoreSystems.Constants.DROP_GOLD_MEDIUM)
			{
				GameObject newGoldPebble = (GameObject) Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GoldMedium.ToString()), worldPosition, Quaternion.identity);
				newGoldPebbleRigidBody = newGoldPebble.GetComponent<Rigidbody>();
				soFarGoldValue += CoreSystems.Constants.DROP_GOLD_MEDIUM;
			}
			else 
			{
				GameObject newGoldPebble = (GameObject) Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GoldSmall.ToString()), worldPosition, Quaternion.identity);
				newGoldPebbleRigidBody = newGoldPebble.GetComponent<Rigidbody>();
				soFarGoldValue += CoreSystems.Constants.DROP_GOLD_SMALL;
			}
			
			//give it small random impulse
			if (newGoldPebbleRigidBody != null)
			{
				ApplyRandomForceToGoldPebble(newGoldPebbleRigidBody);
			}
		}
	}
	
	/// <summary>
	/// Each pebble is large with a 10% chance; otherwise a second roll gives medium half the time,
	/// so medium is about 45% and small about 45%.
	/// </summary>
	public void  DropGoldAtPosition(int noOfPebbles, Vector3 worldPosition)
	{
		//spawn the gold
		for (int i = 0; i < noOfPebbles; i++)
		{
			//choices for the pebbles to be dropped
			Rigidbody newGoldPebbleRigidBody = null;
			if (UnityEngine.Random.Range(0, 1000) < 100)
			{
				GameObject newGoldPebble = (GameObject) Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GoldLarge.ToString()), worldPosition, Quaternion.identity);
				newGoldPebbleRigidBody = newGoldPebble.GetComponent<Rigidbody>();
			}
			else if (UnityEngine.Random.Range(0, 1000) < 500)
			{
				GameObject newGoldPebble = (GameObject) Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GoldMedium.ToString()), worldPosition, Quaternion.identity);
				newGoldPebbleRigidBody = newGoldPebble.GetComponent<Rigidbody>();
			}
			else 
			{
				GameObject newGoldPebble = (GameObject) Instantiate(CoreSystems.PrefabsContainer.GetPrefab(EnemyDropType.GoldSmall.ToString()), worldPosition, Quaternion.identity);
				newGoldPebbleRigidBody = newGoldPebble.GetComponent<Rigidbody>();
			}
			
			//give it small random impulse
			if (newGoldPebbleRigidBody != null)
			{
				ApplyRandomForceToGoldPebble(newGoldPebbleRigidBody);
			}
		}
	}
	
	/// <summary>
	/// Shifts the pebble by a random whole offset from -8 to 7 on x and y, spins it around z, and
	/// pushes it along a random unit direction with its y made positive so it always flies upward,
	/// scaled by 0.1 to 2.9 times the force constant.
	/// </summary>
	private void  ApplyRandomForceToGoldPebble(Rigidbody pebbleBody)
	{
		pebbleBody.transform.position = pebbleBody.transform.position + new Vector3(UnityEngine.Random.Range(-8,8), UnityEngine.Random.Range(-8,8), 0);							
		float magnitude = CoreSystems.Constants.DROP_GOLD_FORCE_MAGNITUDE;
		pebbleBody.AddTorque(new Vector3(0, 0, UnityEngine.Random.Range(-1 * magnitude,magnitude)));
		Vector2 forceUnit = UnityEngine.Random.insideUnitCircle;
		forceUnit.Normalize();
		
		pebbleBody.AddForce(new Vector3(forceUnit.x, Mathf.Abs(forceUnit.y),0) * UnityEngine.Random.Range(0.1f, 2.9f) * magnitude);
	}
	
	/// <summary>
	/// Applies a picked-up drop to the player, each type adding its own constant amount of HP,
	/// grenades or gold.
	/// </summary>
	public void  TakeEnemyDrop(EnemyDropType type)
	{
		if (type == EnemyDropType.HealthSmall)
		{
			playerObject.GetComponent<Creature>().AddHp(CoreSystems.Constants.DROP_HEALTH_SMALL);
		}
		if (type == EnemyDropType.HealthLarge)
		{
			playerObject.GetComponent<Creature>().AddHp(CoreSystems.Constants.DROP_HEALTH_LARGE);
		}
		if (type == EnemyDropType.GrenadesSmall)
		{
			playerObject.GetComponent<GrenadeWeaponComponent>().AddAmmo(CoreSystems.Constants.DROP_GRENADES_SMALL);
		}
		if (type == EnemyDropType.GrenadesLarge)
		{
			playerObject.GetComponent<GrenadeWeaponComponent>().AddAmmo(CoreSystems.Constants.DROP_GRENADES_LARGE);
		}
		if (type == EnemyDropType.GoldSmall)
		{
			playerObject.GetComponent<Creature>().AddGold(CoreSystems.Constants.DROP_GOLD_SMALL);
		}
		if (type == EnemyDropType.GoldMedium)
		{
			playerObject.GetComponent<Creature>().AddGold(CoreSystems.Constants.DROP_GOLD_MEDIUM);
		}
		if (type == EnemyDropType.GoldLarge)
		{
			playerObject.GetComponent<Creature>().AddGold(CoreSystems.Constants.DROP_GOLD_LARGE);
		}
	}	
	
	//Fetch item stuff
	private void  AttachFetchItemToPlayer(PowerupConfiguration powerupConf)
	{
		Creature player = playerObject.GetComponent<Creature>();
		GameObject fetchItemObject = (GameObject) Instantiate(CoreSystems.PrefabsContainer.GetPrefab(powerupConf.FetchItemSpritePrefabName));
		fetchItemObject.transform.parent = player.AnchorFetchItem.transform;
		fetchItemObject.transform.localPosition = Vector3.zero;
		Vector3 eulerAngles = fetchItemObject.transform.localEulerAngles;
		eulerAngles.z = 0;
		fetchItemObject.transform.localEulerAngles = eulerAngles;
	}
	
	public void RemoveFetchItemFromPlayer()
	{
		Creature player = playerObject.GetComponent<Creature>();
		// Clearing the parent removes the child from the anchor, so the loop runs from the last
		// child.
		for (int i = player.AnchorFetchItem.transform.childCount - 1; i >= 0; i--)
		{
			GameObject childObject = player.AnchorFetchItem.transform.GetChild(i).gameObject;
			childObject.transform.parent = null;
			Destroy (childObject);
		}
	}
	
	/// <summary>
	/// Clears each listed tile on the layers named "1" and "2" where a tile is present (tile -1
	/// means empty), then rebuilds the tile map mesh once after all changes.
	/// </summary>
	public void  DestroyTiles(DestructTilesBean tilesBean)
	{
		foreach (DestructedTileData destructedTile in tilesBean.tiles)
		{
			//switch tiles
			foreach (tk2dRuntime.TileMap.Layer layer in currentArea.TileMap.Layers)
			{
				if (layer.gameObject.name == "1" && layer.GetTile(destructedTile.tilePosition.x, destructedTile.tilePosition.y) != -1)
				{
					layer.SetTile(destructedTile.tilePosition.x, destructedTile.tilePosition.y, -1);
				}
				else if (layer.gameObject.name == "2" && layer.GetTile(destructedTile.tilePosition.x, destructedTile.tilePosition.y) != -1)
				{
					layer.SetTile(destructedTile.tilePosition.x, destructedTile.tilePosition.y, -1);
				} 
			}
		}
		
		tk2dRuntime.TileMap.RenderMeshBuilder.Build(currentArea.TileMap, false, false);
	}
	
	/// <summary>
	/// Runs from the main loop; the map manager is told only on a tile change, and an unvisited
	/// tile is uncovered on the map but recorded in game data only when it is valid.
	/// </summary>
	private void  updateMapPosition()
	{
		Tile2 currentMaptile = calculatePlayerCurrentMaptile();
		if (currentMaptile == null)
		{
			return;
		}
		
		if (!currentMaptile.Compare(lastMapTile))
		{
			CoreSystems.MapManager.UpdatePlayerMapLocation(currentMaptile);
			
			//new territory?
			if (!CoreSystems.GameDataUtil.hasVisitedMapTile(currentMaptile))
			{
				CoreSystems.MapManager.UncoverTile(currentMaptile);
				
				//only record in live game data?
				if (CoreSystems.GameDataUtil.isMapTileValid(currentMaptile))
				{
					CoreSystems.GameDataUtil.UncoverMapTile(currentMaptile);
				}
			}
		}
		lastMapTile = currentMaptile;
	}
	
	/// <summary>
	/// World position is truncated to area tiles, then divided again into map tiles and offset by
	/// the area's world map anchor. For x 250 with a tile size of 32: area tile 7; with 4 area
	/// tiles per map tile this adds 1 to the anchor x.
	/// </summary>
	private Tile2 calculatePlayerCurrentMaptile()
	{
		if (currentArea == null || playerObject == null)
		{
			return null;
		}
		
		//local map tile
		Tile2 tile = new Tile2();
		// Casting to int truncates toward zero, so positions between -1 and 1 tile both give tile
		// 0.
		tile.x = (int) (playerObject.transform.position.x / CoreSystems.Constants.TILE_SIZE);
		tile.y = (int) (playerObject.transform.position.y / CoreSystems.Constants.TILE_SIZE);
		
		//global map tile
		Tile2 mapTile = new Tile2();
		mapTile.x = currentArea.worldMapAnchor.x + tile.x/CoreSystems.Constants.MAP__AREA_TILES_PER_MAP_TILE;
		mapTile.y = currentArea.worldMapAnchor.y + tile.y/CoreSystems.Constants.MAP__AREA_TILES_PER_MAP_TILE;
		
		return mapTile;
	}

	//Distance in x pixels from player for farnoises
	public float DistanceFromPlayer(Vector3 position)
	{
		// Measured from the position cached in Update, so it reflects the last frame's player
		// position.
		return (position - lastKnownPlayerPosition).magnitude;
	}
	
	/// <summary>
	/// Title and details shown by renderInfoBox while the world is paused.
	/// </summary>
	class InfoBox
	{
		public String Title;
		public String Details;
		public float counter;
	}

	
}
