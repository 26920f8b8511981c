/*
 * Plain serializable data for a camera shake; only style gets an explicit default,
 * GradualDecrease.
 */
using UnityEngine;

[System.Serializable]
public class CameraShakeOnDestruct {

	public float duration;
	public float intensity;

	public ShakeStyle style = ShakeStyle.GradualDecrease;
	public int skipFrames;
	
	public CameraShakeOnDestruct() {}
}
