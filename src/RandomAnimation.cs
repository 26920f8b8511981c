/*
 * Starts the default animation clip at a random time so that instances don't play in lockstep.
 */
using UnityEngine;

public class RandomAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Animation anim = GetComponent<Animation>();
        
        anim[anim.clip.name].time = Random.Range(0, anim[anim.clip.name].length);

	}
}
