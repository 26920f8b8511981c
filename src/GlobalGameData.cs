using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity saves these public fields by name; renaming one loses Inspector values.
/// </summary>
public class GlobalGameData : MonoBehaviour
{
    // Meta fields

    public string time;


    // General Level Data

    public List<Tile2> allValidMapTiles; // all map tiles which can contain smaller tiles

    /// <summary>
    /// Element types must be serializable for Unity to save these.
    /// </summary>
    public List<AreaConfiguration> areaConfigurations;

	public List<PowerupConfiguration> powerupConfigurations;



    // Specific to each level; the keys that the ghost had to pick up

    public List<string> ghostKeys;


    // number of gold coins in game

    public int totalGoldValue;
    public int totalGoldHarvest;
    public string goldHarvestScenes;
    public int totalSmallGoldArtifacts;
    public string smallArtifactsScenes;
    public int totalLargeGoldArtifacts;
    public string largeArtifactsScenes;

}
