using UnityEngine;

public class AutoDestruct : MonoBehaviour {

    private ParticleSystem p;

	// Use this for initialization
	void Start () {
        p = gameObject.GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // IsAlive also counts child particle systems, so everything must finish before the object
        // is destroyed.
        if(!p.IsAlive())
        {
            Destroy(gameObject);
        }
	}
}
