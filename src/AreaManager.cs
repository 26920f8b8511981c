/*
 * Serializable data for an area: its scene, a background scene, and a list of entrance points that
 * each pair an index with a position.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AreaConfiguration {
	public string SceneName;
	public string BackgroundScene;
	public List<AreaEntranceConfiguration> EntrancePoints;
}

[System.Serializable]
public class AreaEntranceConfiguration {
	public int EntranceIndex;
	public Vector3 position;
}
