/*
 * Drives the tile-based map screen. Start takes the tk2dTileMap on this object, registers it as
 * CoreSystems.MapManager, keeps it and its helper objects alive across scene loads, and hides the
 * map camera. init then clears fog for every tile GameData lists as uncovered and builds the mesh
 * once. ShowMapScreen and HideMapScreen toggle the map camera and the OnGUI overlay together.
 * Player and marker positions arrive as tiles and are placed at 8 world units per tile, and the
 * marker's state is mirrored into GameData so it can be saved. KeyChanged forwards flag changes to
 * every MapMarker.
 */
using UnityEngine;

public class MapManager : UIComponent {

	private tk2dTileMap tileMap;
	private tk2dRuntime.TileMap.Layer fogLayer;
	
	public GameObject mapMarker;
	public Tile2 mapMarkerTilePosition;
	/// <summary>
	/// Captured in Start from the marker's placed position; the marker returns here when the player
	/// reaches it.
	/// </summary>
	public Vector3 mapMarkerNeutralPosition;
	
	public GameObject playerIndicator;
	public Camera mapCamera;
	
	public GameObject tileMapRenderData;
	
	public GameObject backDrop;
	public AudioClip menuBlip;
	
	public MapMarker[] mapMarkers;
	
	/// <summary>
	/// Set by ShowMapScreen and cleared by HideMapScreen; OnGUI draws the overlay only while it is
	/// true.
	/// </summary>
	private bool renderMapScreen;
	
	void Start () {
		tileMap = this.gameObject.GetComponent<tk2dTileMap>();
	
		mapMarkerNeutralPosition 		= mapMarker.transform.position;
		

		CoreSystems.MapManager = this;
		
		// These objects survive scene loads along with this one, and OnDestroy destroys each of
		// them explicitly.
		GameObject.DontDestroyOnLoad(this.gameObject);
		GameObject.DontDestroyOnLoad(playerIndicator.gameObject);
		GameObject.DontDestroyOnLoad(mapMarker.gameObject);
		GameObject.DontDestroyOnLoad(mapCamera.gameObject);
		GameObject.DontDestroyOnLoad(tileMapRenderData.gameObject);
		GameObject.DontDestroyOnLoad(backDrop.gameObject);
			
		// The map view stays hidden until ShowMapScreen enables the camera.
		mapCamera.enabled = false;
		init();
	}
	
	public void KeyChanged(string key) {
		foreach(MapMarker marker in mapMarkers)  {
			marker.keyChanged(key);
		}
	}
	
