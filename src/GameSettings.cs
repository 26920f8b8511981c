/*
 * Serializable plain flags, a dirty marker and two mode-unlock booleans, with no logic.
 */
using System;
using System.Xml.Serialization;


[System.Serializable]
public class GameSettings
{
    public bool isDirty;

    // Gameplay settings
    public bool isHardCoreModeUnlocked;
    public bool isSpeedRunModeUnlocked;
}
