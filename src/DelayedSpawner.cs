/*
 * After delaySeconds, spawns Prefab at this object's position with no rotation, then destroys its
 * own object so it spawns only once.
 */
using System.Collections;
using UnityEngine;

public class DelayedSpawner : MonoBehaviour
{
	public GameObject Prefab;
	public float delaySeconds;
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(DelayedSpawn());
	}
	
	IEnumerator DelayedSpawn ()
	{
		yield return new WaitForSeconds(delaySeconds);
		Instantiate (Prefab, transform.position, Quaternion.identity);
		Destroy (gameObject);
	}
}
