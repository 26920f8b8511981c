using UnityEngine;

public class AutoDestruct : MonoBehaviour {

    private ParticleSystem particles;

	// Use this for initialization
	void Start () {
        particles = gameObject.GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // IsAlive also counts child particle systems, so everything must finish before the object
        // is destroyed.
        if(!particles.IsAlive())
        {
            Destroy(gameObject);
        }
	}
}
