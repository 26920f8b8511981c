/*
 * Turns each frame's input into creature actions: the axis and jump go to the motor, and Fire1 and
 * Fire2 press and release events go to the creature. It also cycles the selected hammer through
 * PlayerData.HammerInventory, wrapping at both ends and skipping locked entries. Components on the
 * same object learn of the change through the ChangedHammer message.
 */
using UnityEngine;

public class PlayerComponent : MonoBehaviour {

	// ATTRIBUTES
	int currentHammerIndex;
	public Hammer CurrentHammer;
	public Grenade GrenadePrefab;
	public Grenade SuperGrenadePrefab;
	public AnimationClip hammerSwing;
	public AnimationClip hammerCharge;
	
	// PRIVATE ATTRIBUTES
	bool lockLeft;
	bool lockRight;
	
	// PUBLIC PROPERTIES
	public int CurrentHammerIndex { get { return currentHammerIndex; } }
	
	
	// UNITY

	void Update ()
	{
		Creature creature = GetComponent<Creature>();
		creature.Motor.inputMoveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
		creature.Motor.inputJump = Input.GetButton("Jump");
		if (Input.GetButtonDown("Fire1")) creature.PressAttack();
		if (Input.GetButtonUp("Fire1")) creature.ReleaseAttack();
		if (Input.GetButtonDown("Fire2")) creature.PressSecondaryAttack();
		if (Input.GetButtonUp("Fire2")) creature.ReleaseSecondaryAttack();

		// The hammer cannot be switched while Fire1 is held.
		if (!Input.GetButton("Fire1"))
		{
			if (Input.GetButtonDown("SelectWeaponLeft") && !lockLeft)
			{
				SelectHammer(-1);
				lockLeft = true;
			}
			if (Input.GetButtonDown("SelectWeaponRight") && !lockRight)
			{
				SelectHammer(1);
				lockRight = true;
			}

		}

		// GetButtonDown is true for one frame only, so each lock is released on the very next
		// frame.
		if (!Input.GetButtonDown("SelectWeaponLeft"))
		{
			lockLeft = false;
		}
		if (!Input.GetButtonDown("SelectWeaponRight"))
		{
			lockRight = false;
		}
			
	}
		
	public void SelectLowestHammer()
	{
		// Starting at -1 and stepping +1 lands on index 0, then moves forward to the first
		// unlocked hammer.
		currentHammerIndex = -1;
		SelectHammer(1);
	}
	
	public void SelectHammer(int direction)
	{
		if (!CoreSystems.PlayerData.HasAtLeastOneHammer)
		{
			return;
		}
		
		currentHammerIndex += direction;
		if (currentHammerIndex < 0)
		{
			// With 3 hammers, stepping -1 from 0 wraps to 2, and stepping +1 from 2 wraps to 0.
			currentHammerIndex = CoreSystems.PlayerData.HammerInventory.Length-1;
		}
		if (currentHammerIndex > CoreSystems.PlayerData.HammerInventory.Length - 1)
		{
			currentHammerIndex = 0;
		}
		
		CurrentHammer = CoreSystems.PlayerData.HammerInventory[currentHammerIndex].Hammer;
		
		// Keeps stepping the same way, with the same wrapping, until an unlocked entry is found.
		while (!CoreSystems.PlayerData.HammerInventory[currentHammerIndex].IsUnlocked)
		{
			currentHammerIndex += direction;
			if (currentHammerIndex < 0)
			{
				currentHammerIndex = CoreSystems.PlayerData.HammerInventory.Length-1;
			}
			if (currentHammerIndex > CoreSystems.PlayerData.HammerInventory.Length - 1)
			{
				currentHammerIndex = 0;
			}		
			CurrentHammer = CoreSystems.PlayerData.HammerInventory[currentHammerIndex].Hammer;
		}
		
		base.SendMessage("ChangedHammer");
	}
		
}
