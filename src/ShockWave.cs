using UnityEngine;

/// <summary>
/// Marks a shock wave object, which projectiles pass through.
/// </summary>
public class ShockWave : MonoBehaviour
{
}
