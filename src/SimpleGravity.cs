/*
 * Applies the configured constant force to this object's Rigidbody on every physics step.
 */
using UnityEngine;

public class SimpleGravity : MonoBehaviour {

    public Vector3 force;
    private Rigidbody body;

	// Use this for initialization
	void Start () {
        body = gameObject.GetComponent<Rigidbody>();
	}
	
	void FixedUpdate ()
    {
        body.AddForce(force);
	}
}
