using UnityEngine;

/// <summary>
/// A weapon a creature attacks with; see Creature.mainWeapon and secondaryWeapon.
/// </summary>
public interface IWeaponComponent
{
	void PressAttack();
	void ReleaseAttack();
	bool IsCharging();
	/// <summary>Stops an attack in progress, e.g. when the owner is hurt.</summary>
	void Abort();
	void ReEnable();
}
