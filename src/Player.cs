using UnityEngine;

/// <summary>
/// The sprite the person plays: it runs a blob's steps, keeps the camera on itself and turns a click
/// into a Task for the equipped item.
/// </summary>
public class Player : Blob
{
	public InventoryItem Item;
	public int ScreenWidth = 800;
	public int ScreenHeight = 600;

	public void LoadMove(int aX, int aY)
	{
		MoveTo(aX, aY);
	}

	public void SetItem(InventoryItem aItem)
	{
		Item = aItem;
	}

	public override void CustomUpdate()
	{
		base.CustomUpdate();
		game.map.MoveCameraTo(PositionX - ScreenWidth / 2, PositionY - ScreenHeight / 2);
		if (Input.GetMouseButtonDown(0))
		{
			Click(Input.mousePosition);
		}
	}

	/// <summary>
	/// Turns a screen point into a tile, the inverse of UpdateForCameraPosition, and starts the item's task there.
	/// </summary>
	private void Click(Vector3 aScreen)
	{
		Map map = game.map;
		int x = (int)aScreen.x - ((int)map.transform.position.x - map.CameraX);
		int y = (int)map.transform.position.y + map.CameraY + map.TileHeight - (int)aScreen.y;
		if (Item == null || x < 0 || y < 0 || x >= map.TileGridWidth * map.TileWidth || y >= map.TileGridHeight * map.TileHeight)
		{
			return;
		}
		Task task = new Task();
		task.TileX = x / map.TileWidth;
		task.TileY = y / map.TileHeight;
		task.Item = Item;
		if (Item.Name == "player")
		{
			task.Type = Task.TaskTypes.Move;
		}
		else if (Item.Name == "pickaxe" || Item.Name == "axe")
		{
			task.Type = Task.TaskTypes.Dig;
			task.Count = 180;
		}
		else if (Item.Name == "sword")
		{
			task.Type = Task.TaskTypes.Attack;
			task.TargetSprite = SpriteAt(task.TileX, task.TileY);
			if (task.TargetSprite == null)
			{
				return;
			}
		}
		else if (Item.Background || Item.Foreground)
		{
			task.Type = Task.TaskTypes.Build;
		}
		else
		{
			return;
		}
		task.path = AStar.FindPath(map, PositionXTile, PositionYTile, task.TileX, task.TileY);
		SetTask(task);
	}

	private Sprite SpriteAt(int aTileX, int aTileY)
	{
		foreach (Sprite spr in game.sprites)
		{
			if (spr != this && spr.PositionXTile == aTileX && spr.PositionYTile == aTileY)
			{
				return spr;
			}
		}
		return null;
	}
}
