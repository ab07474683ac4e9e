using UnityEngine;

/// <summary>
/// A coloured light on one tile; Map adds it to the tiles within LightRange.
/// </summary>
public class Light
{
	public int PositionX;
	public int PositionY;
	public int LightRange;
	public float LightIntensity;
	public Color LightColor;
}
