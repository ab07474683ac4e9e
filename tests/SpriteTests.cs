/*
 * Drives the player through its quick-slot items and checks the effect each one has on tiles,
 * lights and sprites. ClickTile turns a tile position into a mouse command, and "frames" advances
 * the game so that the queued task can run. Most tests use tile column 1 beside the player, at or
 * just above the surface row.
 */
using UnityEngine;
using Xunit;

public class SpriteTests : Host
{
	[Fact]
	public void QuickSlotEquipsItsItem()
	{
		PlayWorld1();
		Assert.Equal("player", Game.player.Item.Name);
		Run("click QuickSlot2");
		Assert.Equal("pickaxe", Game.player.Item.Name);
		Assert.False(GameObject.Find("QuickSlot2").GetComponent<UnityEngine.UI.Button>().interactable);
	}

	[Fact]
	public void PickaxeDigsTheBlockBesideThePlayerAfter180Hits()
	{
		PlayWorld1();
		Run("click QuickSlot2");
		ClickTile(1, Map.SurfaceRow);
		Run("frames 90");
		// The block is still there after 90 frames, and the shatter effect is showing while the
		// dig is in progress.
		Assert.True(Map.map[1, Map.SurfaceRow, 1] > 0);
		Assert.NotNull(GameObject.Find("BlockShatter(Clone)"));
		Run("frames 90");
		Assert.Equal(0, Map.map[1, Map.SurfaceRow, 1]);
		// Digging clears both layers 1 and 2, after which light reaches the row below.
		Assert.Equal(0, Map.map[1, Map.SurfaceRow, 2]);
		Assert.Null(GameObject.Find("BlockShatter(Clone)"));
		Assert.Equal(Color.white, Map.mapLighting[1, Map.SurfaceRow + 1]);
	}

	[Fact]
	public void RockBuildsItsBlockOnAnEmptyTile()
	{
		PlayWorld1();
		Run("click QuickSlot5");
		ClickTile(1, Map.SurfaceRow - 1);
		Run("frames 1");
		Assert.Equal(932, Map.map[1, Map.SurfaceRow - 1, 1]);
		// The new block in the air shades the surface tile under it.
		Assert.Equal(Color.black, Map.mapLighting[1, Map.SurfaceRow]);
	}

	[Fact]
	public void TorchGoesInFrontOfABlockWithALightInTheCurrentColour()
	{
		PlayWorld1();
		// "key 2" selects the colour red, which is what the torch light takes on.
		Run("key 2", "click QuickSlot7");
		ClickTile(1, Map.SurfaceRow);
		Run("frames 1");
		// The torch is placed on layer 3, in front of the existing block.
		Assert.Equal(928, Map.map[1, Map.SurfaceRow, 3]);
		Assert.Equal(Color.red, Assert.Single(Map.Lights).LightColor);
		Color below = Map.mapLighting[1, Map.SurfaceRow + 1];
		Assert.True(below.r > 0.8f && below.g == 0);
	}

	[Fact]
	public void SwordKillsTheBlobOnTheClickedTile()
	{
		PlayWorld1();
		Blob blob = Game.blob;
		// This places the blob one tile to the right of the origin, at the player's height, so
		// that it sits on tile column 1.
		blob.MoveTo(Map.TileWidth, Game.player.PositionY);
		Run("click QuickSlot4", "frames 1");
		ClickTile(1, Map.SurfaceRow - 1);
		Run("frames 1");
		Assert.DoesNotContain(blob, Game.sprites);
		// Unity's bool conversion reports false once the blob's object has been destroyed.
		Assert.False(blob);
	}

	[Fact]
	public void PlayerWalksToTheClickedColumn()
	{
		PlayWorld1();
		ClickTile(6, Map.SurfaceRow - 1);
		Run("frames 70");
		Assert.Equal(6, Game.player.PositionXTile);
		Assert.Equal(Map.SurfaceRow - 1, Game.player.PositionYTile);
		Assert.Null(Game.player.CurrentTask);
	}

	[Fact]
	public void BlobsComeInBatchesOfTenAndLandOnTheGround()
	{
		Run("click Worlds", "click World1", "frames 62");
		// After 62 frames the count is 11: the player and a first batch of 10 blobs.
		Assert.Equal(11, Game.sprites.Count);
		Run("frames 130");
		Assert.Equal(11, Game.sprites.Count);
		foreach (Sprite spr in Game.sprites)
		{
			Assert.Equal((Map.SurfaceRow - 1) * Map.TileHeight, spr.PositionY);
		}
		Game.blob.Kill();
		Run("frames 61");
		// Killing one blob leaves 10, and the next batch brings the total to 20.
		Assert.Equal(20, Game.sprites.Count);
	}

	[Fact]
	public void TaskOutOfReachTimesOut()
	{
		PlayWorld1();
		Run("click QuickSlot2");
		ClickTile(5, Map.SurfaceRow + 8);
		// The task is still held at 119 frames, is dropped by 121, and leaves the block undug.
		Run("frames 119");
		Assert.NotNull(Game.player.CurrentTask);
		Run("frames 2");
		Assert.Null(Game.player.CurrentTask);
		Assert.True(Map.map[5, Map.SurfaceRow + 8, 1] > 0);
	}
}
