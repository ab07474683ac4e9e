using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world's tiles in six layers, their lighting (sunlight from the top, then the lights) and the
/// camera that the MapLayer children draw from.
/// </summary>
public class Map : MonoBehaviour
{
	public enum MapLayers
	{
		Background,
		Blocks,
		BlockEdges,
		Foreground,
		ForegroundEdges,
		Logic
	}

	public int TileWidth = 30;
	public int TileHeight = 30;
	public int TileTextureWidth = 32;
	public int TileTextureHeight = 32;
	public int TileTexturePaddingX = 1;
	public int TileTexturePaddingY = 1;
	public int TileGridWidth = 100;
	public int TileGridHeight = 50;
	public int TextureWidth = 1024;
	public int TextureHeight = 1024;
	public int CameraX = 0;
	public int CameraY = 0;
	public bool Clip = true;
	public Rect ClipRect = new Rect(0, 0, 28, 21);
	public bool SmoothLighting = true;
	public float blend = 0.5f;
	public bool TestColor = true;
	public Color CurrentColor = Color.white;
	public int SurfaceRow = 20;
	public ushort GroundTile = 932;
	public ushort BackTile = 960;

	public ushort[,,] map;
	public Color[,] mapLighting;
	public List<Light> Lights = new List<Light>();

	public void Init()
	{
		map = new ushort[TileGridWidth, TileGridHeight, 6];
		mapLighting = new Color[TileGridWidth, TileGridHeight];
		Lights.Clear();
	}

	/// <summary>
	/// A new world: open sky down to the surface row, ground blocks from there with a back tile behind.
	/// </summary>
	public void Generate()
	{
		for (int y = SurfaceRow; y < TileGridHeight; y++)
		{
			for (int x = 0; x < TileGridWidth; x++)
			{
				map[x, y, (int)MapLayers.Background] = BackTile;
				map[x, y, (int)MapLayers.Blocks] = GroundTile;
			}
		}
		ResetLighting();
	}

	public void MoveCameraTo(int aX, int aY)
	{
		CameraX = aX;
		CameraY = aY;
		ClipRect.x = aX;
		ClipRect.y = aY;
	}

	public void CustomUpdate()
	{
		ResetLighting();
	}

	public void ResetLighting()
	{
		ApplySunlightRange(0, TileGridWidth);
		ApplyLights();
	}

	public void SetShadow(int aX, int aY)
	{
		ApplySunlightRange(aX, aX + 1);
	}

	/// <summary>
	/// Lights each column from aStartX up to aEndX from the top down to its first block, that block
	/// included; the tiles below it are dark.
	/// </summary>
	public void ApplySunlightRange(int aStartX, int aEndX)
	{
		for (int x = aStartX; x < aEndX; x++)
		{
			Color light = Color.white;
			for (int y = 0; y < TileGridHeight; y++)
			{
				mapLighting[x, y] = light;
				if (map[x, y, (int)MapLayers.Blocks] > 0)
				{
					light = Color.black;
				}
			}
		}
	}

	public void AddLight(int aX, int aY, Color aColor, float aIntensity, int aRange)
	{
		Light l = new Light();
		l.PositionX = aX;
		l.PositionY = aY;
		l.LightColor = aColor;
		l.LightIntensity = aIntensity;
		l.LightRange = aRange;
		Lights.Add(l);
	}

	public void RemoveLight(int aX, int aY)
	{
		Lights.RemoveAll(l => l.PositionX == aX && l.PositionY == aY);
	}

	/// <summary>
	/// Adds each light's colour times its intensity to the tiles around it, fading to nothing at its
	/// range; each channel stays at most 1.
	/// </summary>
	public void ApplyLights()
	{
		foreach (Light l in Lights)
		{
			for (int y = l.PositionY - l.LightRange; y <= l.PositionY + l.LightRange; y++)
			{
				for (int x = l.PositionX - l.LightRange; x <= l.PositionX + l.LightRange; x++)
				{
					float fade = 1f - (float)(Mathf.Abs(x - l.PositionX) + Mathf.Abs(y - l.PositionY)) / l.LightRange;
					if (fade <= 0 || x < 0 || y < 0 || x >= TileGridWidth || y >= TileGridHeight)
					{
						continue;
					}
					float strength = fade * l.LightIntensity;
					mapLighting[x, y].r = System.Math.Min(1f, mapLighting[x, y].r + l.LightColor.r * strength);
					mapLighting[x, y].g = System.Math.Min(1f, mapLighting[x, y].g + l.LightColor.g * strength);
					mapLighting[x, y].b = System.Math.Min(1f, mapLighting[x, y].b + l.LightColor.b * strength);
				}
			}
		}
	}
}
