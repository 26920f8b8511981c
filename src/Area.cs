/*
 * Acts as the controller for one scene. On Start it finds the tile map and its layers named "1"
 * and "2", strips powerups already taken, links door and button configurations to their objects,
 * registers a teleporter room, and makes itself the game master's current area. It then runs an
 * endless coroutine that pulses a scanner effect on the registered destructible walls one at a
 * time. It also answers camera-bound, powerup and tile-removal requests for other components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class Area : MonoBehaviour {
    
    /// <summary>
    /// Set while a scene change is under way, so exit triggers only log instead of starting another
    /// one. Start clears it for each newly loaded area.
    /// </summary>
    private bool loadLevelLock = false;
	
	public string SceneName;
	public string BackgroundScene;
	
	public AudioClip AreaMusic;
    public MusicTrackKey musicTrackKey = MusicTrackKey.GuardonSanctum;
	
	
	public GameObject AreaParticleEffectPrefab;

    public AreaSettings areaSettings = null;
    
    public List<ExitAreaConfiguration> ExitPoints;
    public List<EntranceArea> EntrancePoints;
	
	public List<PowerupConfiguration> Powerups;
	public List<FluidBody> FluidBodies;
    
    public Mechanics Mechanics;

    public Tile2 worldMapAnchor;
 
    private tk2dTileMap tileMap = null;
    private tk2dRuntime.TileMap.Layer layer1 = null;
    private tk2dRuntime.TileMap.Layer layer2 = null;

    /// <summary>
    /// When set, Start loads BackgroundScene additively.
    /// </summary>
    public bool debugLoadBackground = false;


    public bool LoadLevelLock {
        get {
            return loadLevelLock;
        }
        set {
            loadLevelLock = value;
        }
    }
 
    public tk2dTileMap TileMap {
        get {
            return tileMap;
        }
    }


    /// <summary>
    /// Created by the first AddDestructibleWall call, so it stays null in an area without walls.
    /// The scanner loop checks for that.
    /// </summary>
    private List<DestructibleWall> destructibleWalls = null;

    /// <summary>
    /// Round-robin cursor for the scanner. It is wrapped back to 0 before use because walls may
    /// have been removed since the last pulse.
    /// </summary>
    private int lastWallScannerIndex = 0;

    public void AddDestructibleWall(DestructibleWall wall) {
        if (destructibleWalls == null) {
            destructibleWalls = new List<DestructibleWall>();
        }
        destructibleWalls.Add(wall);
    }

    public void RemoveDestructibleWall(DestructibleWall wall) {
        if (destructibleWalls != null) {
            if (destructibleWalls.Contains(wall)) {
                destructibleWalls.Remove(wall);
            }
        }
    }



    public void Start()
    {
        Debug.Log("----- " + SceneName + " -----");

        loadLevelLock = false;

        tileMap = this.gameObject.GetComponent<tk2dTileMap>();

        // Layers are matched by GameObject name. RemoveTile needs both a layer "1" and a layer "2"
        // to have been found here.
        foreach (tk2dRuntime.TileMap.Layer layer in tileMap.Layers)
        {
            if (layer.gameObject.name == "1")
            {
                layer1 = layer;
            }

            if (layer.gameObject.name == "2")
            {
                layer2 = layer;
            }
        }
        
        clearTakenPowerups ();
        
        initializeFluidBodies();
        initializeMechanics();
        initializeTeleporterRoom();
        
        // From here on, other components such as ExitArea and BreakableCrystal reach this area
        // through CoreSystems.GameMaster.CurrentArea.
        CoreSystems.GameMaster.CurrentArea = this;
        
        checkFlagListeners();
        
        
        if (debugLoadBackground) {
            Application.LoadLevelAdditive(BackgroundScene);   
        }

        StartCoroutine(WallScannerLoop());
    }

    /// <summary>
    /// The pulse interval is 5 seconds divided by the wall count, but never below 0.15 s. With 2
    /// walls it is 2.5 s; with 50 walls, 5/50 = 0.1 is raised to 0.15 s. Each pulse visits the next
    /// wall, spawning its effect only if the player has the scanner and the wall is within hearing
    /// range. The counter resets on every pulse either way.
    /// </summary>
    private IEnumerator WallScannerLoop() {
        float counter = 0.0f;
        while (true) { 
            counter += Time.deltaTime;
            if (destructibleWalls != null) {
                if (destructibleWalls.Count > 0) {
                    if (counter > Mathf.Max(5.0f / destructibleWalls.Count , 0.15f)) {
                        counter = 0.0f;
                        if (CoreSystems.PlayerData.HasWallScanner) {
                            if (lastWallScannerIndex >= destructibleWalls.Count) {
                                lastWallScannerIndex = 0;
                            }
                            DestructibleWall wall = destructibleWalls[lastWallScannerIndex];
                            lastWallScannerIndex++;
                            if (wall.wallScannerEffect != null) {
                                if (CoreSystems.SoundManager.isInHearingRange(wall.transform.position)) {
                                    Instantiate(wall.wallScannerEffect, wall.transform.position + new Vector3(0.0f,0.0f,-5.0f), Quaternion.identity);
                                }
                            }
                        }
                    }
                }
            
            }  
            yield return new WaitForEndOfFrame();   
        }
    }
    
    private void initializeTeleporterRoom() {
        if (areaSettings.isTeleporterRoom) {
            CoreSystems.GameDataUtil.UncoverTeleporterRoom(areaSettings.teleporterRoomIndex, SceneName);   
        }
    }

    private void initializeMechanics() {	
        foreach (DoorConfiguration dc in this.Mechanics.Doors) {
            dc.Obj.DoorConf = dc;
        }
        foreach (ButtonConfiguration bc in this.Mechanics.Buttons) {
            bc.Obj.ButtonConfig = bc;   
        }
    }

    private void checkFlagListeners() {
        foreach (FlagListener fl in this.Mechanics.flagListeners) {
            fl.CheckFlagListener();  
        }
    }


    private void initializeFluidBodies() {
        foreach (FluidBody fluidBody in FluidBodies) {
             
        }

    }
	
	/// <summary>
	/// Destroys each powerup whose key the saved game data marks as taken, so collected powerups do
	/// not reappear when the area loads again.
	/// </summary>
	private void clearTakenPowerups()
	{
		foreach(PowerupConfiguration pc in Powerups)
		{
			if(CoreSystems.GameDataUtil.isPowerupTaken(pc.Key))
			{
				Destroy(pc.Powerup.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Compares by reference and returns the first match. If the powerup is not listed, it logs a
	/// warning and returns null.
	/// </summary>
	public PowerupConfiguration findPowerupConfiguration(Powerup powerup)
	{
		foreach(PowerupConfiguration pc in Powerups)
		{
			if(pc.Powerup == powerup)
			{
				return pc;		
			}
		}
		
		Debug.LogWarning("Warning: Area (" + SceneName + ") .findPowerupConfiguration(Powerup powerup) found no powerupConfig, nullpointer incoming!");
		return null;
	}
    
    /// <summary>
    /// The anchor is the tile map position shifted 8 units left and down. The size is the tile
    /// count times TILE_SIZE, so a 40 by 20 map with a TILE_SIZE of 16 would give 640 by 320.
    /// </summary>
    public CameraBounds CalculateCameraBounds()
    {
		return new CameraBounds() 
		{
            Anchor = this.tileMap.gameObject.transform.position - new Vector3(8.0f, 8.0f, 0.0f),
            Size = new Vector2(tileMap.width * CoreSystems.Constants.TILE_SIZE,
                               tileMap.height * CoreSystems.Constants.TILE_SIZE)
		};
    }

    /// <summary>
    /// Writes tile index -1 at the same cell on both layers.
    /// </summary>
    public void RemoveTile(Tile2 tile) {
        layer1.SetTile(tile.x, tile.y, -1);
        layer2.SetTile(tile.x, tile.y, -1);
    }
}
