using System;

using UnityEngine;

/// <summary>
/// What the main menu needs to know about the last game played in this session.
/// </summary>
[Serializable]
public class CurrentGameInfo
{
	public SaveSlot lastPlayedSlot;
	public bool lastGameNeverSaved;
	public float lastGameTime;
	public GameStats lastGameStats;
	public bool lastGameWasHardcoreGame;
	public ReturnToMenuState state;
}
