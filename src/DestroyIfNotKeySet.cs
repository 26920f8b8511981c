/*
 * Reverse of the set-flag check: removes its game object at start when the named game-data flag is
 * not set, and logs it.
 */
using UnityEngine;

public class DestroyIfNotKeySet : MonoBehaviour
{
    public string key;

	// Use this for initialization
	void Start () {
        if (!CoreSystems.GameDataUtil.getFlagState(key))
        {
            Debug.Log("Flag " + key + " was not set, destroy this game object:" + gameObject.name);
            Destroy(gameObject);
        }
	}
}
