/*
 * Drives the title menu through OnGUI, drawing one screen for the current MainMenuState and
 * switching screens by setting state inside button checks. Start picks the first screen from how
 * the last game ended, or goes straight to loading for a quick spawn. The Play screen lists three
 * save slots loaded by reloadSaves. A CLEAR press stores the chosen slot, data and stats in the
 * selected fields that the confirmation screen reads. Every game start goes through CoreSystems
 * and leaves the menu in the Loading state.
 */
using UnityEngine;

public class MainMenu : UIComponent
{
	public Texture logotype;
	public MainMenuState state;
	public AudioClip menuBlip, playBlip;

	public bool enableGameTime;

	public bool enableMusic = true;
	public bool enableSound = true;

	/// <summary>
	/// Save data and computed stats per slot; these are filled by reloadSaves and must be loaded
	/// before RenderPlay reads them.
	/// </summary>
	private GameData slotA;
	private GameStats statsA;
	private GameData slotB;
	private GameStats statsB;
	private GameData slotC;
	private GameStats statsC;
	/// <summary>
	/// Slot picked by a CLEAR or new-game PLAY press, read later by the clear-confirmation and
	/// new-game screens.
	/// </summary>
	private SaveSlot selectedSaveSlot;
	private GameData selectedData;
	private GameStats selectedStats;
	
	public GameObject backgroundObject;
	public GameObject cameraObject;

	public GameObject CreditsRollPrefab;
	/// <summary>
	/// Live credits instance; while it is null, the next credits pass sets up the roll.
	/// </summary>
	private GameObject creditsRollObject;

	private bool displayGameTime;
	
	/// <summary>
	/// New-game options; RenderStartNewGame resets them on every pass before PLAY reads them.
	/// </summary>
	private bool hardcore;
	private int  selectedCharacter;

	
	void Start()
	{		
		// The default is the main screen, then a game-over or win return overrides it. Quick spawn
		// is checked last, so it wins over both.
		state = MainMenuState.Main;
		
		if (CoreSystems.CurrentGameInfo.state == ReturnToMenuState.GameOver) {
			state = MainMenuState.GameOver;
		} else if (CoreSystems.CurrentGameInfo.state == ReturnToMenuState.WinGame) {
			state = MainMenuState.WinGame;
		}
		
		if (CoreSystems.GlobalGameSetings.loadQuickspawnLocationOnStartup) {
			state = MainMenuState.Loading;
			CoreSystems.startGame(CoreSystems.GlobalGameSetings.quickSpawnUseSaveSlot);
		}
	}
	
	private void reloadSaves()
	{
		// Clears the shared GameDataUtil data, then loads each of the three slots and computes its
		// stats. It runs on entering Play and after a slot is cleared, so the listing matches
		// storage.
		CoreSystems.GameDataUtil.clearData();
		slotA  = PersistenceManager.LoadGameData(SaveSlot.A);
		statsA = GameDataUtil.calculateGameStats(slotA);
		slotB  = PersistenceManager.LoadGameData(SaveSlot.B);
		statsB = GameDataUtil.calculateGameStats(slotB);
		slotC  = PersistenceManager.LoadGameData(SaveSlot.C);
		statsC = GameDataUtil.calculateGameStats(slotC);
	}

	private void triggerButtonSound()
	{
		CoreSystems.SoundManager.PlaySoundEffect(menuBlip, Vector3.zero);
	}
	
	private void triggerPlaySound()
	{
		CoreSystems.SoundManager.PlaySoundEffect(playBlip, Vector3.zero);
	}
	
	void OnGUI () {		
		// OnGUI can run several times per frame for layout and repaint events, so each Render
		// method must build the same layout every pass and act only inside button checks.
		switch (state) {			
		case MainMenuState.Main:
			RenderMain();
			break;
		case MainMenuState.Options:
			RenderOptions();
			break;
		case MainMenuState.Play:
			RenderPlay();
			break;
		case MainMenuState.ClearSaveslot:
			RenderClearSaveSlot();
			break;
		case MainMenuState.Loading:
			RenderLoading();
			break;
		case MainMenuState.GameOver:
			RenderGameOver();
			break;
		case MainMenuState.WinGame:
			RenderWinGame();
			break;
		case MainMenuState.StartNewGame:
			RenderStartNewGame();
			break;
		case MainMenuState.CreditsRoll:
			RenderCreditsRoll();
			break;
		case MainMenuState.About:
			RenderAbout();
			break;
		}
	}

