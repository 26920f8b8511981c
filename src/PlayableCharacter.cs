using System;

using UnityEngine;

/// <summary>
/// A character the player can pick in the main menu: its shown name and which one it is.
/// </summary>
[Serializable]
public class PlayableCharacter
{
	public string name;
	public Character character;
}
