/*
 * Plain holder for a position and four extent points; ToString prints only position, zero and max,
 * and getMidPointDelta returns Vector3.zero without reading any field.
 */
using UnityEngine;

public class CameraWorldViewport {
	
	public Vector3 position;
	
	public Vector3 zero;
	public Vector3 hMax;
	public Vector3 vMax;
	public Vector3 max;
		
	public Vector3 getMidPointDelta() {
		return Vector3.zero;
	}
	
	public string ToString() {
		return "[CameraWorldViewport] Position:"+position.ToString()+" Zero:"+zero.ToString()+" Max:"+max.ToString();
	}
	
}