	private void RenderCreditsRoll()
	{
		// Setup runs once per visit: it hides the background, switches to end-game music and
		// spawns the roll. The null check stops later passes from spawning another.
		if (creditsRollObject == null) {
			backgroundObject.SetActive(false);
			CoreSystems.SoundManager.PlayAreaMusic(MusicTrackKey.endgame);
			creditsRollObject = (GameObject) Instantiate(CreditsRollPrefab);
		}
			
		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
		GUILayout.BeginHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();
		
		GUILayout.FlexibleSpace();
		
		if (GUILayout.Button("Skip", CoreSystems.GuiSkin.button))
		{
			// Skip undoes the credits setup: title music, no roll object, background shown again.
			state = MainMenuState.Main;
			CoreSystems.SoundManager.PlayAreaMusic(MusicTrackKey.titlescreen);
			Destroy(creditsRollObject);
			triggerButtonSound();
			backgroundObject.SetActive(true);
		}
		
		GUILayout.EndVertical();
		
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	private void RenderLoading()
	{
		BeginCenterArea(0);
		GUILayout.Label("Loading ...", CoreSystems.GuiSkin.label);
		EndCenterArea();
	}
	
	private void RenderMain()
	{
		// Restarts the title music only when nothing is playing or music outside the title theme is
		// playing, so the track is not restarted on every GUI pass.
		if (!CoreSystems.SoundManager.IsPlayingMusic || CoreSystems.SoundManager.currentMusicTheme == null || CoreSystems.SoundManager.currentMusicTheme.key != MusicTrackKey.titlescreen.ToString()) {
			CoreSystems.SoundManager.PlayAreaMusic(MusicTrackKey.titlescreen);
		}

		// The top half of the screen holds the centred logo. The buttons go in a centre area
		// shifted down by 100.
		GUILayout.BeginArea (new Rect(0f, 0f, Screen.width, Screen.height/2));
		GUILayout.BeginHorizontal();
		
		GUILayout.FlexibleSpace();

		GUILayout.BeginVertical();

		GUILayout.FlexibleSpace();

		GUILayout.Box(logotype, CoreSystems.GuiSkin.GetStyle("Logo"));

		GUILayout.FlexibleSpace();
		
		GUILayout.EndVertical();

		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		GUILayout.EndArea();


		
		BeginCenterArea(100);
		if (GUILayout.Button("PLAY", CoreSystems.GuiSkin.button))
		{
			Debug.Log("PLAY");
			triggerButtonSound();
			// Loads the slots before switching, so the fields RenderPlay reads are filled.
			reloadSaves();
			state = MainMenuState.Play;
		}
		if (GUILayout.Button("OPTIONS", CoreSystems.GuiSkin.button))
		{
			Debug.Log("OPTIONS");
			triggerButtonSound();
			state = MainMenuState.Options;
		}
		if (GUILayout.Button("ABOUT", CoreSystems.GuiSkin.button))
		{
			Debug.Log("ABOUT");
			triggerButtonSound();
			state = MainMenuState.About;
		}
		GUILayout.Space(defaultSpace);
		if (GUILayout.Button("EXIT", CoreSystems.GuiSkin.button))
		{
			Debug.Log("EXIT");
			triggerButtonSound();
			// Application.Quit has no effect when running inside the Unity editor.
			Application.Quit();
		}
		EndCenterArea();
	}

	private void RenderAbout()
	{
		// Static credits with link buttons; each link opens in the system browser through
		// Application.OpenURL.
		BeginCenterArea(0);

		GUILayout.Label("A Game by: Jane Doe", CoreSystems.GuiSkin.label);
		GUILayout.Label("Twitter: @janedoe", CoreSystems.GuiSkin.textField);
		GUILayout.Label("Email: contact@gamestudio.example", CoreSystems.GuiSkin.textField);

		GUILayout.Space(defaultSpace);

		GUILayout.Label("Official Homepage:", CoreSystems.GuiSkin.label);
		if (GUILayout.Button("www.gamestudio.example", CoreSystems.GuiSkin.button))
		{
			Application.OpenURL("http://www.gamestudio.example/");
		}

		GUILayout.Space(defaultSpace);

		GUILayout.Label("Full devblog:", CoreSystems.GuiSkin.label);
		if (GUILayout.Button("janedoe-devblog.example", CoreSystems.GuiSkin.button))
		{
			Application.OpenURL("http://janedoe-devblog.example/");
		}

		GUILayout.Space(defaultSpace);

		GUILayout.Label("Also check out:", CoreSystems.GuiSkin.label);
		if (GUILayout.Button("www.othergame.example", CoreSystems.GuiSkin.button))
		{
			Application.OpenURL("http://www.othergame.example/");
		}

		GUILayout.Space(defaultSpace);
		if (GUILayout.Button("BACK", CoreSystems.GuiSkin.button))
		{
			Debug.Log("BACK");
			triggerButtonSound();
			state = MainMenuState.Main;
		}

		EndCenterArea();
	}
	
	private void RenderOptions()
	{
		BeginCenterArea(0);		
		
		// Each toggle writes straight back to SoundManager on every pass, so a change applies at
		// once. The label shows the current value.
		CoreSystems.SoundManager.EnableMusic = GUILayout.Toggle(CoreSystems.SoundManager.EnableMusic, CoreSystems.SoundManager.EnableMusic ? "Music - Enabled" : "Music - Disabled", CoreSystems.GuiSkin.toggle);
		CoreSystems.SoundManager.enableSound = GUILayout.Toggle(CoreSystems.SoundManager.enableSound, CoreSystems.SoundManager.enableSound ? "SFX - Enabled" : "SFX - Disabled", CoreSystems.GuiSkin.toggle);
		
		GUILayout.Space(defaultSpace);
		if (GUILayout.Button("BACK", CoreSystems.GuiSkin.button))
		{
			Debug.Log("BACK");
			triggerButtonSound();
			state = MainMenuState.Main;
		}
		EndCenterArea();
	}
	
	private void RenderGameOver()
	{
		BeginCenterArea(0);
		GUILayout.Label("Game Over", CoreSystems.GuiSkin.label);
		
		GUILayout.Space(defaultSpace);

		// A hardcore game shows only final stats. Otherwise RESUME is offered, and because the
		// flag is tested first, the button is not even drawn when the last game was never saved.
		if (CoreSystems.CurrentGameInfo.lastGameWasHardcoreGame) {
			GUILayout.Label("Hardcore Mode - Stats:", CoreSystems.GuiSkin.label);
			RenderGameStats(CoreSystems.CurrentGameInfo.lastGameStats.CompletionPercentage, CoreSystems.CurrentGameInfo.lastGameStats.MapExplorationPercentage, CoreSystems.CurrentGameInfo.lastGameStats.PowerupsPercentage, CoreSystems.CurrentGameInfo.lastGameTime);
		} else {
			if (!CoreSystems.CurrentGameInfo.lastGameNeverSaved && GUILayout.Button("RESUME", CoreSystems.GuiSkin.button))
			{
				Debug.Log("RESUME");
				triggerButtonSound();
				state = MainMenuState.Loading;
				CoreSystems.startGame(CoreSystems.CurrentGameInfo.lastPlayedSlot);
			}
		}

		// EXIT here goes back to the main menu; it does not quit.
		if (GUILayout.Button("EXIT", CoreSystems.GuiSkin.button))
		{
			Debug.Log("EXIT");
			triggerButtonSound();
			state = MainMenuState.Main;
		}
		
		EndCenterArea();
	}
	
	private void RenderWinGame()
	{
		BeginCenterArea(0);
		GUILayout.Label("You made it!", CoreSystems.GuiSkin.label);
		
		GUILayout.Space(defaultSpace);

		// Unlike the game-over screen, which reads lastGameStats, this reads the live stats and
		// elapsed time of the finished run.
		RenderGameStats(CoreSystems.GameDataUtil.gameStats.CompletionPercentage,
		                CoreSystems.GameDataUtil.gameStats.MapExplorationPercentage,
		                CoreSystems.GameDataUtil.gameStats.PowerupsPercentage,
		                CoreSystems.GameData.elapsedGameTime);
		                
		GUILayout.Space(defaultSpace);

		if (GUILayout.Button("NEXT", CoreSystems.GuiSkin.button))
		{
			Debug.Log("NEXT");
			
			// The first win unlocks both modes and marks settings dirty; the check avoids touching
			// isDirty on later wins.
			if (!CoreSystems.GameSettings.isHardCoreModeUnlocked) {
				CoreSystems.GameSettings.isHardCoreModeUnlocked = true;
				CoreSystems.GameSettings.isSpeedRunModeUnlocked = true;
				CoreSystems.GameSettings.isDirty = true;
			}
			triggerButtonSound();
			state = MainMenuState.CreditsRoll;
		}
		
		EndCenterArea();
	}
	
	/// <summary>
	/// Takes fractions and prints them as percentages with two decimals, so 0.4567 shows as 45.67
	/// %. items is the fourth argument but is printed second.
	/// </summary>
	private void RenderGameStats(float CompletionPercentage, float mapCoverage, float items, float elapsedTime)
	{
		GUILayout.Label("Total Completion\t:  " + string.Format("{0:0.00}", CompletionPercentage*100f) + " %", CoreSystems.GuiSkin.label);
		GUILayout.Label(" - Items\t\t\t:  " + string.Format("{0:0.00}", items*100f) + " %", CoreSystems.GuiSkin.textField);
		GUILayout.Label(" - Map Exploration\t:  " + string.Format("{0:0.00}", mapCoverage*100f) + " %", CoreSystems.GuiSkin.textField);
		GUILayout.Label("Time      \t\t\t:  " + CoreSystems.formatSeconds(elapsedTime), CoreSystems.GuiSkin.label);
	}
	
	private void RenderPlay()
	{
		int boxWidth  = 500;
		int boxHeight = 600;
		
		// A fixed 500 by 600 box is centred on the screen; on 1920x1080 it starts at x 710, y 240.
		GUILayout.BeginArea(new Rect(Screen.width/2 - boxWidth/2, Screen.height/2 - boxHeight/2, boxWidth, boxHeight));
		
		RenderSaveSlot(SaveSlot.A, statsA, slotA, true);
		GUILayout.Space(defaultSpace*3);
		RenderSaveSlot(SaveSlot.B, statsB, slotB, true);
		GUILayout.Space(defaultSpace*3);
		RenderSaveSlot(SaveSlot.C, statsC, slotC, true);
		
		GUILayout.Space(defaultSpace);
		
		if (GUILayout.Button("BACK", CoreSystems.GuiSkin.button))
		{
			Debug.Log("BACK");
			triggerButtonSound();
			state = MainMenuState.Main;
		}
		
		GUILayout.EndArea();
	}
	
	private void RenderStartNewGame()
	{
		int boxWidth  = 800;
		int boxHeight = 600;
		
		
		
		GUILayout.BeginArea(new Rect(Screen.width/2 - boxWidth/2, Screen.height/2 - boxHeight/2, boxWidth, boxHeight));
		
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();

		GUILayout.Label("Game Options", CoreSystems.GuiSkin.label);
		
		GUILayout.Space(defaultSpace);
		
		// Because these are reset on every pass, a game started here always has hardcore off, the
		// game time hidden and character index 0.
		hardcore = false;
		displayGameTime = false;
		selectedCharacter = 0;
		
		GUILayout.Space(defaultSpace);
		
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("BACK", CoreSystems.GuiSkin.button))
		{
			Debug.Log("BACK");
			state = MainMenuState.Play;
			triggerButtonSound();
		}
			
		GUILayout.FlexibleSpace();
		
		if (GUILayout.Button("PLAY", CoreSystems.GuiSkin.button))
		{
			// Hides the background and sets Loading before the start call, matching the save-slot
			// PLAY path.
			backgroundObject.SetActive(false);
			Debug.Log("PLAY " + name);
			triggerPlaySound();
			state = MainMenuState.Loading;
			CoreSystems.startNewGame(selectedSaveSlot, hardcore, displayGameTime,  CoreSystems.PlayableCharacters[selectedCharacter].character, CharacterSuit.Normal);
		}
		
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	private void RenderClearSaveSlot()
	{
		int boxWidth  = 500;
		int boxHeight = 600;
		
		GUILayout.BeginArea(new Rect(Screen.width/2 - boxWidth/2, Screen.height/2 - boxHeight/2, boxWidth, boxHeight));
		
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.Label("Clear Game " + selectedSaveSlot.ToString() + " ?", CoreSystems.GuiSkin.label);
		
		GUILayout.Space(defaultSpace);        

		// Passing false draws the summary without slot buttons, so only CANCEL and CONFIRM can
		// act.
		RenderSaveSlot(selectedSaveSlot, selectedStats, selectedData, false);
		
		GUILayout.Space(defaultSpace);
		
		GUILayout.BeginHorizontal();
		
		if (GUILayout.Button("CANCEL", CoreSystems.GuiSkin.button))
		{
			Debug.Log("BACK " + selectedSaveSlot.ToString());
			triggerButtonSound();
			state = MainMenuState.Play;
		}
		
		GUILayout.FlexibleSpace();
		
		if (GUILayout.Button("CONFIRM", CoreSystems.GuiSkin.button))
		{
			Debug.Log("CLEAR " + selectedSaveSlot.ToString());
			triggerButtonSound();
			// Deletes the stored slot first. reloadSaves then rereads all three slots, so the Play
			// screen shows the cleared state.
			PersistenceManager.ClearGameData(selectedSaveSlot);
			reloadSaves();
			state = MainMenuState.Play;
		}
		
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical ();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Draws a slot title, then either a New Game label or its completion and time. With
	/// includeButtons set, it adds CLEAR for saved slots and PLAY for slots not yet completed.
	/// </summary>
	protected void RenderSaveSlot(SaveSlot slot, GameStats stats, GameData save, bool includeButtons)
	{
		string status = string.Empty;
		if (save.GameCompleted) {
			status = " Completed!";
		}

		GUILayout.Label("Game " + slot.ToString() + status, CoreSystems.GuiSkin.label);
		
		if (save.NewGame) {
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("New Game", CoreSystems.GuiSkin.label);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		} else {
			GUILayout.Space(defaultSpace/2);
			GUILayout.Label("Completion:  " + string.Format("{0:0.00}", stats.CompletionPercentage*100f) + " %", CoreSystems.GuiSkin.textField);
			GUILayout.Label("Time      :  " + CoreSystems.formatSeconds(save.elapsedGameTime), CoreSystems.GuiSkin.textField);
			GUILayout.Space(defaultSpace/2);
		}
		
		if (includeButtons) {
			GUILayout.BeginHorizontal();
			if (!save.NewGame) {
				// CLEAR deletes nothing here; it records the slot and opens the confirmation
				// screen.
				if (GUILayout.Button("CLEAR", CoreSystems.GuiSkin.button))
				{
					Debug.Log("CLEAR " + slot.ToString());
					triggerButtonSound();
					selectedData = save;
					selectedStats = stats;
					selectedSaveSlot = slot;
					state = MainMenuState.ClearSaveslot;
				}
			}
			
			GUILayout.FlexibleSpace();
			

			if (!save.GameCompleted) {
				if (GUILayout.Button("PLAY", CoreSystems.GuiSkin.button))
				{
					Debug.Log("PLAY " + name);
					triggerPlaySound();
					backgroundObject.SetActive(false);
					
					// An empty slot starts a new game at once, with hardcore off, the game time
					// hidden and the first playable character. An existing save is resumed by
					// slot.
					if (save.NewGame) {
						selectedData = save;
						selectedStats = stats;
						selectedSaveSlot = slot;
						state = MainMenuState.Loading;
						CoreSystems.startNewGame(selectedSaveSlot, false, false, CoreSystems.PlayableCharacters[0].character, CharacterSuit.Normal);
						
					} else {
						state = MainMenuState.Loading;
						CoreSystems.startGame(slot);
					}
				}
			}
			GUILayout.EndHorizontal();
		}
	}
}
