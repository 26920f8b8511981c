/*
 * Forwards trigger entries on this object to parent as an OnCollisionDelegator message carrying
 * the collider, and exposes parent's Creature, or null.
 */
using UnityEngine;

public class CollisionDelegator : MonoBehaviour {

	public GameObject parent;

    public Creature CreatureParent{
        get{
            if(parent !=null) {
                Creature creature = parent.GetComponent<Creature>();
                if(creature != null) {
                    return creature;
                }
            }
            return null;
        }
    }
	
	public void OnTriggerEnter (Collider other) {
		parent.SendMessage ("OnCollisionDelegator", other);
	}
}
