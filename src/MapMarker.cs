/*
 * Shows markerObject only while the requireKey flag is set and the removeOnKey flag is not. The
 * state is evaluated once in Start and again whenever KeyChanged receives a key matching either of
 * the two keys, so removal wins when both flags are set.
 */
using UnityEngine;

public class MapMarker : MonoBehaviour {
	
	public string requireKey;
	public string removeOnKey; // keys supercede requires, so that an object can be both removed + required
	public GameObject markerObject;
	
	void Start () {
		
		GameObject.DontDestroyOnLoad(this.gameObject);
		
		updateState();
	}
		
	public void keyChanged(string key) {
		if(key == requireKey || key == removeOnKey) {
			updateState();
		}
	}
	
	private void updateState() {
		bool hasRequiredFlag 	= CoreSystems.GameDataUtil.getFlagState(requireKey);
		bool hasRemovalFlag 	= CoreSystems.GameDataUtil.getFlagState(removeOnKey);
		Debug.Log("Marker with key:"+removeOnKey+" eval: remkey:"+hasRemovalFlag+" reqKey:"+hasRequiredFlag);
		if(hasRequiredFlag && !hasRemovalFlag) {
			markerObject.SetActive(true);
		} else {
			markerObject.SetActive(false);
		}
	}
	

}
