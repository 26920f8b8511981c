/*
 * On start, shakes the player camera from this object's position, if a player camera exists.
 */
using UnityEngine;

public class ShakeOnStart : MonoBehaviour
{
	public CameraShakeOnDestruct shake;
	
	void Start()
	{
		if(CoreSystems.PlayerCamera != null) {
			CoreSystems.PlayerCamera.ShakeCamera(shake, transform.position);
		}
	}
}
