/*
 * Bounces creatures entering its trigger sphere. The normal runs from the centre to the creature
 * in the XY plane, the incoming direction is mirrored about it, and the new velocity keeps the
 * incoming speed along that mirrored direction, then adds Power along the normal. For example,
 * speed 10 and Power 5 give mirroredDir * 10 + normal * 5.
 */
using UnityEngine;

[RequireComponent( typeof( SphereCollider ) )]

public class RadialBouncer : Bouncer
{

	private SphereCollider collider;

	void Start()
	{
		collider = gameObject.GetComponent< SphereCollider >();
		// Forced to a trigger so creatures pass into it and get OnTriggerEnter rather than a
		// physical collision.
		collider.isTrigger = true;
	}

	void OnTriggerEnter( Collider other )
	{
		Creature creature = other.gameObject.GetComponent<Creature>();
		if(creature != null)
		{
			Vector3 normal = creature.gameObject.transform.position - gameObject.transform.position;
			normal.z = 0;
			normal.Normalize();
	
			
			lastNormal = normal;
			float magnitude = creature.Motor.movement.velocity.magnitude;
			
			lastIncoming = creature.Motor.movement.velocity.normalized;
			Vector3 direction = MirrorBouncer.calculateCollision(lastIncoming, normal, .1f);
			direction.z = 0;
			lastDirection = direction;

			if (animation != null)
			{
				animation.Play();
			}

			if (effectPrefab != null)
			{
				Instantiate(effectPrefab, transform.position + new Vector3(0, 0, -2), Quaternion.identity);
			}
			
			if (bounceSound != null)
			{
				CoreSystems.SoundManager.PlaySoundEffect(bounceSound, transform.position);
			}

			Vector3 newVelocity = direction * magnitude * 1f + lastNormal * Power * 1f;
			newVelocity.z = 0; // direction is calculated in 3D space
			creature.Motor.SetVelocity(newVelocity);
			creature.Motor.LockJumpBreak();
			
		}
	}
	
}
