using UnityEngine;

public enum ButtonType
{
	Switch,
	Toggle,
	TimedButton,
	SlotBattery,
	SlotPowerCrystal
}

public enum ButtonVisualState
{
	active,
	passive
}

/// <summary>
/// Facing of buttons and doors; the name is part of sprite names.
/// </summary>
public enum Orientation
{
	right,
	left,
	up,
	down
}

/// <summary>
/// Door look; the name is the name of the door's sprite object.
/// </summary>
public enum DoorStyle
{
	Normal
}

/// <summary>
/// Which tiles around a destructible wall are cleared with it.
/// </summary>
public enum TileClearMode
{
	singleTile,
	box,
	left,
	right,
	up,
	down,
	boxUpLeft,
	boxUpRight,
	boxDownLeft,
	boxDownRight,
	leftright,
	updown
}

/// <summary>
/// A destructible wall is a single tile (None) or the root corner of a larger block.
/// </summary>
public enum BodyCorner
{
	None,
	Root
}

public enum DestructionType
{
	None
}

public enum DestructionMode
{
	oncollision,
	onfunction
}

public enum PersistenceMode
{
	Persistent
}
