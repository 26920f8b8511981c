using System;
using System.Xml.Serialization;

using UnityEngine;

/// <summary>
/// One powerup of the world. Key identifies it in save data; Powerup is the pickup in its area's
/// scene and is not saved.
/// </summary>
[Serializable]
public class PowerupConfiguration
{
	public string Key;
	public PowerupType PowerupType;
	public string FetchItemSpritePrefabName;

	[XmlIgnore]
	public Powerup Powerup;
}
