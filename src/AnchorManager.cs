/*
 * Each frame, places two sets of anchor objects on opposite sides along local z, based on the
 * CharacterAnimator's xDir. Their x and y stay unchanged.
 */
using UnityEngine;

public class AnchorManager : MonoBehaviour {

	private CharacterAnimator animator;
	public GameObject[] AnchorsPlus;
	public GameObject[] AnchorsMinus;
	public float offset = 0.50f;

	// Use this for initialization
	void Start () {
		animator = GetComponent<CharacterAnimator>();
	}
	
	// Update is called once per frame
	void Update () {
		foreach(GameObject obj in AnchorsPlus)
		{
			// With xDir 1 and offset 0.5, plus anchors sit at z 0.5 and minus anchors at z -0.5; a
			// negative xDir swaps the two sides.
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, animator.xDir * offset);
		}

		foreach(GameObject obj in AnchorsMinus)
		{
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, animator.xDir * -1 * offset);
		}
	}
}
