/*
 * Scrolls the object up at scrollSpeed per second until its y passes stopAtY, after first
 * resetting timeScale to 1.
 */
using UnityEngine;

public class CreditsRoll : MonoBehaviour
{

	public float scrollSpeed;
	public float stopAtY;
	public string loadScene;

	void Start ()
	{
		Time.timeScale = 1f;
	}
	void Update ()
	{
		if (transform.position.y > stopAtY) {
			return;
		}
		transform.position += new Vector3 (0, scrollSpeed * Time.deltaTime, 0);
	}

}
