/*
 * Trigger helper for a Destructive. It passes spike balls other than its parent to HitSpikeBall.
 * It handles walls by mode: in oncollision mode it breaks matching intact walls at once, and in
 * onfunction mode it keeps a list of nearby intact walls for Destructive.Explode.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestructiveCollisionCache : MonoBehaviour {
    public Destructive parent;
    public List<DestructibleWall> CurrentCloseDestructibles;

    void Start () {
        this.CurrentCloseDestructibles = new List<DestructibleWall>();
    }

    private void OnTriggerEnter (Collider other) {
        SpikeBall spikeBall = other.gameObject.GetComponent<SpikeBall>();
        // The comparison skips the parent itself when the parent is a spike ball.
        if (spikeBall != null && spikeBall != this.parent) {
            this.parent.HitSpikeBall(spikeBall);
        }

        // A wall breaks only if it needs no particular destruction or this parent's type. The
        // parent may ignore both messages.
        if (this.parent.destructionMode == DestructionMode.oncollision) {
            DestructibleWall wall = other.GetComponent<DestructibleWall>();
            if (wall != null && wall.destroyed == false) {
                if (wall.RequiredDestruction == DestructionType.None || wall.RequiredDestruction == this.parent.destructionType) {
                    wall.Explode(false);
                    this.parent.SendMessage("OnSmallImpact", SendMessageOptions.DontRequireReceiver);
                    this.parent.SendMessage("OnDestroyDestructibleTile", SendMessageOptions.DontRequireReceiver);
                }
            }
        } else if (this.parent.destructionMode == DestructionMode.onfunction) {
            DestructibleWall wall = other.GetComponent<DestructibleWall>();
            if (wall != null && wall.destroyed == false) {
                // Only intact walls are added; a wall destroyed while inside is removed on exit, and
                // Explode skips it.
                this.CurrentCloseDestructibles.Add(wall);
            }
        }
    }

    private void OnTriggerExit (Collider other) {
        if (this.parent.destructionMode == DestructionMode.onfunction) {
            DestructibleWall wall = other.GetComponent<DestructibleWall>();
            if (wall != null) {
                // Remove does nothing for a wall that isn't in the list.
                this.CurrentCloseDestructibles.Remove(wall);
            }
        }
    }
}
