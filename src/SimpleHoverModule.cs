/*
 * Keeps a Rigidbody hovering. Each physics step it casts from the object along raycastDirection up
 * to hoverDistance, and when something on layerMask is hit it pushes back against that direction
 * with hoverPower.
 */
using UnityEngine;

public class SimpleHoverModule : MonoBehaviour
{
    public Vector3 raycastDirection;
    public float hoverDistance;
    public float hoverPower;
    public ForceMode hoverForceMode;
    public bool useSpeedBasedScaling = false;
    public float maxSpeed;
    public LayerMask layerMask;

    private Rigidbody body;

    // Use this for initialization
    void Start()
    {
        body = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (CoreSystems.RaycastBase(transform.position, transform.position + (raycastDirection * hoverDistance), layerMask))
        {
            float scaling = 1f;
            if (useSpeedBasedScaling)
                scaling = 1f - (Mathf.Clamp(body.velocity.magnitude, 0f, maxSpeed) / maxSpeed);
            body.AddForce(-1 * raycastDirection * hoverPower * scaling, hoverForceMode);
        }
    }
}
