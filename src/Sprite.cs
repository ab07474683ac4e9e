using UnityEngine;

/// <summary>
/// Something that stands on the map: its position in map units (y grows downward), its tile, its hit
/// points and the one Task it works on.
/// </summary>
public class Sprite : MonoBehaviour
{
	public int PositionX;
	public int PositionY;
	public int PositionXTile;
	public int PositionYTile;
	public int HitPoints = 100;
	public int FallSpeed = 5;
	public int WalkSpeed = 3;
	public Game game;
	public Task CurrentTask;
	public bool Working = false;
	private SpriteRenderer spriteRenderer;

	public void Init()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		CalculateSpritesTile();
	}

	public void MoveTo(int aX, int aY)
	{
		PositionX = aX;
		PositionY = aY;
	}

	public void CalculateSpritesTile()
	{
		PositionXTile = PositionX / game.map.TileWidth;
		PositionYTile = PositionY / game.map.TileHeight;
	}

	/// <summary>
	/// Falls while the tile under its feet holds no block; lands on top of the block or at the grid's bottom.
	/// </summary>
	public void ApplyGravity()
	{
		Map map = game.map;
		CalculateSpritesTile();
		int below = PositionYTile + 1;
		if (below >= map.TileGridHeight || map.map[PositionXTile, below, (int)Map.MapLayers.Blocks] > 0)
		{
			PositionY = PositionYTile * map.TileHeight;
		}
		else
		{
			PositionY += FallSpeed;
		}
	}

	public void SetTask(Task aTask)
	{
		if (CurrentTask != null)
		{
			CurrentTask.ShutDown();
		}
		CurrentTask = aTask;
	}

	public void DoTasks()
	{
		if (CurrentTask == null)
		{
			return;
		}
		CurrentTask.Run(this, game.map);
		if (CurrentTask != null && CurrentTask.Kill)
		{
			SetTask(null);
		}
	}

	/// <summary>
	/// Walks toward the next node of its task's path, dropping each node it reaches; not while at work.
	/// </summary>
	public void FollowPath()
	{
		if (Working || CurrentTask == null || CurrentTask.path == null)
		{
			return;
		}
		AStar.SearchNode node = CurrentTask.path;
		PositionX += Step(node.X * game.map.TileWidth - PositionX);
		PositionY += Step(node.Y * game.map.TileHeight - PositionY);
		if (PositionX == node.X * game.map.TileWidth && PositionY == node.Y * game.map.TileHeight)
		{
			CurrentTask.path = node.next;
		}
		CalculateSpritesTile();
	}

	private int Step(int aDistance)
	{
		if (aDistance > WalkSpeed)
		{
			return WalkSpeed;
		}
		if (aDistance < -WalkSpeed)
		{
			return -WalkSpeed;
		}
		return aDistance;
	}

	public void ApplyLightingColor()
	{
		if (spriteRenderer && PositionYTile >= 0 && PositionYTile < game.map.TileGridHeight)
		{
			spriteRenderer.color = game.map.mapLighting[PositionXTile, PositionYTile];
		}
	}

	/// <summary>
	/// Places it on screen by the camera, as Task.SpawnShatter places a tile: its top left corner.
	/// </summary>
	public void UpdateForCameraPosition()
	{
		Map map = game.map;
		int cameraOffsetX = (int)map.transform.position.x - map.CameraX;
		int cameraOffsetY = (int)map.transform.position.y + map.CameraY;
		transform.position = new Vector3(PositionX + cameraOffsetX, cameraOffsetY + map.TileHeight - PositionY, 0);
	}

	public virtual void CustomUpdate()
	{
	}

	public void StartTask()
	{
		Working = true;
	}

	public void StopTask()
	{
		Working = false;
	}

	public void Kill()
	{
		game.sprites.Remove(this);
		Destroy();
	}

	public void Destroy()
	{
		SetTask(null);
		GameObject.Destroy(gameObject);
	}
}
