/*
 * A serializable save record for one slot: public fields hold the progress, and most mutators
 * change them and raise a private dirty flag that Dirty reports and ClearDirty resets. Each list
 * is created on its first add if it is null, so data loaded without a list still accepts
 * additions. init creates four of the lists at once and leaves teleportRoomsFound to this lazy
 * creation. TeleporterRoom records a found teleporter by its index and scene name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TeleporterRoom{

    public int index;
    public string sceneName;
}

[System.Serializable]
public class GameData
{

    public GameData()
    {

    }

    // private variables
    private bool dirty = false;
    // Savegame
    public bool NewGame = true;


    public int NumberOfSaves = 0;
    public bool GameCompleted = false;
    public string character;
    public string suit;
    public bool isHardCoreGame;
    public bool isSpeedRunGame;
    public int hp;
    public int gold;
    public int grenades;
    public int soulstones;
    public int selectedHammerIndex;
    public string AreaSceneName;
    public int AreaEntranceIndex = -1;
    public float elapsedGameTime;
    public bool hasMapMarker;
    public Tile2 mapMarkerPosition;
    public List<Tile2> uncoveredMapTiles;
    public List<PowerupConfiguration> takenPowerups;
    public List<string> savedGhostKeys;
    public List<TeleporterRoom> teleportRoomsFound;

    public PowerupConfiguration carriedFetchItem;
    public bool carriesFetchItem;

    public List<string> flags;

    public void LogGameData()
    {
        Debug.Log("GameData ghostkeys:"+savedGhostKeys.Count);
    }


    public bool Dirty
    {
        get
        {
            return dirty;
        }
    }

    public void ClearDirty()
    {
        dirty = false;
    }


    /// <summary>
    /// Matches the stored string against the enum names that startNewGame writes with ToString. Any
    /// other value, null included, logs a warning and gives CharA.
    /// </summary>
    public Character getCharacter()
    {
        if (character == Character.CharA.ToString())
        {
            return Character.CharA;
        }
        else if (character == Character.CharB.ToString())
        {
            return Character.CharB;
        }
        else
        {
            Debug.LogWarning("found no valid character for string:" + character);
            return Character.CharA;
        }
    }

    public void SetMapMarker(bool mapMarkerActive, Tile2 theMapMarkerPosition)
    {
        hasMapMarker = mapMarkerActive;
        mapMarkerPosition = theMapMarkerPosition;
        dirty = true;
    }

    public void SetGameOptions(string theCharacter, string theSuit, bool theHardCoreGame, bool theSpeedRunGame, int theHp)
    {
        character = theCharacter;
        suit = theSuit;
        isHardCoreGame = theHardCoreGame;
        isSpeedRunGame = theSpeedRunGame;
        hp = theHp;
        dirty = true;
    }

    /// <summary>
    /// Grenades come before gold in the parameter list, but each value is stored in its matching
    /// field.
    /// </summary>
    public void SetSavePoint(string sceneName, int entranceIndex,  float currentGameTime, int theHp, int theGrenades, int theGold, int theSelectedHammerIndex, int theSoulStones)
    {
        AreaSceneName = sceneName;
        AreaEntranceIndex = entranceIndex;
        elapsedGameTime = currentGameTime;
        hp = theHp;
        gold = theGold;
        grenades = theGrenades;
        selectedHammerIndex = theSelectedHammerIndex;
        soulstones = theSoulStones;
        dirty = true;
    }

    public void SetGameCompleted()
    {
        GameCompleted = true;
        dirty = true;
    }

    public void ClearNewGame()
    {
        NewGame = false;
        dirty = true;
    }

    public void init()
    {
        savedGhostKeys = new List<string>();
        uncoveredMapTiles = new List<Tile2>();
        takenPowerups = new List<PowerupConfiguration>();
        flags = new List<string>();
    }

    /// <summary>
    /// There is no duplicate check here; GameDataUtil.UncoverMapTile rejects tiles it already has
    /// before calling this.
    /// </summary>
    public void UncoverMapTile(Tile2 tile)
    {
        if(uncoveredMapTiles == null)
        {
            uncoveredMapTiles = new List<Tile2>();
        }

        uncoveredMapTiles.Add(tile);
        dirty = true;
    }

    

    public void TakePowerup(PowerupConfiguration powerup)
    {
        if (takenPowerups == null)
        {
            takenPowerups = new List<PowerupConfiguration>();
        }

        takenPowerups.Add(powerup);
        dirty = true;
    }

    public void SaveGhost(string ghostKey)
    {
        if (savedGhostKeys == null)
        {
            savedGhostKeys = new List<string>();
        }

        savedGhostKeys.Add(ghostKey);
        dirty = true;
    }

    /// <summary>
    /// A room is skipped if either its index or its scene name is already recorded. With (2,"X")
    /// stored, calling with (5,"X") adds nothing, and dirty is left unchanged.
    /// </summary>
    public void UncoverTeleporterRoom(int index, string sceneName)
    {
        if (teleportRoomsFound == null)
        {
            teleportRoomsFound = new List<TeleporterRoom>();
        }

        foreach (TeleporterRoom theFoundRoom in teleportRoomsFound)
        {
            if (theFoundRoom.index == index || theFoundRoom.sceneName == sceneName)
            {
                return;
            }
        }

        TeleporterRoom room = new TeleporterRoom();
        room.index = index;
        room.sceneName = sceneName;
        teleportRoomsFound.Add(room);
        dirty = true;
    }

    /// <summary>
    /// carriesFetchItem always mirrors whether carriedFetchItem is non-null.
    /// </summary>
    public void SetCarriedFetchItem(PowerupConfiguration fetchItem)
    {
        carriedFetchItem = fetchItem;       
        if (fetchItem != null)
        {
            carriesFetchItem = true;
        }
        else
        {
            carriesFetchItem = false;
        }       
        dirty = true;
    }

    /// <summary>
    /// Appends even if the key is already present; GameDataUtil.setFlagState checks its cache first
    /// so that it never adds a duplicate.
    /// </summary>
    public void addFlag(string key)
    {
        if (flags == null)
        {
            flags = new List<string>();
        }

        flags.Add(key);
        dirty = true;
    }

    /// <summary>
    /// List.Remove drops only the first matching entry. Dirty is raised even when the key was
    /// absent, but not when the list is null.
    /// </summary>
    public void removeFlag(string key)
    {
        if (flags == null)
        {
            return;
        }
        flags.Remove(key);
        dirty = true;
    }
}