	void OnDestroy() {
		Destroy(playerIndicator.gameObject);
		Destroy(mapMarker.gameObject);
		if(mapCamera != null) {
			Destroy(mapCamera.gameObject);
		}
		Destroy(tileMapRenderData.gameObject);
		Destroy(backDrop.gameObject);
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Returns before touching the tile map if GameData is missing, so fogLayer stays unassigned
	/// and no mesh is built.
	/// </summary>
	private void init() {		
		// Also, make sure GameData has been loaded.
		if(CoreSystems.GameData == null) {
			Debug.LogError("MapManager: No gamedata existed!");
			return;
		}
			
		foreach(tk2dRuntime.TileMap.Layer layer in tileMap.Layers) {
			// Only the layer whose GameObject is named "fog" is treated as fog; saved uncovered
			// tiles are applied to it one cell at a time.
			if(layer.gameObject.name == "fog") {
				fogLayer = layer;
				
				// Render only changed tiles
				foreach(Tile2 uncovered in CoreSystems.GameData.uncoveredMapTiles) {
					uncoverTile(uncovered);
				}
			}
		}

		// The mesh is rebuilt once after all cells change, not once per tile.
		tk2dRuntime.TileMap.RenderMeshBuilder.Build(tileMap, false, false);		
	}
	
	public void ShowMapScreen() {
		renderMapScreen = true;
		mapCamera.enabled = true;
	}
	
	public void HideMapScreen() {
		renderMapScreen = false;
		mapCamera.enabled = false;
	}
	
	void triggerButtonSound() {
		// The blip plays only when a player object exists, and it is placed at the player's
		// position before going through SoundManager's range-checked path.
		if(CoreSystems.GameMaster.PlayerObject != null) {
			CoreSystems.SoundManager.PlaySoundEffect(menuBlip, CoreSystems.GameMaster.PlayerObject.transform.position);
		}
	}
	
	void OnGUI() {
		if(renderMapScreen) {
			BeginTopArea();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();			
			GUILayout.Label("MAP", CoreSystems.GuiSkin.label);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			EndTopArea();
			
			BeginBottomArea();
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("QUIT GAME", CoreSystems.GuiSkin.button)) {
				Debug.Log("QUIT GAME");
				triggerButtonSound();
				// The screen fades to black and the return state is set before quitToMenu is
				// called.
				CoreSystems.PlayerCamera.GetComponent<FadeUtil>().GoBlack();
				CoreSystems.CurrentGameInfo.state = ReturnToMenuState.Normal;
				CoreSystems.GameMaster.quitToMenu();
			}
			GUILayout.FlexibleSpace();
			// The fraction is scaled by 100 and formatted to two decimals, e.g. 0.4567 shows as
			// "Total Completion: 45.67 %".
			GUILayout.Label("Total Completion: "+string.Format("{0:0.00}",(CoreSystems.GameMaster.stats.CompletionPercentage*100))+" %", CoreSystems.GuiSkin.textField);			
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("RESUME", CoreSystems.GuiSkin.button)) {
				Debug.Log("RESUME");
				triggerButtonSound();
				CoreSystems.GameMaster.ResumeGame();
			}			
			GUILayout.EndHorizontal();
			EndBottomArea();

		}
	}
	
	/// <summary>
	/// Single-tile entry point: unlike init, this rebuilds the whole mesh after every call.
	/// </summary>
	public void UncoverTile(Tile2 tile) {
		uncoverTile(tile);
		tk2dRuntime.TileMap.RenderMeshBuilder.Build(tileMap, false, false);
	}
	
	/// <summary>
	/// An invalid tile logs a warning and has index 32 written into the fog layer. A valid tile has
	/// its cell set to -1 only when it is not already -1, so repeated calls change nothing.
	/// </summary>
	private void uncoverTile(Tile2 tile) {
		if(!CoreSystems.GameDataUtil.isMapTileValid(tile)) {
			Debug.LogWarning("MapManager: Tile "+tile.x+","+tile.y+" was invalid!");
			fogLayer.SetTile(tile.x, tile.y, 32);
		} else {
			if(fogLayer.GetTile(tile.x, tile.y) != -1 ) {
				fogLayer.SetTile(tile.x, tile.y, -1);
			}
		}
	}
	
	public void UpdatePlayerMapLocation(Tile2 tile) {
		// Tile coordinates are offset from the tile map origin at 8 units per tile, at z -2; e.g.
		// origin (100,50) and tile (3,4) give (124,82,-2).
		playerIndicator.transform.position = new Vector3(tileMap.transform.position.x + (8 * tile.x), tileMap.transform.position.y + (8 * tile.y), -2f);
		// Both positions come from the same formula, so Unity's tolerant Vector3 equality matches
		// when the player stands on the marked tile. The marker then returns to neutral and is
		// erased from GameData.
		if(playerIndicator.transform.position == mapMarker.transform.position) {
			mapMarker.transform.position 				= mapMarkerNeutralPosition;
			mapMarkerTilePosition						= null;
			CoreSystems.GameData.hasMapMarker 		= false;
			CoreSystems.GameData.mapMarkerPosition 	= null;
		}
	}
	
	/// <summary>
	/// The tile is stored both here and in GameData so the marker persists, using the same
	/// 8-units-per-tile placement as the player indicator.
	/// </summary>
	public void UpdateMapMarkerLocation(Tile2 tile) {
		mapMarkerTilePosition = tile;
		mapMarker.transform.position = new Vector3(tileMap.transform.position.x + (8 * tile.x), tileMap.transform.position.y + (8 * tile.y), -2f);
		CoreSystems.GameData.hasMapMarker 		= true;
		CoreSystems.GameData.mapMarkerPosition 	= tile;
	}

}
