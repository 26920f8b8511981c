/*
 * Launches the creatures standing on a button when a hammer hits it. OnTriggerEnter and
 * OnTriggerExit keep the occupants list current. Trigger, the Mechanic override, picks a launch
 * velocity from the charge level and applies it to each occupant together with an effect. It also
 * makes the button collider non-solid for 0.1 s through ReEnableCollider.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;

public class HammerBouncer : Mechanic {
    /// <summary>
    /// Multiplies the sideways launch component; its sign picks the side, and 0 gives no sideways
    /// push.
    /// </summary>
    public int polarity;
    public List<Creature> occupants = new List<Creature>();
    public BoxCollider buttonCollider;

    public GameObject ChildEffectPrefab;
    

    public AudioClip bounceSound;

    public override void Trigger(HammerChargeLevel charge) {
        animation.Play();

        // A charge level not matched below leaves this vector at zero, so occupants are given a
        // zero velocity.
        Vector3 direction = Vector3.zero;
        if (charge == HammerChargeLevel.normal) {
            direction = new Vector3(CoreSystems.Constants.HAMMER_BOUNCER_FORCE_NORMAL * polarity * CoreSystems.Constants.HAMMER_BOUNCER_FORCE_FRACTION_SIDE,
                                       CoreSystems.Constants.HAMMER_BOUNCER_FORCE_NORMAL * CoreSystems.Constants.HAMMER_BOUNCER_FORCE_FRACTION_UP,
                                      0); 
        }
        else if (charge == HammerChargeLevel.charged) {
            direction = new Vector3(CoreSystems.Constants.HAMMER_BOUNCER_FORCE_CHARGED * polarity * CoreSystems.Constants.HAMMER_BOUNCER_FORCE_FRACTION_SIDE_CHARGED,
                                       CoreSystems.Constants.HAMMER_BOUNCER_FORCE_CHARGED * CoreSystems.Constants.HAMMER_BOUNCER_FORCE_FRACTION_UP_CHARGED,
                                      0);
        }
        else if (charge == HammerChargeLevel.supercharged) {
            direction = new Vector3(CoreSystems.Constants.HAMMER_BOUNCER_FORCE_SUPERCHARGED * polarity * CoreSystems.Constants.HAMMER_BOUNCER_FORCE_FRACTION_SIDE_SUPERCHARGED,
                                        CoreSystems.Constants.HAMMER_BOUNCER_FORCE_SUPERCHARGED * CoreSystems.Constants.HAMMER_BOUNCER_FORCE_FRACTION_UP_SUPERCHARGED,
                                      0);
        }

        // Destroyed creatures compare equal to null in Unity and are dropped first.
        this.clearNulledOccupants();

        if (occupants != null && occupants.Count > 0) {
            // With occupants present the button stops being solid, so it does not block the
            // launched creatures; ReEnableCollider makes it solid again after 0.1 s.
            this.buttonCollider.isTrigger = true;
        }

        if (bounceSound != null) {
            CoreSystems.SoundManager.PlaySoundEffect(bounceSound, transform.position);
        }

        // occupants holds the creatures standing in the trigger.
        foreach (Creature c in occupants) {
            if (c != null) {
                c.Motor.SetVelocity(direction);
                c.Motor.LockJumpBreak();

                GameObject g = (GameObject)Instantiate(ChildEffectPrefab);
                g.transform.parent = c.AnchorEffects.transform;
                g.transform.localPosition = Vector3.zero;


            }
        }
        // Runs even when no occupants were found; it then just sets isTrigger to false again.
        StartCoroutine(ReEnableCollider());
    }

    private void clearNulledOccupants() {
        if (occupants != null) {
            List<Creature> cleanedList = new List<Creature>();
            foreach (Creature c in occupants) {
                if (c != null) {
                    cleanedList.Add(c);
                }
            }
            occupants = cleanedList;
        }
    }

    private IEnumerator ReEnableCollider() {
        yield return new WaitForSeconds(0.1f);
        this.buttonCollider.isTrigger = false;
    }

    void OnTriggerEnter(Collider other) {
        Creature creature = other.GetComponent<Creature>();
        if (creature != null) {
            if (occupants == null) {
                occupants = new List<Creature>();
            }
            // A creature is listed only once, however many enter events it raises.
            if (!occupants.Contains(creature)) {
                occupants.Add(creature);
            }
        }
    }

    void OnTriggerExit(Collider other) {
        Creature creature = other.GetComponent<Creature>();
        if (creature != null) {
            if (occupants != null) {
                occupants.Remove(creature);
            }
        }
    }
}
