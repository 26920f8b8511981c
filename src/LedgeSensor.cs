using UnityEngine;

/// <summary>
/// Has no behaviour; it only serves as a marker component.
/// </summary>
public class LedgeSensor : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

}
