/*
 * A mirror tile that reflects a moving direction off a line set by BouncerRotation. Start derives
 * a unit normal and the tangent 90 degrees clockwise from it, turns the sprite to match and adds a
 * one-tile trigger box. collide mirrors a direction against that normal and keeps the result for
 * the gizmo lines.
 */
using UnityEngine;

public class MirrorBouncer : MonoBehaviour {
    public float BouncerRotation;
    public GameObject sprite;

    BoxCollider boxCollider;
    Vector3 normalPositive = Vector3.zero;
    Vector3 normalNegative = Vector3.zero;
    Vector3 orthogonal = Vector3.zero;
    Vector3 lastDirection = Vector3.zero;
    Vector3 lastIncoming = Vector3.zero;

    void Start() {       
        // BouncerRotation 0 gives normal (1,0,0) and orthogonal (0,-1,0).
        normalPositive = new Vector3(Mathf.Cos(BouncerRotation * Mathf.Deg2Rad), Mathf.Sin(BouncerRotation * Mathf.Deg2Rad), 0);
        normalNegative = new Vector3(-1 * normalPositive.x, -1 * normalPositive.y, 0);
        orthogonal = new Vector3(normalPositive.y, -1 * normalPositive.x, 0);

        if (sprite != null) {
            sprite.transform.eulerAngles = new Vector3(0, 0, BouncerRotation - 90);
        }

        boxCollider = this.gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        boxCollider.size = new Vector3(CoreSystems.Constants.TILE_SIZE, CoreSystems.Constants.TILE_SIZE, CoreSystems.Constants.TILE_SIZE);
    }

    public Vector3 collide(Vector3 direction) {
        Vector3 normalPart = Vector3.Project(direction, normalPositive);
        Vector3 orthoPart = Vector3.Project(direction, orthogonal);
        lastIncoming = direction;
        // Flips the normal component and keeps the tangent; with BouncerRotation 90 the normal is
        // (0,1), so (3,-4) becomes (3,4).
        lastDirection = -1 * normalPart + orthoPart;
        return lastDirection;
    }

    /// <summary>
    /// The same reflection against any normal, with the tangent part scaled: normal (0,1), factor
    /// 0.5 and direction (3,-4) give (1.5,4).
    /// </summary>
    public static Vector3 calculateCollision(Vector3 direction, Vector3 normal, float keepPercentageOrtho) {
        Vector3 orthogonal = new Vector3(normal.y, -1 * normal.x, 0);
        Vector3 normalPart = Vector3.Project(direction, normal);
        Vector3 orthoPart = Vector3.Project(direction, orthogonal);

        return -1 * normalPart + keepPercentageOrtho * orthoPart;
    }

    private void OnDrawGizmos() {
        
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + this.normalPositive * 16);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + this.normalNegative * 16);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + this.lastDirection * 16);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position, transform.position + this.lastIncoming * 16);

    }
}
