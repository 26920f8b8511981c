using System;

using UnityEngine;

/// <summary>
/// What the player can do, derived from the taken powerups by GameDataUtil. HammerInventory lists
/// every hammer of the game with whether it is unlocked.
/// </summary>
[Serializable]
public class PlayerData
{
	public int MaxHp;
	public int MaxGrenades;
	public bool HasDoubleJump;
	public bool HasGrenades;
	public bool HasSuperGrenades;
	public bool HasHammerCharge;
	public bool HasSuperHammerCharge;
	public bool HasWallScanner;
	public bool HasAtLeastOneHammer;
	public HammerConfiguration[] HammerInventory;
}
