/*
 * A ghost character that vanishes once and for good. Its scene and tile give a flag, and a ghost
 * whose flag is already set is destroyed on load.
 */
using UnityEngine;


public class GhostNPC : Mechanic {
    public AudioClip vanishSound;
    public GameObject effectPrefab;
    public Trigger dialogTrigger;
    public bool wasTriggered = false;

    public string generateKey(string sceneName) {
        return sceneName + ".ghost." + Position2d();
    }

    void Start() {
        string flag = generateKey(CoreSystems.GameMaster.CurrentArea.SceneName);
        bool flagState = CoreSystems.GameDataUtil.getFlagState(flag);
        if (flagState) {
            Destroy(this.gameObject);
        }
    }

    public bool TriggerDissapearance() {

        // Vanishes only once, and only when no dialog trigger is attached. It sets and saves the
        // flag, plays the sound and effect, then destroys itself; the return value tells whether
        // it vanished.
        if (!this.wasTriggered && this.dialogTrigger == null) {
            wasTriggered = true;
            string flag = generateKey(CoreSystems.GameMaster.CurrentArea.SceneName);
            CoreSystems.GameMaster.FlagChanged(flag, true);
            CoreSystems.GameDataUtil.SaveGhost(flag);
            CoreSystems.SoundManager.PlaySoundEffect(vanishSound, transform.position);
            Instantiate(effectPrefab, transform.position + new Vector3(0, 0, -2), Quaternion.identity);
            Destroy(this.gameObject);
            return true;
        }
        return false;
    }
}
