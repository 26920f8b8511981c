/*
 * A damped spring that pulls its object back to its start height. Each physics step, the velocity
 * changes by minus Spring times the offset and minus Damping times the velocity, and the object
 * moves by that velocity. FluidBody ripples disturb it by adding to verticalSpeed.
 */
using UnityEngine;


public class FluidPillar : MonoBehaviour {
	
	public float verticalSpeed = 0.0f;
	
	public Vector3 startPosition;
	
    public float bv;
    public float currentForce;
    
	public float Damping = 0.01f;
	public float Spring = 0.01f;
	
	public string sensors = "----------------";
	

	// Use this for initialization
	public void Start () {
		startPosition = gameObject.transform.position;
		verticalSpeed = 0.1f;
	}
	
	// FixedUpdate is used to avoid frame-flips
	public void FixedUpdate () {
        bv = verticalSpeed * Damping;
        currentForce = -((this.gameObject.transform.position.y - startPosition.y) * Spring) - bv;
		verticalSpeed += currentForce;
		
		this.gameObject.transform.position += new Vector3(0,verticalSpeed,0);
	}
}
