/*
 * Checks World1's generated tiles, the lighting grid, the Blocks layer mesh and save/load by key.
 * Each test first lets the player land. The tests read Map.map (indexed x, y, layer) and
 * Map.mapLighting (x, y) directly. Lighting is recomputed only when ResetLighting runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MapTests : Host
{
	[Fact]
	public void NewWorldHasSkyGroundAndLitAir()
	{
		PlayWorld1();
		Assert.Equal(0, Map.map[5, Map.SurfaceRow - 1, 1]);
		Assert.True(Map.map[5, Map.SurfaceRow, 1] > 0);
		Assert.True(Map.map[5, Map.SurfaceRow, 0] > 0);
		Assert.Equal(Color.white, Map.mapLighting[5, 0]);
		Assert.Equal(Color.white, Map.mapLighting[5, Map.SurfaceRow]);
		// Open sky and the surface row are fully lit, and the row just under the surface is black.
		Assert.Equal(Color.black, Map.mapLighting[5, Map.SurfaceRow + 1]);
	}

	[Fact]
	public void LightBrightensTilesAroundItUntilRemoved()
	{
		PlayWorld1();
		Map.AddLight(10, 30, Color.red, 1f, 4);
		Map.AddLight(10, 30, Color.red, 1f, 4);
		// AddLight has no visible effect until ResetLighting rebuilds mapLighting.
		Map.ResetLighting();
		Assert.Equal(new Color(1, 0, 0), Map.mapLighting[10, 30]);
		Assert.Equal(new Color(1, 0, 0), Map.mapLighting[11, 30]);
		// With range 4 the light drops to half red three tiles away and to black at four.
		Assert.Equal(new Color(0.5f, 0, 0), Map.mapLighting[13, 30]);
		Assert.Equal(Color.black, Map.mapLighting[14, 30]);

		Map.RemoveLight(10, 30);
		Map.ResetLighting();
		// One RemoveLight leaves Lights empty, even though the same light was added twice.
		Assert.Empty(Map.Lights);
		Assert.Equal(Color.black, Map.mapLighting[10, 30]);
	}

	[Fact]
	public void LayerMeshCarriesTileUvsAndLighting()
	{
		PlayWorld1();
		Mesh blocks = GameObject.Find("Blocks").GetComponent<MeshFilter>().sharedMesh;
		// The clipped mesh has one quad per visible tile, 28 columns by 21 rows, each with 4
		// vertices and 6 triangle indices.
		Assert.Equal(28 * 21 * 4, blocks.vertices.Length);
		Assert.Equal(28 * 21 * 6, blocks.triangles.Length);
		int startY = Map.CameraY / Map.TileHeight;
		// Quads are laid out row by row from the camera's first row, so this is column 2 of the
		// surface row, times 4 vertices per quad.
		int quad = ((Map.SurfaceRow - startY) * 28 + 2) * 4;
		// The ground tile's index picks a cell in a 32 by 32 atlas, giving u = (index % 32) / 32
		// and v = (index / 32) / 32.
		Assert.Equal((Map.GroundTile % 32) / 32f, blocks.uv[quad].x, 0.002);
		Assert.Equal((Map.GroundTile / 32) / 32f, blocks.uv[quad].y, 0.002);
		// Subtracting 28 * 4 steps back one row to the lit sky, and adding 2 * 28 * 4 steps
		// forward two rows to the dark ground.
		Assert.Equal(Color.white, blocks.colors[quad - 28 * 4]);
		Assert.Equal(Color.black, blocks.colors[quad + 2 * 28 * 4]);
		Assert.Equal(30f / 1024f, blocks.uv[quad + 1].x - blocks.uv[quad].x, 6);
		Assert.Null(GameObject.Find("Logic").GetComponent<MeshFilter>().sharedMesh.colors);

		// With the player near the right edge, only 17 columns remain to draw.
		Game.player.PositionX = Map.TileGridWidth * Map.TileWidth - 100;
		Run("frames 1");
		Assert.Equal(17 * 21 * 4, blocks.vertices.Length);
		Map.Clip = false;
		Run("frames 1");
		// Turning Clip off draws a quad for every tile, 100 * 50 of them.
		Assert.Equal(100 * 50 * 4, blocks.vertices.Length);
	}

	[Fact]
	public void KeysSaveAndLoadTilesLightingAndLights()
	{
		PlayWorld1();
		Map.map[3, 3, 1] = 7;
		Map.AddLight(10, 30, Color.green, 0.5f, 3);
		Map.ResetLighting();
		Run("key s 6");
		ushort[,,] tiles = (ushort[,,])Map.map.Clone();
		Color[,] lighting = (Color[,])Map.mapLighting.Clone();

		Map.map[3, 3, 1] = 0;
		Map.map[4, 30, 2] = 9;
		Run("key l 6");
		// Splitting on the message gives two parts only if it was printed exactly once.
		Assert.Equal(2, Output.Split("SAVE GAME").Length);
		Assert.Equal(2, Output.Split("LOAD GAME").Length);
		Assert.Equal(tiles, Map.map);
		Assert.True(Map.mapLighting[10, 30].g > 0.4f);
		for (int y = 0; y < Map.TileGridHeight; y++)
		{
			for (int x = 0; x < Map.TileGridWidth; x++)
			{
				// The reloaded green channel may differ from the saved one by up to 1/255 per
				// tile.
				Assert.InRange(lighting[x, y].g - Map.mapLighting[x, y].g, 0f, 1f / 255f);
			}
		}
		Light l = Assert.Single(Map.Lights);
		Assert.Equal(new List<float> { 10, 30, 0, 1, 0, 0.5f, 3 }, new List<float> { l.PositionX, l.PositionY, l.LightColor.r, l.LightColor.g, l.LightColor.b, l.LightIntensity, l.LightRange });
	}
}
