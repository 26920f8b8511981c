/*
 * Component with no behaviour of its own; its public fields expose a GameWorld reference and
 * quick-spawn options (flag, scene, save slot, entrance index) for editing in the Unity inspector.
 */
using UnityEngine;

public class GlobalGameSetings : MonoBehaviour {
	
	public GameWorld gameWorld;
	
	public bool loadQuickspawnLocationOnStartup;
	public string quickSpawnScene;
	public SaveSlot quickSpawnUseSaveSlot;
	public bool goToMainMenuSceneAfterProcessing = true;
	
	public string divider = "--------------------------";
	public int quickSpawnEntranceIndex = 9999;
	
	
}
