/*
 * Hammer hit volume that forwards every trigger enter and stay to the weapon linked by
 * Creature.initAnimatedSprite.
 */
using UnityEngine;

public class HammerCollider : MonoBehaviour {

	public HammerWeaponComponent owner = null;
	
	// Use this for initialization
	void Start () {
		// The kinematic, gravity-free rigidbody lets trigger events fire while the collider moves
		// with the sprite.
		Rigidbody rigidBody = gameObject.AddComponent<Rigidbody>();
		rigidBody.isKinematic = true;
		rigidBody.useGravity = false;
	}

	void OnTriggerEnter(Collider other) {
		owner.OnHammerCollider(other);
	}

	void OnTriggerStay(Collider other) {
		owner.OnHammerCollider(other);
	}
}
