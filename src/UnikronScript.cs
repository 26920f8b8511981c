/*
 * Every frame, recalculates the bounds of this object's shared mesh and logs a message.
 */
using UnityEngine;

public class UnikronScript: MonoBehaviour {
	void Start(){
	}

	void Update(){
		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		filter.sharedMesh.RecalculateBounds();
		Debug.Log("hello");
	}
}
