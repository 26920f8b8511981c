/*
 * Pushes creatures that stay in this trigger: on each physics step, Direction times Power is added
 * to the creature's motor velocity.
 */
using UnityEngine;

public class ContinousForce : MonoBehaviour {
	public Vector3 Direction;
	public float Power;

	void Start () {
		// Normalised once so that Power alone sets the size of each push.
		Direction.Normalize ();
	}
	
	public void OnTriggerStay (Collider other) {
		Creature creature = other.gameObject.GetComponent <Creature>();
		if ( creature != null) {
			creature.Motor.SetVelocity(creature.Motor.movement.velocity + (Direction * Power));
		}
	}
}
