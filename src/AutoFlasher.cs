/*
 * Repeatedly triggers a white flash on the sibling SpriteFlasher, timing the interval with
 * realtimeSinceStartup, which ignores Time.timeScale.
 */
using System.Collections;
using UnityEngine;

public class AutoFlasher : MonoBehaviour
{
	public float flashSeconds;	
	private SpriteFlasher flasher;
	
	void Start()
	{
		flasher = GetComponent<SpriteFlasher>();
		StartCoroutine(FlashLoop());
	}
	
	IEnumerator FlashLoop ()
	{
		var last = Time.realtimeSinceStartup;
		var counter = 0f;
		while (true) {
			counter += Time.realtimeSinceStartup - last;
			last     = Time.realtimeSinceStartup;

			if (counter > flashSeconds) {
				// Each flash lasts half the interval, so flashSeconds 1 gives 0.5-second flashes.
				flasher.FlashWhite(flashSeconds*0.5f);
				counter = 0f;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
