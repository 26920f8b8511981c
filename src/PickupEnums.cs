using UnityEngine;

/// <summary>
/// Kinds of powerup; the names are written into save files. hp_up refills hp when taken,
/// life_max_up raises max hp. A hammer's Type is the powerup that unlocks it, one per hammer element.
/// </summary>
public enum PowerupType
{
	hp_up,
	life_max_up,
	grenades,
	grenades_max_up,
	super_grenades,
	double_jump,
	hammer_charge,
	super_hammer_charge,
	wallscanner,
	gold_artifact_small,
	gold_artifact_large,
	soulstone,
	battery,
	powercrystal,
	hammer,
	fire_hammer,
	frost_hammer
}

/// <summary>
/// Enemy drops; each name is also the name of its prefab.
/// </summary>
public enum EnemyDropType
{
	HealthSmall,
	HealthLarge,
	GrenadesSmall,
	GrenadesLarge,
	GoldSmall,
	GoldMedium,
	GoldLarge
}

public enum TriggerType
{
	trigger_dialogue
}
