/*
 * Serializable data holder grouping a camera, X and Y speeds, layer mask, layer index and root
 * object.
 */
using UnityEngine;

[System.Serializable]
public class ParallaxLayer
{
    public Camera camera;
    public float speedX;
    public float speedY;
    public LayerMask LayerMask;
    public int Layer;
    public GameObject LayerRoot;
}
