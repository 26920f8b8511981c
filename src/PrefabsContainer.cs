/*
 * Looks up prefabs by GameObject name. Start indexes the inspector list into a dictionary and
 * registers this instance as CoreSystems.PrefabsContainer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabsContainer : MonoBehaviour {
	
	private Dictionary<string, GameObject> prefabsDicitonary;
	
	
	
	public List<GameObject> prefabs;
	
	void Start () {
		prefabsDicitonary = new Dictionary<string, GameObject>();
		foreach(GameObject pref in prefabs) {
			// Dictionary.Add throws on a duplicate name, which aborts Start before the
			// registration below.
			prefabsDicitonary.Add(pref.name, pref);
		}
		
		CoreSystems.PrefabsContainer = this;
	}
	
	public GameObject GetPrefab(string key) {
		// A missing name logs an error and returns null rather than throwing.
		if(!prefabsDicitonary.ContainsKey(key)) {
			Debug.LogError("Could not find prefab named:"+key);
			return null;
		}
		
		return prefabsDicitonary[key];
	}
	
	
	

}
