using UnityEngine;

public enum GameMasterState
{
	Game,
	MapScreen
}

public enum MainMenuState
{
	Main,
	Play,
	Options,
	ClearSaveslot,
	StartNewGame,
	Loading,
	GameOver,
	WinGame,
	CreditsRoll,
	About
}

/// <summary>
/// Why the game went back to the main menu.
/// </summary>
public enum ReturnToMenuState
{
	Normal,
	GameOver,
	WinGame
}

/// <summary>
/// Save slots; the lower-case name is part of the save file name.
/// </summary>
public enum SaveSlot
{
	A,
	B,
	C
}

/// <summary>
/// The playable characters, in the order of CoreSystems.PlayableCharacters.
/// </summary>
public enum Character
{
	CharA,
	CharB
}

public enum CharacterSuit
{
	Normal
}

/// <summary>
/// Speaker of a dialogue step, shown as its name.
/// </summary>
public enum CharacterDialogueName
{
	Narrator
}
