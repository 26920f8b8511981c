using UnityEngine;

/// <summary>
/// Which side a creature is on; creatures of different factions hurt each other.
/// </summary>
public enum Faction
{
	PLAYER,
	Animals
}

public enum DamageType
{
	Normal,
	Grenade,
	Hammer
}

public enum HurtMode
{
	StunKnockback
}

public enum AttackMode
{
	melee
}

/// <summary>
/// How a shooter aims: OnlyX fires straight sideways.
/// </summary>
public enum AimMode
{
	OnlyX
}

/// <summary>
/// The named points of a creature's sprite (see Anchor).
/// </summary>
public enum AnchorType
{
	feet,
	fetch_item,
	grenade,
	hammer,
	projectile,
	hammercharge
}

/// <summary>
/// What a creature moves through; Water is for fluid bodies.
/// </summary>
public enum PhysicalMediumType
{
	Air,
	Water
}
