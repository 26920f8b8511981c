/*
 * Once at start, fits the camera viewport to the ratio targetAspectA:targetAspectB. A window
 * narrower than the target gets bars above and below, and a wider one gets bars at the sides.
 */
using UnityEngine;

public class CameraAspectController : MonoBehaviour {


	public float targetAspectA;
	public float targetAspectB; 

	
	// Use this for initialization
	void Start () {

		Camera cam = this.GetComponent<Camera>();
		
		float targetAspect = targetAspectA / targetAspectB;
		float windowAspect = (float)Screen.width / (float)Screen.height;
		float scaleheight = windowAspect / targetAspect;
		
	
		
		// Example: target 16:9 (about 1.78) on a 4:3 window (about 1.33) gives scaleheight 0.75,
		// so height 0.75 and y 0.125.
		if (scaleheight < 1.0f)  {  
			
			Rect rect = cam.rect;
			
			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			rect.y = (1.0f - scaleheight) / 2.0f;
			
			cam.rect = rect;
		}
		else // add pillarbox
		{
			float scalewidth = 1.0f / scaleheight;
			
			Rect rect = cam.rect;
			
			rect.width = scalewidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scalewidth) / 2.0f;
			rect.y = 0;
			
			cam.rect = rect;
		}
	}
}
