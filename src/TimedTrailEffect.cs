using UnityEngine;

/// <summary>
/// A trail effect that removes its object after lifeTime seconds, or at once when the creature it
/// was given to (optionalOwner) is gone or dead.
/// </summary>
public class TimedTrailEffect : MonoBehaviour
{
	public Creature optionalOwner;
	public float lifeTime = 1f;

	private float timer = 0f;

	void Update()
	{
		timer += Time.deltaTime;
		bool ownerLost = (object)optionalOwner != null && (optionalOwner == null || !optionalOwner.IsAlive);
		if (timer >= lifeTime || ownerLost)
		{
			Destroy(gameObject);
		}
	}
}
