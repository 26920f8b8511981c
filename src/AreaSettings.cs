/*
 * Serializable per-area flags for HUD, pausing, transitions and teleporter room indexing.
 */
using System;

using UnityEngine;


[Serializable]
public class AreaSettings
{
    public bool disableHud;
    public bool disablePause;
    public TransitionType transition;

    public bool isTeleporterRoom;
    public int teleporterRoomIndex;
}
