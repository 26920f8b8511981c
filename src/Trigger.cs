using UnityEngine;

/// <summary>
/// An area the player walks into once, e.g. to start a dialogue (prefab holds the Dialogue). It
/// hands itself and the sequence to run afterwards to the player, then removes itself.
/// </summary>
public class Trigger : MonoBehaviour
{
	public TriggerType type;
	public GameObject prefab;
	public Sequence sequence;

	private bool used = false;

	void OnTriggerEnter(Collider other)
	{
		Creature player = other.gameObject.GetComponent<Creature>();
		if (used || player == null || player.creatureFaction != Faction.PLAYER)
		{
			return;
		}
		used = true;
		player.OnTouchTrigger(this, sequence);
		Destroy(this);
	}
}
