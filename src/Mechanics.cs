/*
 * Serializable holder grouping button, door, destructible-wall and flag-listener configurations
 * with a list of enemy spawn key strings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Mechanics
{
    public List<ButtonConfiguration> Buttons;
    public List<DoorConfiguration> Doors;
    public List<DestructibleWallConfiguration> destructibleWalls;

    public List<FlagListener> flagListeners;

    public List<string> foundEnemySpawnKeys;

}
