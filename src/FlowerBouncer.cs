/*
 * Drives a flower that watches nearby creatures, swallows one that comes close and shoots it out
 * in a fixed direction. Two OccupationSensors feed it: the follow sensor supplies a target that
 * Update turns the head toward, and the devour sensor starts the RunSequence coroutine. The busy
 * flag stays set for the whole sequence. It blocks a second sequence and stops Update from
 * steering the head, so the coroutine alone controls HeadBase until it clears the flag.
 */
using System;
using UnityEngine;
using System.Collections;


public class FlowerBouncer : Bouncer {
    /// <summary>
    /// Launch angle in degrees, measured from straight up; Start normalises it into the range 0 to
    /// 360.
    /// </summary>
    public float Angle;
    Vector3 angleDirection;
    Vector3 currentDirection;
    Vector3 wantedDirection;

    public AnimationClip IdleHeadBobbing;
    public AnimationClip DevourAnim;
    public AnimationClip ShakingAnim;
    public AnimationClip ShotAnim;

    public GameObject HeadBase;
    public GameObject Head;
    public GameObject Forward; 
    public GameObject DissappearEffect;
    public GameObject ShotEffect;
    public GameObject TrailEffect;

    public AudioClip DevourSfx;
    public AudioClip ShakeSfx;
    public AudioClip ShotSfx;

    public GameObject HeadOpenSprite;
    public GameObject HeadClosedSprite;

    public SphereCollider solidCollider;

    public OccupationSensor FollowRadius;
    public OccupationSensor DevourRadius;

    Creature followTarget;
    /// <summary>
    /// True while RunSequence runs; no head tracking and no new swallow happen during that time.
    /// </summary>
    bool busy = false;
    
    void Start() {
        FollowRadius.OnNewOccupant += HandleFollowRadiusOnNewOccupant;
        DevourRadius.OnNewOccupant += HandleDevourRadiusOnNewOccupant;

        HeadClosedSprite.SetActiveRecursively(false);

        // Negative angles are raised by whole turns, so -450 becomes -90 and then 270.
        while (Angle < 0) {
            Angle = Angle + 360;
        }
        Angle = Angle % 360;
        // Adds 90 so that Angle 0 points up: Angle 0 gives (0,1,0) and Angle 90 gives (-1,0,0).
        angleDirection = new Vector3(Mathf.Cos((Angle + 90) * Mathf.Deg2Rad), Mathf.Sin((Angle + 90) * Mathf.Deg2Rad), 0);
    }

    void HandleDevourRadiusOnNewOccupant(Creature creature) {
        // A creature arriving while busy is dropped; the sensor raises this event only on entry,
        // so the creature must leave and re-enter to be swallowed.
        if (!busy) {
            StartCoroutine(RunSequence(creature));
        }
    }

    void HandleFollowRadiusOnNewOccupant(Creature creature) {
        // Keeps the first creature seen; later arrivals are ignored until the current target is
        // cleared.
        if (followTarget == null) {
            followTarget = creature;
        }
    }

    void Update() {
        // Used only for the red gizmo line.
        currentDirection = Forward.transform.position - Head.transform.position;
        currentDirection.Normalize();

        if (!busy) {
            Vector3 rotation = HeadBase.transform.eulerAngles;
            if (followTarget == null) {
                // With no target the head eases back toward z 0, covering 5% of the remaining
                // angle each frame.
                rotation.z = Mathf.LerpAngle(rotation.z, 0, 0.05f);
                HeadBase.transform.eulerAngles = rotation;
            }
            else if (FollowRadius.Occupants.Contains(followTarget)) {
                wantedDirection = followTarget.transform.position - HeadBase.transform.position;
                wantedDirection.Normalize();
                // Vector3.Angle is unsigned, so a target to the right gets a negative z angle:
                // straight right gives -90 and straight left gives 90.
                float wantedAngle = Vector3.Angle(Vector3.up, wantedDirection);
                if (wantedDirection.x > 0) {
                    wantedAngle = wantedAngle * -1;
                }
                rotation.z = Mathf.LerpAngle(rotation.z, wantedAngle, 0.1f);
                HeadBase.transform.eulerAngles = rotation;

            }
            else {
                // The target has left the follow sensor, so the next Update eases the head back
                // toward 0.
                followTarget = null;
            }

        }
    }

