/*
 * Passes each Creature touching this trigger to that creature's OnDamageArea, both on entry and on
 * every physics step it stays inside, so Creature decides how damage repeats.
 */
using UnityEngine;

public class DamageArea : MonoBehaviour
{
	
    public Creature parent;

	private void OnTriggerEnter (Collider other)
    { 
        var creature = other.gameObject.GetComponent<Creature>();
        
        if (creature != null)
        {
 
            Debug.Log ("DamageArea hit " + creature.gameObject.name);
            creature.OnDamageArea(this);
        }
	}
    
	
    private void OnTriggerStay (Collider other)
    { 
        var creature = other.gameObject.GetComponent<Creature>();
        
        if (creature != null)
        {
                Debug.Log ("DamageArea hit " + creature.gameObject.name);
            creature.OnDamageArea(this);
        }
    }
}
