/*
 * Walks a Creature left and right through its CharacterMotor, turning at ledges and walls reported
 * by a LedgeSensorsModule that Start attaches to the animated sprite's object. Each turn sets idle
 * and starts StartMoveDelayed, which sends the new direction at once and resumes movement after
 * waitFrames. Update may also jump at random or face the player. Pattern flyers skip the motor and
 * move in FixedUpdate, and a paused Creature is not moved.
 */
using UnityEngine;
using System.Collections;

public class SimpleMovementModule : MonoBehaviour, ITurnable {
	
    CharacterMotor motor;
    Creature parent;
    CharacterAnimator animator;

    public bool enableYAxisMovement;
    public bool isPatternFlyer;
    
    public bool dontDrop = true;
    public bool turnOnWall = true;
    public bool idle;
    /// <summary>
    /// Frames every turn and changeControlDirection wait before movement resumes.
    /// </summary>
    private int waitFrames = 5;

    public Vector3 currentDirection = Vector3.zero;

    public float currentVelocity = 0;

    LedgeSensorsModule ledgeSensor;

    public bool jumpRandomly;
    public bool startIdle;
    public bool alwaysChasePlayer;

    /// <summary>
    /// Per-frame jump chance: rolls are 1..999, so 30 jumps on 1..29, 29 frames in 999.
    /// </summary>
    public int jumpFrequencyPartPerThousand = 30;

    public bool startRandomDirection = true;

    public int sensorsOffset;
    public int groundSensorOffsetY;

    public Animation[] animationsPlayOnJump;


    private Rigidbody body;
    

    /// <summary>
    /// Applies a new direction at once but leaves the body idle for waitFrames, like a turn.
    /// </summary>
    public void changeControlDirection (Vector3 dir)
    {
        currentDirection = dir;
        idle = true;
        StartCoroutine (StartMoveDelayed (waitFrames));
    }
  
    // Use this for initialization
    void Start ()
    {
        motor = GetComponent<CharacterMotor>();
        parent = GetComponent<Creature>();
        animator = GetComponent<CharacterAnimator>();

        
        if (startRandomDirection)
        {
            // Random.Range(1, 100) gives 1..99, so right is picked on 51..99, 49 times in 99.
            if (Random.Range (1, 100) > 50)
            {
                currentDirection.x = 1;
            } else
            {
                currentDirection.x = -1;
            }
            if (enableYAxisMovement)
            {
                if (Random.Range (1, 100) > 50)
                {
                    currentDirection.y = 1f;
                } else
                {
                    currentDirection.y = -1f;
                }
            }
        }

        getControlDirection (false);
        
        if (animator == null)
            Debug.LogWarning ("animator == null... " + gameObject.name);

        if (animator.animatedSprite == null)
            Debug.LogWarning ("animator.animatedSprite == null... " + gameObject.name);

        // The sensor is made here, so Update relies on Start having run.
        ledgeSensor = animator.animatedSprite.gameObject.AddComponent<LedgeSensorsModule>();
        ledgeSensor.init(gameObject.GetComponent<CharacterController>(), sensorsOffset, groundSensorOffsetY);
    }
    
    void TurnHorizontal ()
    {
        currentDirection.x *= -1;
    }
    
    // Update is called once per frame
    void Update ()
    {

        if (parent.Paused)
            return;

        if (motor != null)
        {
            // Turns only while grounded and moving. The idle set here skips the wall check below
            // in the same frame.
            if (dontDrop && motor.IsGrounded () && !idle && !ledgeSensor.ForwardHasGround)
            {
                TurnHorizontal ();
                idle = true;
                StartCoroutine (StartMoveDelayed (waitFrames));
            }
        
            if (!idle && turnOnWall && ledgeSensor.ForwardHasWall)
            {

                TurnHorizontal ();
                idle = true;
                StartCoroutine (StartMoveDelayed (waitFrames));
            }
            

            if (jumpRandomly)
            {

                // inputJump is rewritten every frame, so it is true only on frames whose roll
                // succeeds.
                var jumpRoll = Random.Range (1, 1000);

                if (jumpRoll < jumpFrequencyPartPerThousand)
            {

                  if (motor.IsGrounded() && animationsPlayOnJump != null && animationsPlayOnJump.Length > 0)
                  {
                    foreach (var anim in animationsPlayOnJump)
                    {
                        anim.Play();

                    }
                  }
                  
                    motor.inputJump = true;
                }else 
            {
                    motor.inputJump = false;
                }
            }
            
            if (alwaysChasePlayer && CoreSystems.GameMaster.PlayerObject != null)
            {
                // Only the sign of x is used, and an equal x keeps the direction. Running after
                // the turns, this can undo a ledge or wall turn from the same frame.
                var directionToPlayerX = (CoreSystems.GameMaster.PlayerObject.transform.position - transform.position).normalized.x;

                if (directionToPlayerX != 0)
                {
                    directionToPlayerX = directionToPlayerX > 0 ? 1 : -1;
                    if (currentDirection.x != directionToPlayerX)
                    {
                        currentDirection.x = directionToPlayerX;
                    }
                }
            }

            if (!idle)
            {
                move (false);
            }
        }
    }
    
    void FixedUpdate ()
    {
        if (parent.Paused)
            return;

        if (isPatternFlyer && !idle)
        {
            // Moves 50 units per second along currentDirection, capped at 1.5 per step: a 0.02 s
            // step moves 1, a 0.04 s step moves 1.5.
            transform.position += (currentDirection * Mathf.Min(50 * Time.fixedDeltaTime, 1.5f));
        }
    }
    
    /// <summary>
    /// Zero while idle unless overridden; y is dropped unless enableYAxisMovement.
    /// </summary>
    private Vector3 getControlDirection (bool overrideIdle)
    {
        if (idle && !overrideIdle)
        {
            return Vector3.zero;
        } else if (!enableYAxisMovement)
        {
            return new Vector3 (currentDirection.x, 0, 0);
        } else
        {
            return currentDirection;
        }
    }
    
    private void move (bool overrideIdle)
    {
        if (isPatternFlyer)
            return;

        motor.inputMoveDirection = getControlDirection (overrideIdle);
    }

    /// <summary>
    /// The first move runs inside the StartCoroutine call, so the motor gets the direction that
    /// frame. A second turn during the wait starts another coroutine, and whichever ends first
    /// clears idle.
    /// </summary>
    private IEnumerator StartMoveDelayed (int frames)
    {
        move (true);
        
        int count = 0;

        while (count < frames)
        {
            yield return new WaitForEndOfFrame ();
            count++;
        }
        
        idle = false;
    }
    
    public Vector3 GetCurrentDirection() {
        return currentDirection;
    }

    public Transform GetTransform()
    {
        return gameObject.transform;
    }
    
    public void SetCurrentDirection(Vector3 v) {
        currentDirection = v;
    }
    
    public void SetCurrentVelocity(float f) {
        currentVelocity = f;
    }

    /// <summary>
    /// Acts only when the Creature's listenToDestructOnTouch is set.
    /// </summary>
    public void DestructOnTouch ()
    {
        if (parent.listenToDestructOnTouch)
            parent.Kill (false);
    }
}
