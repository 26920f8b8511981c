using UnityEngine;

/// <summary>
/// Tuning values of the game. Sits on the CoreSystems object and is read through
/// CoreSystems.Constants; the initializers are the defaults a scene may override.
/// </summary>
public class Constants : MonoBehaviour
{
	// world
	public float TILE_SIZE = 16f;
	public int MAP__AREA_TILES_PER_MAP_TILE = 4;

	// player
	public int START_HP = 100;
	public int HP_PER_UPGRADE = 25;
	public int START_GRENADES = 5;
	public int GRENADES_PER_UPGRADE = 5;
	public float PLAYER_HURT_KNOCKBACK = 100f;
	public float PLAYER_HURT_INVINCIBILITY_SECONDS = 1.5f;
	public float PLAYER_BOUNCY_SPECIAL_POWER_NOTGROUNDED_X = 100f;
	public float PLAYER_BOUNCY_SPECIAL_POWER_NOTGROUNDED_Y = 150f;
	public float PLAYER_BOUNCY_SPECIAL_POWER_GROUNDED_X = 150f;
	public float PLAYER_BOUNCY_SPECIAL_POWER_GROUNDED_Y = 250f;

	// low hp warning: a fraction of max hp, clamped to MIN..MAX hp
	public float HP_WARNING_BEEP_IF_BELOW_PERCENT = 0.25f;
	public int HP_WARNING_BEEP_MIN_HP = 10;
	public int HP_WARNING_BEEP_MAX_HP = 20;
	public float HP_WARNING_BEEP_TIME_SECONDS = 1f;

	// gold and drops; the probabilities are parts per thousand
	public int ARTIFACT_GOLD_SMALL = 100;
	public int ARTIFACT_GOLD_LARGE = 500;
	public int DROP_GOLD_SMALL = 1;
	public int DROP_GOLD_MEDIUM = 5;
	public int DROP_GOLD_LARGE = 20;
	public int DROP_HEALTH_SMALL = 10;
	public int DROP_HEALTH_LARGE = 30;
	public int DROP_GRENADES_SMALL = 1;
	public int DROP_GRENADES_LARGE = 3;
	public int DROP_GOLD_BASE_PROBABILITY = 500;
	public int DROP_PROBABILITY_PPT = 300;
	public int DROP_GRENADES_PROBABILITY_PPT = 400;
	public int DROP_BETTER_PROBABILITY_PPT = 150;
	public float DROP_GOLD_FORCE_MAGNITUDE = 1000f;

	// weapons
	public int HAMMER_DAMAGE = 3;
	public int HAMMER_CHARGED_DAMAGE = 6;
	public int HAMMER_SUPER_CHARGED_DAMAGE = 12;
	public float HAMMER_CHARGE_TIME = 0.5f;
	public float SUPER_HAMMER_CHARGE = 1f;
	public float GRENADE_CHARGE_TIME = 1f;
	public float GRENADE_FORCE_MIN = 100f;
	public float GRENADE_FORCE_MAX = 250f;
	public float GRENADE_FLUIDS_GRAVITY_MODIFIER = 0.3f;
	public float SPIKEBALL_FLUIDS_GRAVITY_MODIFIER = 0.3f;
	public int SPIKEBALL_DAMAGE_FROM_TILE_DESTRUCTION = 2;
	public int SPIKEBALL_DAMAGE_FROM_CRYSTAL_DESTRUCTION = 5;

	// hammer bouncers: launch speed per charge level, split into side and up fractions
	public float HAMMER_BOUNCER_FORCE_NORMAL = 200f;
	public float HAMMER_BOUNCER_FORCE_CHARGED = 300f;
	public float HAMMER_BOUNCER_FORCE_SUPERCHARGED = 400f;
	public float HAMMER_BOUNCER_FORCE_FRACTION_SIDE = 0.5f;
	public float HAMMER_BOUNCER_FORCE_FRACTION_UP = 1f;
	public float HAMMER_BOUNCER_FORCE_FRACTION_SIDE_CHARGED = 0.5f;
	public float HAMMER_BOUNCER_FORCE_FRACTION_UP_CHARGED = 1f;
	public float HAMMER_BOUNCER_FORCE_FRACTION_SIDE_SUPERCHARGED = 0.5f;
	public float HAMMER_BOUNCER_FORCE_FRACTION_UP_SUPERCHARGED = 1f;

	// mechanics and sound
	public float BUTTON_TOGGLE_LOCK_TIME = 0.5f;
	public float SPLASH_MIN_LIVE_TIMER = 0.5f;
	public float SOUND_DEFAULT_FADETIME = 1f;
	public float SFX_RANGE_CHECK = 400f;
}
