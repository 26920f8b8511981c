/*
 * Debug aid that logs every frame while alive and logs an error when its object is destroyed.
 */
using UnityEngine;

public class DestructionListener : MonoBehaviour {

    void OnDestroy()
    {
        Debug.LogError(gameObject.name + " was destroyed!");
    }

    void Update()
    {
        Debug.Log("Hello from " + gameObject.name);
    }
}
