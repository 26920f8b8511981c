/*
 * Removes its game object at start when the named game-data flag is set, logging the removal;
 * otherwise it does nothing.
 */
using UnityEngine;

public class DestroyIfKeySet : MonoBehaviour {
    public string key;

	// Use this for initialization
	void Start () {
        if (CoreSystems.GameDataUtil.getFlagState(key))
        {
            Debug.Log("Flag " + key + " was set, destroy this game object:" + gameObject.name);
            Destroy(gameObject);
        }
    }
}
