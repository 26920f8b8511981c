using UnityEngine;

/// <summary>
/// Keeps the GameObject it is attached to alive across scene loads.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {
        DontDestroyOnLoad(gameObject);
	}
}
