/*
 * Turns the object about z toward a player-faction Creature inside a child trigger sphere, and
 * eases back upright when there is none. Start builds the sensor and subscribes to its
 * new-occupant event. The handler picks a target, and Update aims at it each frame until the
 * sensor stops listing it, which clears the target.
 */
using UnityEngine;

public class HeadTracker : MonoBehaviour
{
    public float radius;
    public float trackSpeed;
    public bool clampAngle;
    public float maxAngle;
    public float minAngle;

    private OccupationSensor FollowRadius;

    private Creature followTarget;

    private Vector3 wantedDirection;
	
    void Start ()
    {
        var sensorObject = new GameObject();
        sensorObject.name = "FollowRadiusSensor";
        sensorObject.layer = 2; // IgnoreRaycast
        sensorObject.transform.parent = transform;
        sensorObject.transform.localPosition = new Vector3(0, 0, 0);
        FollowRadius = sensorObject.AddComponent<OccupationSensor>();
        var collider = sensorObject.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = radius;
        
        FollowRadius.OnNewOccupant += HandleFollowRadiusOnNewOccupant;
    }

    void HandleFollowRadiusOnNewOccupant (Creature creature)
    {       
        // Keeps the first player that entered; later arrivals are ignored until that target leaves
        // and is cleared.
        if (followTarget == null && creature.creatureFaction == Faction.PLAYER)
        {
            followTarget = creature;
        }
    }
	
	void Update ()
    {
        var tempRot = transform.eulerAngles;

        if (followTarget == null)
        {
            // With no target, the z angle covers 5% of the remaining way back to 0 each frame.
            tempRot.z = Mathf.LerpAngle(tempRot.z, 0, .05f);
            transform.eulerAngles = tempRot;
        }else
        {
            if (FollowRadius.Occupants.Contains(followTarget))
            {

                wantedDirection = followTarget.transform.position - transform.position;
                wantedDirection.Normalize();

                float angle = Vector3.Angle(Vector3.up, wantedDirection);

                // Vector3.Angle is unsigned (0..180), so a target to the right gets a negative
                // angle, a clockwise turn about z.
                if (wantedDirection.x > 0)
                    angle = angle * -1;

                var travel = Mathf.LerpAngle(tempRot.z, angle, trackSpeed);

                tempRot.z = travel;
              
          
                    // eulerAngles gives 0..360 back, so the clamp works on the signed angle from
                    // upright (-180..180), the range the limits are set in.
                    if (clampAngle)
                        tempRot.z = Mathf.Clamp(Mathf.DeltaAngle(0, travel), minAngle, maxAngle);

                
                transform.eulerAngles = tempRot;


            }else
            {
                followTarget = null;
            }
        }
	}
}
