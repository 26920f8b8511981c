// Small replacement for the 2D Toolkit (tk2d) plug-in, not the real thing: only the members the game's scripts call, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public bool ignoreMaterialChange;
	public Vector3 size = new Vector3(16, 16, 0);   // stand-in only: the sprite's extent, for GetBounds

	// Local bounds: centred on the sprite, as big as size.
	public Bounds GetBounds() { return new Bounds(Vector3.zero, size); }
}

// Plays named clips of a set length (clipNames/clipLengths, else defaultClipLength) in scaled time.
public class tk2dAnimatedSprite : tk2dSprite
{
	public string CurrentClip;
	public float defaultClipLength = 0.5f;
	public List<string> clipNames = new List<string>();
	public List<float> clipLengths = new List<float>();
	[NonSerialized] bool playing;
	[NonSerialized] float elapsed;

	public void Play(string clipName)
	{
		CurrentClip = clipName;
		elapsed = 0;
		playing = true;
	}

	public bool IsPlaying(string clipName) { return playing && clipName == CurrentClip; }

	public void Stop() { playing = false; }

	float ClipLength(string clipName)
	{
		int i = clipNames.IndexOf(clipName);
		return i >= 0 && i < clipLengths.Count ? clipLengths[i] : defaultClipLength;
	}

	void Update()
	{
		if (!playing) return;
		elapsed += Time.deltaTime;
		if (elapsed >= ClipLength(CurrentClip)) playing = false;
	}
}

public class tk2dTileMap : MonoBehaviour
{
	public int width;
	public int height;
	public tk2dRuntime.TileMap.Layer[] Layers = new tk2dRuntime.TileMap.Layer[0];
}

namespace tk2dRuntime.TileMap
{
	// One layer of tiles: an int grid, -1 where empty. It grows to fit SetTile.
	[Serializable]
	public class Layer
	{
		public GameObject gameObject;
		[SerializeField] int width;
		[SerializeField] int height;
		[SerializeField] int[] tiles = new int[0];

		public Layer() { }

		// Stand-in only: an empty grid of this size.
		public Layer(int width, int height) { Resize(width, height); }

		public int GetTile(int x, int y)
		{
			return x >= 0 && y >= 0 && x < width && y < height ? tiles[y * width + x] : -1;
		}

		// -1 clears the cell.
		public void SetTile(int x, int y, int tile)
		{
			if (x < 0 || y < 0) return;
			if (x >= width || y >= height)
			{
				if (tile == -1) return;
				Resize(Math.Max(width, x + 1), Math.Max(height, y + 1));
			}
			tiles[y * width + x] = tile;
		}

		void Resize(int w, int h)
		{
			int[] t = new int[w * h];
			Array.Fill(t, -1);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					t[y * w + x] = tiles[y * width + x];
			tiles = t;
			width = w;
			height = h;
		}
	}

	public static class RenderMeshBuilder
	{
		// The real one rebuilds the tile mesh; here there is nothing to draw.
		public static void Build(tk2dTileMap tileMap, bool editMode, bool forceBuild) { }
	}
}
