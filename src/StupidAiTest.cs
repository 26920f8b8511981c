/*
 * Walks a CharacterMotor back and forth. It reverses when the motor's velocity drops to nearly
 * zero and jumps at random.
 */
using UnityEngine;

public class StupidAiTest : MonoBehaviour {

    private CharacterMotor motor;
    private Creature creature;
    private bool goingRight = true;

    private bool turnLock = false;

	// Use this for initialization
	void Start () {
        motor = GetComponent<CharacterMotor>();
        creature = GetComponent<Creature>();
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 direction = new Vector3(1, 0, 0);
        if (!goingRight)
            direction = new Vector3(-1, 0, 0);

        if (motor != null)
        {
            if (motor.movement.velocity.magnitude < 0.000001f
                && !turnLock)
            {
                goingRight = !goingRight;
                // turnLock stops it flipping again every frame while it stands still, and it
                // clears only once speed exceeds 0.1.
                turnLock = true;
            }
            if (turnLock)
            {
                if (motor.movement.velocity.magnitude > 0.1f)
                {
                    turnLock = false;
                }
            }
            // The integer Random.Range excludes its max, so values run from 1 to 399 and only 1
            // and 2 pass: about a 0.5% jump chance per frame.
            if (Random.Range(1, 400) < 3)
            {
                motor.inputJump = true;
            }
                
            else
                motor.inputJump = false;
                
            motor.inputMoveDirection = direction;
        }
	}
}
