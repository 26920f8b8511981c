/*
 * On start it feeds turnDirection to the CharacterMotor as move input for a single frame and then
 * clears it, giving a one-frame nudge in that direction.
 */
using UnityEngine;
using System.Collections;

public class TurnLeft : MonoBehaviour {

    private CharacterMotor motor;

    public Vector3 turnDirection;

	// Use this for initialization
	void Start () {
        motor = GetComponent<CharacterMotor>();
        StartCoroutine(Turn());
	}

    IEnumerator Turn()
    {
        motor.inputMoveDirection = turnDirection;
        yield return new WaitForEndOfFrame();
        motor.inputMoveDirection = Vector3.zero;
    }
}
