/*
 * Keeps lookup caches over the current GameData and the global GlobalGameData tables, and derives
 * from them the player's unlocks in PlayerData and the completion figures in gameStats. The caches
 * stay null until the first query after clearData. initDictionariesIfNeeded then rebuilds
 * whichever caches are null, derives the unlocks again when the powerup cache is rebuilt, and
 * recalculates the stats. Mutators update both GameData and the matching cache so the two stay in
 * step. Since the caches are read from CoreSystems.GameData, clearData must run whenever that
 * object is replaced, as CoreSystems does before it loads a slot.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The percentage fields hold fractions from 0 to 1, not 0 to 100: 30 of 120 tiles gives 0.25.
/// </summary>
[System.Serializable]
public class GameStats
{
    // maptiles
    public int MapTilesUncovered;
    public int MapTilesTotal;
    public float MapExplorationPercentage;

    // powerups
    public int PowerupsTaken;
    public int PowerupsTotal;
    public float PowerupsPercentage;

    public int GhostsSaved;
    public int GhostsTotal;
    public float GhostsPercentage;

    public float CompletionPercentage;

    public void LogStats()
    {
        Debug.Log("Log Stats");
        Debug.Log("--------------------------------------");
        Debug.Log("MapTilesUncovered:" + MapTilesUncovered);
        Debug.Log("MapTilesTotal:" + MapTilesTotal);
        Debug.Log("MapExplorationPercentage:" + MapExplorationPercentage);
        Debug.Log("PowerupsTaken:" + PowerupsTaken);
        Debug.Log("PowerupsTotal:" + PowerupsTotal);
        Debug.Log("PowerupsPercentage:" + PowerupsPercentage);
        Debug.Log("GhostsSaved:" + GhostsSaved);
        Debug.Log("GhostsTotal:" + GhostsTotal);
        Debug.Log("GhostsPercentage:" + GhostsPercentage);
        Debug.Log("CompletionPercentage:" + CompletionPercentage);
        Debug.Log("--------------------------------------");
    }
}




/// <summary>
/// updatePlayerData recomputes IsUnlocked from the taken powerups, so values set in the inspector
/// do not last past that.
/// </summary>
[System.Serializable]
public class HammerConfiguration
{
    public bool IsUnlocked;
    public Hammer Hammer;
}

public class GameDataUtil : MonoBehaviour {

    public GameStats gameStats;
    [SerializeField]
    private PlayerData playerData;

    // Dictionaries
    private Dictionary<string, Tile2> uncoveredTiles;
    private Dictionary<string, Tile2> allValidTiles;
    private Dictionary<string, AreaConfiguration> allAreaConfigurations;
    private Dictionary<string, PowerupConfiguration> takenPowerups;
    private Dictionary<string, bool> flagStates;

    /// <summary>
    /// Lazily derives the unlocks from the taken powerups on first access after clearData.
    /// </summary>
    public PlayerData PlayerData                                
    {
        // The rebuild is triggered only when the powerup cache is null and a GameData is loaded;
        // otherwise playerData is returned as last derived.
        get {
            if (takenPowerups == null && CoreSystems.GameData != null)
            {
                initDictionariesIfNeeded();
            }
            return playerData;
        }
    }

    /// <summary>
    /// playerData and gameStats are not reset here; they keep their old values until the next
    /// rebuild replaces them.
    /// </summary>
    public void clearData()
    {
        uncoveredTiles = null;
        allValidTiles = null;
        allAreaConfigurations = null;
        takenPowerups = null;
        flagStates = null;
    }

    /// <summary>
    /// Each cache is rebuilt on its own, so a partly cleared state refills only the missing ones.
    /// Dictionary.Add throws on a repeated key, so repeated entries in the global tiles, area scene
    /// names, saved powerup keys or saved flags stop the rebuild, while uncovered tiles use the
    /// indexer and tolerate repeats.
    /// </summary>
    private void initDictionariesIfNeeded()
    {
        bool needToCalculateStats = false;
        
        if (uncoveredTiles == null)
        {
            needToCalculateStats = true;
            uncoveredTiles = new Dictionary<string, Tile2>();

            if (CoreSystems.GameData == null)
            {
                Debug.LogError("OMG game data is null");
            }
            else if (CoreSystems.GameData.uncoveredMapTiles == null)
            {
                Debug.LogError("OMG uncoveredMapTiles is null");
            }

            foreach (Tile2 tile in CoreSystems.GameData.uncoveredMapTiles)
            {
                string tileKey = tile.ToString();
                // A duplicate tile is logged and kept once.
                if (uncoveredTiles.ContainsKey(tileKey))
                {
                    Debug.LogWarning("Duplicate tile detected in gamedata:" + tileKey);
                }
                uncoveredTiles[tileKey] = tile;
            }
        }

        

        if (allValidTiles == null)
        {
            needToCalculateStats = true;

            allValidTiles = new Dictionary<string, Tile2>();
            foreach (Tile2 tile in CoreSystems.GlobalGameData.allValidMapTiles)
            {
                allValidTiles.Add(tile.ToString(), tile);
            }
        }

        if (allAreaConfigurations == null)
        {
            needToCalculateStats = true;

            allAreaConfigurations = new Dictionary<string, AreaConfiguration>();
            foreach (AreaConfiguration config in CoreSystems.GlobalGameData.areaConfigurations)
            {
                allAreaConfigurations.Add(config.SceneName, config);
            }
        }

        if (takenPowerups == null)
        {
            needToCalculateStats = true;

            takenPowerups = new Dictionary<string, PowerupConfiguration>();
            foreach (PowerupConfiguration powerup in CoreSystems.GameData.takenPowerups)
            {
                takenPowerups.Add(powerup.Key, powerup);
            }

            // Unlocks depend on the taken powerups, so they are derived again only when this cache
            // is rebuilt.
            updatePlayerData();
        }

        if (flagStates == null)
        {
            needToCalculateStats = true;

            flagStates = new Dictionary<string, bool>();
            foreach (string flag in CoreSystems.GameData.flags)
            {
                flagStates.Add(flag, true);
            }
        }
       

        
        
        if(needToCalculateStats)
        {
            reCalculateStats();          
        }
    }


    /// <summary>
    /// Resets every unlock to its start value and then replays each taken powerup in GameData, so
    /// repeated calls give the same result. With two life_max_up powerups, MaxHp becomes START_HP +
    /// 2 × HP_PER_UPGRADE. When UnlockEverything is set, the reset is skipped, and MaxHp and
    /// MaxGrenades keep their previous values.
    /// </summary>
    private void updatePlayerData()
    {
        if (CoreSystems.UnlockEverything)
        {
            UnlockEverything();
            return;
        }

        // start values
        playerData.MaxHp = CoreSystems.Constants.START_HP;
        playerData.MaxGrenades = CoreSystems.Constants.START_GRENADES;
        playerData.HasDoubleJump = false;
        playerData.HasGrenades = false;
        playerData.HasSuperGrenades = false;
        playerData.HasHammerCharge = false;
        playerData.HasSuperHammerCharge = false;
        playerData.HasWallScanner = false;

        // hammers
        playerData.HasAtLeastOneHammer = false;

        foreach(HammerConfiguration hicConf in playerData.HammerInventory)
        {
            hicConf.IsUnlocked = false;
        }



        foreach (PowerupConfiguration powerup in CoreSystems.GameData.takenPowerups)
        {
            switch (powerup.PowerupType)
            {
                case PowerupType.life_max_up:
                    playerData.MaxHp += CoreSystems.Constants.HP_PER_UPGRADE;
                    break;
                case PowerupType.grenades_max_up:
                    playerData.MaxGrenades += CoreSystems.Constants.GRENADES_PER_UPGRADE;
                    break;
                case PowerupType.double_jump:
                    playerData.HasDoubleJump = true;
                    break;
                case PowerupType.hammer_charge:
                    playerData.HasHammerCharge = true;
                    break;
                // The super charge also grants the plain charge.
                case PowerupType.super_hammer_charge:
                    playerData.HasHammerCharge = true;
                    playerData.HasSuperHammerCharge = true;
                    break;
                case PowerupType.grenades:
                    playerData.HasGrenades = true;
                    break;
                case PowerupType.super_grenades:
                    playerData.HasSuperGrenades = true;
                    break;
                case PowerupType.wallscanner:
                    playerData.HasWallScanner = true;
                    break;
            }

            // hammers
            
            foreach (HammerConfiguration hicConf in playerData.HammerInventory)
            {
                // A hammer unlocks when its type equals the powerup's type, and any match also
                // sets HasAtLeastOneHammer.
                if(hicConf.Hammer.Type == powerup.PowerupType)
                {
                    hicConf.IsUnlocked = true;
                    playerData.HasAtLeastOneHammer = true;
                }
            }
        }
    }

    /// <summary>
    /// Sets six ability flags and unlocks every hammer; MaxHp, MaxGrenades and HasSuperGrenades are
    /// left as they are.
    /// </summary>
    public void UnlockEverything()
    {
        playerData.HasDoubleJump = true;
        playerData.HasGrenades = true;
        playerData.HasHammerCharge = true;
        playerData.HasSuperHammerCharge = true;
        playerData.HasAtLeastOneHammer = true;
        playerData.HasWallScanner = true;

        foreach (HammerConfiguration hicConf in playerData.HammerInventory)
        {
            hicConf.IsUnlocked = true;
        }
    }

    public bool isMapTileValid(Tile2 theTile)
    { 
        initDictionariesIfNeeded();

        if (allValidTiles.ContainsKey(theTile.ToString()))
        {
            return true;
        }
        return false;
    }

    public bool hasVisitedMapTile(Tile2 theTile)
    {
        initDictionariesIfNeeded();
        if (uncoveredTiles.ContainsKey(theTile.ToString()))
        {
            return true;
        }
        return false;
    }

    public void UncoverMapTile(Tile2 theTile)
    {
        initDictionariesIfNeeded();
        string key = theTile.ToString();

        if (uncoveredTiles.ContainsKey(key))
        {
            Debug.LogWarning("tried to uncover duplicate maptile:"+key);
            return;
        }

        // An uncovered duplicate has already returned above, so GameData's list gets each tile
        // only once through this path.
        CoreSystems.GameData.UncoverMapTile(theTile);
        uncoveredTiles.Add(key, theTile);
        reCalculateStats();
    }

    public AreaConfiguration GetAreaConfiguration(string sceneName)
    {
        initDictionariesIfNeeded();
        // The indexer throws KeyNotFoundException for a scene name that is not in
        // GlobalGameData.areaConfigurations.
        return allAreaConfigurations[sceneName];
    }


    public bool isPowerupTaken(string key)
    {
        initDictionariesIfNeeded();
        if(takenPowerups.ContainsKey(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads GameData directly; fetch items have no cache.
    /// </summary>
    public bool IsCarryingFetchItem()
    {
        return CoreSystems.GameData.carriesFetchItem;
    }

    public PowerupConfiguration CarriedFetchItem(){
        return CoreSystems.GameData.carriedFetchItem;
    }

    public void ClearCarriedFetchItem()
    {
        CoreSystems.GameData.SetCarriedFetchItem(null);
    }

    /// <summary>
    /// Builds the caches first if needed. A powerup key that is already taken makes Add throw,
    /// after GameData has already been appended to.
    /// </summary>
    public void TakePowerup(PowerupConfiguration powerupConf)
    {
        initDictionariesIfNeeded();
        CoreSystems.GameData.TakePowerup(powerupConf);
        takenPowerups.Add(powerupConf.Key, powerupConf);
        updatePlayerData();
        reCalculateStats();
    }

    /// <summary>
    /// Has no cache and no duplicate check, so each call adds one more saved ghost to the stats
    /// count.
    /// </summary>
    public void SaveGhost(string ghostKey)
    {
        CoreSystems.GameData.SaveGhost(ghostKey);
        reCalculateStats();
    }




    /// <summary>
    /// Counts come straight from the list lengths, so repeated entries count each time. With 30 of
    /// 100 tiles, 2 of 10 powerups and 1 of 5 ghosts, the fractions are 0.3, 0.2 and 0.2, and
    /// completion pools all three as 33 / 115 ≈ 0.287 rather than averaging them.
    /// </summary>
    public static GameStats calculateGameStats(GameData gameData)
    {
        GameStats gameStat = new GameStats();

        // maptiles
        gameStat.MapTilesTotal = CoreSystems.GlobalGameData.allValidMapTiles.Count;
        gameStat.MapTilesUncovered = gameData.uncoveredMapTiles.Count;
        gameStat.MapExplorationPercentage = (float)gameStat.MapTilesUncovered / (float)gameStat.MapTilesTotal;

        // powerups
        gameStat.PowerupsTotal = CoreSystems.GlobalGameData.powerupConfigurations.Count;
        gameStat.PowerupsTaken = gameData.takenPowerups.Count;
        gameStat.PowerupsPercentage = (float)gameStat.PowerupsTaken / (float)gameStat.PowerupsTotal;

        gameStat.GhostsTotal = CoreSystems.GlobalGameData.ghostKeys.Count;
        gameStat.GhostsSaved = gameData.savedGhostKeys.Count;
        gameStat.GhostsPercentage = (float)gameStat.GhostsSaved / (float)gameStat.GhostsTotal;

        gameStat.CompletionPercentage = (float)(gameStat.MapTilesUncovered + gameStat.PowerupsTaken + gameStat.GhostsSaved) /
            (float)(gameStat.MapTilesTotal + gameStat.PowerupsTotal + gameStat.GhostsTotal);

        return gameStat;

    }

    private void reCalculateStats()
    {
        gameStats = calculateGameStats(CoreSystems.GameData);
    }

    public bool getFlagState(string key)
    {
        initDictionariesIfNeeded();
        
        if(flagStates.ContainsKey(key))
        {
            return flagStates[key];
        }
        
        return false;
    }

    /// <summary>
    /// Setting true on a key that is present, or false on one that is absent, does nothing; the
    /// cache and GameData change together only on a real change.
    /// </summary>
    public void setFlagState(string key, bool state)
    {
        initDictionariesIfNeeded();
        if (state)
        {
            if (flagStates.ContainsKey(key))
            {
            }
            else
            {
                flagStates.Add(key, state);
                CoreSystems.GameData.addFlag(key);
            }
            
        }
        else
        {
            if (flagStates.ContainsKey(key))
            {
                flagStates.Remove(key);
                CoreSystems.GameData.removeFlag(key);
            }
            else
            {
            }
            
        }
    }

    public void UncoverTeleporterRoom(int index, string sceneName)
    {
        CoreSystems.GameData.UncoverTeleporterRoom(index, sceneName);
    }

    /// <summary>
    /// Reads GameData's list directly; the result is true only with two or more rooms found.
    /// </summary>
    public bool hasAtLeastTwoTeleportRooms()
    {
        return CoreSystems.GameData.teleportRoomsFound.Count > 1;
    }

    /// <summary>
    /// Picks the found room with the smallest index above currentIndex, and if there is none, wraps
    /// to the smallest index below it; the current room itself is never chosen. With rooms 1, 4 and
    /// 7 found, index 4 leads to 7 and index 7 leads to 1.
    /// </summary>
    public string getNextTeleportRoom(int currentIndex)
    {
        Debug.Log("Time to teleport! Current tp room index is:" + currentIndex);
        TeleporterRoom nextRoom = null;
        foreach (TeleporterRoom candidateRoom in CoreSystems.GameData.teleportRoomsFound)
        {
            if (candidateRoom.index > currentIndex)
            {
                if (nextRoom == null)
                {
                    nextRoom = candidateRoom;
                }
                else if (candidateRoom.index < nextRoom.index)
                {
                    nextRoom = candidateRoom;
                }
            }
        }

        // no room found, go back to start
        if (nextRoom == null)
        {
            foreach (TeleporterRoom candidateRoom in CoreSystems.GameData.teleportRoomsFound)
            {
                if (candidateRoom.index < currentIndex)
                {
                    if (nextRoom == null)
                    {
                        nextRoom = candidateRoom;
                    }
                    else if (candidateRoom.index < nextRoom.index)
                    {
                        nextRoom = candidateRoom;
                    }
                }
            }
        }

        return nextRoom.sceneName;
    }

}
