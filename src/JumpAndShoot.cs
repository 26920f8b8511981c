/*
 * Turns a ShooterModule shot into a jump. The OnFireShot message sent by FireShot starts a jump in
 * the last aim direction unless one is running, and a second shot can fire near the top. Jump
 * input is held until the motor is grounded again.
 */
using UnityEngine;
using System.Collections;

public class JumpAndShoot : MonoBehaviour {

    CharacterMotor motor;
    ShooterModule shooter;
    CharacterAnimator animator;
    bool isBusy;

    public bool dontShoot;
    public bool fireAtTopOfJump;

	// Use this for initialization
	void Awake () {
		motor = gameObject.GetComponent<CharacterMotor>();
        shooter = gameObject.GetComponent<ShooterModule>();
        animator = gameObject.GetComponent<CharacterAnimator>();
	}
	
	public void OnFireShot ()
    {

        if (!isBusy) {
            StartCoroutine (Jump ());
        }

	}

    IEnumerator Jump ()
    {
        animator.PlayCustomClip("Attack", true);
        isBusy = true;
        motor.inputJump = true;
        motor.inputMoveDirection = new Vector3 (shooter.lastXDir, 0, 0);

        // The loop below ends as soon as IsGrounded is true, so three frames pass after the jump
        // input is set.
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        
        var highestY = -9999f;
        
        var triggerShot = false;
        
        while (!motor.IsGrounded ())
        {
                          

            if(fireAtTopOfJump && !triggerShot)
            {
                if (transform.position.y > highestY)
                {
                    highestY = transform.position.y;
                }else if (transform.position.y < highestY - 1 && !triggerShot)
                {
                   triggerShot = true;
                   shooter.TriggerShotExternal();
                    animator.PlayCustomClip("Attack", true);
                }
            }
            
            yield return new WaitForEndOfFrame ();
        } 

        motor.inputJump = false;
        motor.inputMoveDirection = new Vector3 (0, 0, 0);
        isBusy = false;
    }
}
