/*
 * Probes for a wall and for ground just ahead of a character with two raycasts every physics step,
 * exposing the results as ForwardHasWall and ForwardHasGround. init creates two child marker
 * objects on the local negative x side. The wall ray runs from this object to the wall marker, and
 * the ground ray from the wall marker down to the floor marker. SimpleMovementModule reads both
 * flags to turn at walls and ledges.
 */
using UnityEngine;

public class LedgeSensorsModule : MonoBehaviour
{
    
    private bool forwardHasGround;
    private bool forwardHasWall;

    private GameObject forwardWall;
    private GameObject forwardFloor;

    public bool ForwardHasGround {
        get {
            return forwardHasGround;
        }
    }

    public bool ForwardHasWall {
        get {
            return forwardHasWall;
        }
    }

    public void init(CharacterController controller, int sensorsOffsetX, int groundSensorOffsetY)
    {

        var tempForwardFloor = new GameObject();
        var tempForwardWall = new GameObject();

        tempForwardFloor.transform.parent = gameObject.transform;
        tempForwardFloor.name = "LedgeSensorsModule.floor sensor";

        tempForwardWall.transform.parent = gameObject.transform;
        tempForwardWall.name = "LedgeSensorsModule.wall sensor";

        if(controller != null)
        {
             // With radius 8, sensorsOffsetX 2, height 32 and groundSensorOffsetY 0, the wall
             // marker sits at (-10, 0, 0) and the floor marker at (-10, -24, 0).
             tempForwardFloor.transform.localPosition = new Vector3 (-1 * (controller.radius + sensorsOffsetX), -1 * ((controller.height * 0.75f)) + groundSensorOffsetY, 0);
             tempForwardWall.transform.localPosition = new Vector3 (-1 * (controller.radius + sensorsOffsetX), 0, 0);
        }else
        {
            Debug.LogWarning("Found no Character Controller for Sensors for object:" + gameObject.name);
        }

       

        forwardFloor = tempForwardFloor;
        forwardWall = tempForwardWall;
    }
    
    void FixedUpdate()
    {
        // init must run before this, since both rays read the markers it creates.
        RaycastSensors ();
    }
    
    
    private void RaycastSensors()
    {
        if (CoreSystems.RaycastWalls (transform.position, forwardWall.gameObject.transform.position))
        {
            forwardHasWall = true;
        }else
        {
            forwardHasWall = false;
        }
        
        // Ground counts as present when the downward segment hits something, so no hit means a
        // ledge ahead.
        if (CoreSystems.RaycastWalls (forwardWall.gameObject.transform.position, forwardFloor.gameObject.transform.position))
        {
            forwardHasGround = true;
        }else
        {
            forwardHasGround = false;
        }
    }
    
    void OnDrawGizmos ()
    {
        // The sensors exist only once init has run.
        if (forwardWall == null)
            return;

        if (forwardHasWall)
            Gizmos.color = Color.red;
        else
            Gizmos.color = Color.green;
        
        Gizmos.DrawLine (transform.position, forwardWall.gameObject.transform.position);
            
        
        if (forwardHasGround)
            Gizmos.color = Color.red;
        else
            Gizmos.color = Color.green;
        
        Gizmos.DrawLine (forwardWall.gameObject.transform.position, forwardFloor.gameObject.transform.position);
    }
}
