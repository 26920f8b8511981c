/*
 * Axis-aligned rectangle stored as a corner Anchor plus a Size, with edges and midpoint computed
 * on each read.
 */
using UnityEngine;

public class CameraBounds {
	
	public Vector2 Size;
	
	public Vector3 Anchor;
	
	public Vector3 Midpoint {
		get {
			// Example: Anchor (10,20) and Size (4,6) give Midpoint (12,23,0); z is always 0
			// whatever Anchor.z is.
			return new Vector3(Anchor.x + Size.x/2, Anchor.y + Size.y/2, 0f);
		}
	}
	
	public float xMax {
		get { return Anchor.x + Size.x; }
	}
	
	public float xMin {
		get { return Anchor.x; }
	}
	
	public float yMax {
		get { return Anchor.y + Size.y; }
	}
	
	public float yMin {
		get { return Anchor.y; }
	}
	
	public string ToString() {
		return "[CameraBounds] Anchor:"+Anchor.ToString() + " Size:"+Size.ToString();
	}
}
