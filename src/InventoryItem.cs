using UnityEngine;

/// <summary>
/// An item and what it builds: Background items go on the blocks layer, Foreground items in front,
/// and a torch also gives a light.
/// </summary>
public class InventoryItem
{
	public string Name;
	public int Tile;
	public bool Background = false;
	public bool Foreground = false;
	public Color LightColor = Color.white;
	public float LightIntensity = 0;
	public int LightRange = 0;

	public void Init(string aName)
	{
		Name = aName;
		switch (aName)
		{
		case "rock":
			Tile = 927;
			Background = true;
			break;
		case "workbench":
			Tile = 929;
			Foreground = true;
			break;
		case "torch":
			Tile = 928;
			Foreground = true;
			LightColor = new Color(1f, 0.8f, 0.5f);
			LightIntensity = 1f;
			LightRange = 6;
			break;
		}
	}
}
