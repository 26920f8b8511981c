/*
 * Spawns the prefab at this object's position, offset by -5 in z, in an endless loop whose delay
 * follows the creature's health.
 */
using UnityEngine;
using System.Collections;

public class ParticleSpawner : MonoBehaviour {

    public GameObject prefab;
    public float startDuration;
    public float endDuration;
    private Creature creature;

    // Use this for initialization
    void Start ()
    {
        creature = GetComponent<Creature>();
        StartCoroutine(SpawnerLoop());
	}

    public IEnumerator SpawnerLoop()
    {
        while (true)
        {
            // Lerp by health fraction: full health gives endDuration and zero gives startDuration;
            // for example, 25 of 100 HP with 4 and 1 gives 3.25 seconds.
            float newDuration = Mathf.Lerp(startDuration, endDuration, (float)creature.currentHp / creature.MaxHp);
            yield return new WaitForSeconds(newDuration);
            Instantiate(prefab, transform.position + new Vector3(0, 0, -5), Quaternion.identity);

        }
    }
}
