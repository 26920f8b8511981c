/*
 * A platform that moves along a direction every physics step and exposes its direction and speed
 * through ITurnable so other code can change them.
 */
using System;
using UnityEngine;

public class MovingPlatform : MonoBehaviour, ITurnable {
    public Vector3 initialDirection;
    public float acceleration;
    public float maxVelocity;

    public Vector3 currentDirection;
    public float currentVelocity;

    private bool topSpeedReached = false;

    void Start() {
        currentDirection = this.initialDirection;
        currentDirection.Normalize();
        // Starts at full speed, so acceleration only matters after SetCurrentVelocity lowers the
        // speed.
        currentVelocity = maxVelocity;
    }

    void FixedUpdate() {
        if (currentVelocity < maxVelocity) {
            // Acceleration is added once per fixed step, not scaled by time, and is capped at
            // maxVelocity.
            currentVelocity += this.acceleration;
            currentVelocity = Mathf.Min(currentVelocity, maxVelocity);
        }

        transform.position += currentVelocity * currentDirection * Time.fixedDeltaTime;
    }


    #region ITurnable implementation
    public Vector3 GetCurrentDirection() {
        return this.currentDirection;
    }

    public Transform GetTransform() {
        return this.gameObject.transform;
    }

    public void SetCurrentDirection(Vector3 direction) {
        // Stored as given, not normalised, so the vector's length scales the movement.
        this.currentDirection = direction;
    }

    public void SetCurrentVelocity(float velocity) {
        this.currentVelocity = velocity;
    }

    public void DestructOnTouch() {

    }
    #endregion

}
