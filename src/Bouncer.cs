/*
 * Holds a bounce mechanic's power, effect prefab with offset, and sound. It draws editor gizmos
 * for the last normal, outgoing direction and incoming direction, each scaled to 16 units.
 */
using UnityEngine;

public class Bouncer : Mechanic {

    public GameObject effectPrefab = null;
    public Vector3 effectOffset    = new Vector3(0,0,0);
    public AudioClip bounceSound;

    public float    Power = 0.0f;

    /// <summary>
    /// These vectors are read here only by the gizmos. With their zero defaults, every gizmo line
    /// has zero length.
    /// </summary>
    protected Vector3 lastNormal    = Vector3.zero;
    protected Vector3 lastDirection = Vector3.zero;
    protected Vector3 lastIncoming  = Vector3.zero;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + lastNormal * 16.0f);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position  + new Vector3(-1.0f,-1.0f,0.0f),
                        transform.position  + lastDirection * 16.0f + new Vector3(-1.0f,-1.0f,0.0f));
        
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position  + new Vector3(1.0f,1.0f,0.0f),
                        transform.position  + lastIncoming * 16.0f + new Vector3(1.0f,1.0f,0.0f));
        

    }
}
