using UnityEngine;

/// <summary>
/// Element of a hammer or projectile; its name is part of button sprite names.
/// </summary>
public enum Element
{
	none,
	Regular,
	fire,
	frost
}

public enum HammerChargeLevel
{
	normal,
	charged,
	supercharged
}
