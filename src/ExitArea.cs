/*
 * Turns its object into a 16-unit trigger cube that sends the player to another scene. When a
 * player creature enters and movement is not locked, each exit configuration of the current area
 * with the same index is tried. The first one reached while the area's load lock is clear sets the
 * lock and asks the game master for a black fade to the target scene and entrance.
 */
using UnityEngine;


[System.Serializable]
public class ExitArea : MonoBehaviour {
    public int ExitAreaIndex;


	BoxCollider boxCollider = null;
	public void Start () 
	{
		boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(16.0f,16.0f,16.0f);
		boxCollider.isTrigger = true;
	}

	public void OnTriggerEnter(Collider other) {
        if (CoreSystems.GameMaster.MoveLock) {
            return;
        }
        

		Creature creature = other.gameObject.GetComponent<Creature>();
		if(creature != null && creature.creatureFaction == Faction.PLAYER) {
            foreach (ExitAreaConfiguration exitAreaConfiguration in CoreSystems.GameMaster.CurrentArea.ExitPoints) {
                if (exitAreaConfiguration.ExitAreaIndex == this.ExitAreaIndex) {
                   if (!CoreSystems.GameMaster.CurrentArea.LoadLevelLock) {
                        
                        // Make sure that we're not going throw too long distance
                        var diff = transform.position - creature.gameObject.transform.position;  
                        // Entries are skipped when the player is more than 64 units from the
                        // trigger centre.
                        if (diff.magnitude > 64.0f) {
                            continue;
                        }
                        
                        // The lock is set before MoveToArea, so later matching entries or triggers
                        // only log. The next Area's Start clears it.
                        CoreSystems.GameMaster.CurrentArea.LoadLevelLock = true;
                        CoreSystems.GameMaster.MoveToArea(exitAreaConfiguration.TargetAreaScene,
                                                        exitAreaConfiguration.TargetEntranceIndex,false, FadeType.Black, null, null);
                    } else {
                        Debug.Log("LoadLevelLock = true");
                    }
                }                
            }
		}

	}
}
