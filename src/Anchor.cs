using UnityEngine;

/// <summary>
/// Marks a point of a creature's sprite (feet, hammer, ...); Creature picks them up by type.
/// </summary>
public class Anchor : MonoBehaviour
{
	public AnchorType type;
}
