using UnityEngine;

public class Expire : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
		// Quits as soon as this object starts. This call is ignored inside the editor.
		Application.Quit();
    }
}
