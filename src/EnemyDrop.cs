/*
 * A pickup that the player collects by touch. Collection can come from its own trigger or from
 * Creature's touch handling, and triggerLock makes sure only the first one counts. A pickup nobody
 * collects destroys itself after lifetime seconds, and a lifetime of 0 removes it on its first
 * Update.
 */
using UnityEngine;

public class EnemyDrop : MonoBehaviour {
	public EnemyDropType type;
	public GameObject pickupEffect;
	public AudioClip pickupSfx;
	public float lifetime;
	private float timeCounter;
	public bool triggerLock = false;
	
	void OnTriggerEnter(Collider other) {
		Creature creature = other.gameObject.GetComponent<Creature>();
		if (creature != null) {
			if (creature.creatureFaction == Faction.PLAYER) {
				TriggerPickupEffect();
			}
		}
	}

	public void OnCollisionDelegator(Collider other) {
		OnTriggerEnter(other);
	}

	void Update() {
		timeCounter += Time.deltaTime;
		if (timeCounter >= lifetime) {
			Destroy(this.gameObject);
		}
	}

	public void TriggerPickupEffect() {
		if (triggerLock) { return; }
		triggerLock = true;

		CoreSystems.GameMaster.TakeEnemyDrop(type);

		if (pickupEffect) {
			Instantiate(pickupEffect, this.transform.position, Quaternion.identity);
		}

		if (pickupSfx != null) {
			CoreSystems.SoundManager.PlaySoundEffect(pickupSfx, this.transform.position);
		}

		Destroy(this.gameObject);
	}
}
