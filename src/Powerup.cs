using UnityEngine;

/// <summary>
/// A pickup placed in an area and listed in the area's Powerups. When the player touches it while
/// pickups are not locked, the game master gives it to the player and the pickup disappears.
/// </summary>
public class Powerup : MonoBehaviour
{
	public string itemName;
	public string itemDescription;
	public bool isFetchItem;

	private bool taken = false;

	void OnTriggerEnter(Collider other)
	{
		if (taken || CoreSystems.isNull() || CoreSystems.GameMaster == null || CoreSystems.GameMaster.PickupLock)
		{
			return;
		}
		Creature creature = other.gameObject.GetComponent<Creature>();
		if (creature == null || creature.creatureFaction != Faction.PLAYER)
		{
			return;
		}
		PowerupConfiguration conf = CoreSystems.GameMaster.CurrentArea.findPowerupConfiguration(this);
		if (conf == null)
		{
			return;
		}
		taken = true;
		CoreSystems.GameMaster.TakePowerup(conf, itemName, itemDescription);
		Destroy(gameObject);
	}
}
