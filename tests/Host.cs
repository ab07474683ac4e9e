using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example host on an empty save folder and keeps what the game prints.
/// </summary>
public abstract class Host : IDisposable
{
	protected string SaveFolder = Path.Combine(Path.GetTempPath(), "tilegame-" + Guid.NewGuid());
	private StringWriter output = new StringWriter();
	private TextWriter console = Console.Out;

	protected Host()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
		Console.SetOut(output);
		Example.Start();
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(SaveFolder, true);
	}

	protected string Output { get { return output.ToString(); } }
	protected Game Game { get { return GameObject.Find("Game").GetComponent<Game>(); } }
	protected Map Map { get { return Game.map; } }

	protected void Run(params string[] aCommands)
	{
		foreach (string command in aCommands)
		{
			Example.Run(command);
		}
	}

	/// <summary>
	/// Opens World1 and waits until the player has landed on the ground.
	/// </summary>
	protected void PlayWorld1()
	{
		Run("click Worlds", "click World1", "frames 120");
	}

	protected void ClickTile(int aX, int aY)
	{
		float x = aX * Map.TileWidth + 15 + Map.transform.position.x - Map.CameraX;
		float y = Map.transform.position.y + Map.CameraY + Map.TileHeight - (aY * Map.TileHeight + 15);
		Run("mouse " + x + " " + y);
	}
}