    IEnumerator RunSequence(Creature creature) {
        Debug.Log("Flowerbouncer RunSequence ");
        this.busy = true;
        // Holds the creature in place and makes it unhittable, then invisible, while it is inside
        // the head.
        creature.Motor.LockJumpBreak();
        creature.Paused = true;
        creature.SetInvincibleExternal();
        Debug.Log("step 2");
        creature.transform.position = Head.transform.position;
        Head.animation.Play(DevourAnim.name);
        this.HeadClosedSprite.SetActiveRecursively(true);
        this.HeadOpenSprite.SetActiveRecursively(false);
        creature.SetVisible(false);
        this.animation.Stop();
        CoreSystems.SoundManager.PlaySoundEffect(DevourSfx, transform.position);
        if (DissappearEffect != null) {
            // The effect spawns 16 units out along the launch direction and is pulled to z -1.
            GameObject g = (GameObject)Instantiate(DissappearEffect, Head.transform.position + 16 * angleDirection, Head.transform.rotation);
            g.transform.position = new Vector3(g.transform.position.x, g.transform.position.y, -1);
            
        }

        Debug.Log("step 3 / 4");
        float startAngle = HeadBase.transform.eulerAngles.z;
        Vector3 startPosition = HeadBase.transform.localPosition;
        float counter = 0;
        bool startShakeAnimFlag = false;
        bool startAnimFlag = false;
        while (counter < 1) {            
            // Grows by 0.7 per second, so this phase lasts about 1.43 s; the head rises to local
            // (0,25,0) and turns from its current angle to Angle, carrying the creature with it.
            counter += 0.7f * Time.deltaTime;
            HeadBase.transform.localPosition = Vector3.Lerp(startPosition, new Vector3(0, 25, 0), counter);
            creature.transform.position = Head.transform.position;

            HeadBase.transform.eulerAngles = new Vector3(Head.transform.eulerAngles.x, Head.transform.eulerAngles.y, Mathf.LerpAngle(startAngle, this.Angle, counter));

            // The shake starts at 25% of the phase, and the shot animation and shake sound start
            // at 65%; the flags keep each from restarting every frame.
            if (counter > 0.25f && startShakeAnimFlag == false) {
                Head.animation.Play(ShakingAnim.name);
                startShakeAnimFlag = true;
            }

            if (counter > 0.65f && startAnimFlag == false) {
                Head.animation.Play(ShotAnim.name);
                CoreSystems.SoundManager.PlaySoundEffect(ShakeSfx, transform.position);
                startAnimFlag = true;
            }

            yield return new WaitForEndOfFrame();
        }
        Debug.Log("step 5");
        // Release: the creature is placed 16 units ahead of the head and launched along
        // angleDirection at the inherited Power.
        creature.transform.position = Head.transform.position + angleDirection * 16;
        creature.Paused = false;        
        creature.RemoveInvincibleExternal();
        creature.Motor.SetVelocity(angleDirection * this.Power);
        HeadClosedSprite.SetActiveRecursively(false);
        HeadOpenSprite.SetActiveRecursively(true);
        creature.SetVisible(true);
        CoreSystems.SoundManager.PlaySoundEffect(ShotSfx, transform.position);
        if (ShotEffect != null) {
            Instantiate(ShotEffect, Head.transform.position + 16 * angleDirection, Head.transform.rotation);
        }
        if (TrailEffect != null) {
            GameObject g = (GameObject)Instantiate(TrailEffect);
            // The trail is parented to the creature's effect anchor, so it follows the launched
            // creature.
            g.transform.parent = creature.AnchorEffects.transform;
            g.transform.localPosition = Vector3.zero;
        }
        yield return new WaitForSeconds(0.5f);
        this.animation.Play();
        counter = 0;
        // Turns the head from Angle back to 0 over one second, then clears busy.
        while (counter < 1) {
            counter += 1f * Time.deltaTime;
            HeadBase.transform.eulerAngles = new Vector3(HeadBase.transform.eulerAngles.x, HeadBase.transform.eulerAngles.y, Mathf.LerpAngle(Angle, 0, counter));

            yield return new WaitForEndOfFrame();
        }
        busy = false;

        yield return null;
    }



    void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(Head.transform.position, Head.transform.position + angleDirection * 24);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(Head.transform.position, Head.transform.position + currentDirection * 24);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(Head.transform.position, Head.transform.position + wantedDirection * 32);
    }

}
