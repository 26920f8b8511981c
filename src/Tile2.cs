using System;

using UnityEngine;

/// <summary>
/// A tile position in whole tiles, on an area's tile map or on the world map. ToString gives
/// "x,y", the key used in save data and lookups.
/// </summary>
[Serializable]
public class Tile2
{
	public int x;
	public int y;

	public Tile2()
	{
	}

	public Tile2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// True when other is the same tile; false for null.
	/// </summary>
	public bool Compare(Tile2 other)
	{
		return other != null && other.x == x && other.y == y;
	}

	public Tile2 getModified(int dx, int dy)
	{
		return new Tile2(x + dx, y + dy);
	}

	/// <summary>
	/// Centre of an area tile in world units (tile x,y sits at x and y times TILE_SIZE), at depth z.
	/// </summary>
	public Vector3 getWorldPosition(float z)
	{
		float size = CoreSystems.Constants.TILE_SIZE;
		return new Vector3(x * size, y * size, z);
	}

	public override string ToString()
	{
		return x + "," + y;
	}
}
