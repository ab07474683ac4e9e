/*
 * Describes one job a Sprite carries out over repeated Run calls, aimed at tile TileX, TileY. Each
 * Run counts down TimeOut and then dispatches on Type. Dig and Attack spend one unit of Count per
 * in-range call and finish when Count drops below 1, either editing map layers and relighting or
 * killing the target. Done marks completion and Kill marks the task for removal; Run itself checks
 * neither.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Task
{
	public enum TaskTypes
	{
		Move,
		Dig,
		Build,
		Craft,
		Attack,
		AttackRanged
	}
	
	public int TileX;
	public int TileY;
	/// <summary>
	/// Runs left before Kill is set. Dig and Attack raise it to 200 and 1000 on each in-range call.
	/// </summary>
	public int TimeOut = 120;
	public bool Started = false;
	public bool Done = false;
	public bool Kill = false;
	public Sprite TargetSprite;
	public Sprite OwnerSprite;
	public TaskTypes Type;
	public InventoryItem Item;
	public int Count = 1;
	public AStar.SearchNode path = null;
	public List<GameObject> pathSprites = new List<GameObject>();
	public GameObject ChildSprite = null;
	
	public Task ()
	{
	}
	
	public void ShutDown()
	{
		SignalStopTask (OwnerSprite);
		if (ChildSprite) {
						GameObject.Destroy(ChildSprite.gameObject);
						ChildSprite = null;
				}
	}
	
	/// <summary>
	/// True when the two tiles differ by at most one on each axis, diagonals included. Callers pass
	/// the sprite's row plus one.
	/// </summary>
	public bool InRange(Sprite aSprite, int aX1, int aY1, int aX2, int aY2, int aRange)
	{
		int xDis = (aX1-aX2);
		int yDis = (aY1-aY2);
		
		if(Mathf.Abs(xDis) <= 1 && Mathf.Abs(yDis) <= 1)
		{
			return true;
		}
		
		return false;
	}
	
	private ushort GetTile(int aX, int aY)
	{
		int rowStep = -32;
		int tile = 1024+rowStep;
		tile += rowStep*aY + aX;
		return (ushort)tile;
	}
	
	public void SpawnShatter(Map aMap)
	{
		if (ChildSprite) {
			GameObject.Destroy(ChildSprite.gameObject);
			ChildSprite = null;
		}
		UnityEngine.Object blockObject = Resources.Load("Sprites/BlockShatter");
		
		int cameraOffsetX = (int)aMap.transform.position.x-aMap.CameraX;
		int cameraOffsetY = (int)aMap.transform.position.y+aMap.CameraY;
		Vector3 position = new Vector3(TileX*30+cameraOffsetX+16, -TileY*30+cameraOffsetY-16+30, 0);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(blockObject,position, Quaternion.identity);
		ChildSprite = go;
		Animator anim = go.GetComponent<Animator>();
		// Count 90 gives a normalized start time of 0.5, so the crack animation advances as Count
		// falls. Mathf.Lerp clamps, so a Count of 180 or more starts it at 0.
		float maxTime = 1f - (float)Count/180f;
			anim.Play("start", -1, Mathf.Lerp(0f,1f, maxTime));
		anim.Update(1f);
	}
	
	public void SignalStartTask(Sprite aSprite)
	{
		// The Started guard means StartTask fires once per task. Started is never cleared, so
		// later stop signals still reach the sprite.
		if(Started == false)
		{
			Started = true;
			aSprite.StartTask();
		}
	}

	public void SignalStopTask(Sprite aSprite)
	{
		if(Started == true)
		{
			aSprite.StopTask();
		}
	}
	
	private void ApplyShadows(Map aMap)
	{
		aMap.SetShadow(TileX, TileY);
	}
	
	private void ApplySunlightRange(Map aMap, int aStartX, int aEndX)
	{
		aMap.ApplySunlightRange(aStartX, aEndX);
	}
	
	public void Dig(Sprite aSprite, Map aMap)
	{
		if(InRange(aSprite, aSprite.PositionXTile, aSprite.PositionYTile+1, TileX, TileY,1))
		{
			TimeOut = 200;
			Count--;
			SpawnShatter(aMap);
			SignalStartTask(aSprite);
			if(Count < 1)
			{
				Done = true;
				Kill = true;
				// A non-zero foreground tile on layer 3 is dug first. It clears layers 3 to 5 and
				// its light; otherwise layers 1 and 2 are cleared.
				if(aMap.map[TileX,TileY,3] > 0)
				{
					aMap.map[TileX,TileY,3]=0;
					aMap.map[TileX,TileY,4]=0;
					aMap.map[TileX,TileY,5]=0;
					aMap.RemoveLight(TileX,TileY);
					ApplyShadows(aMap);
					aMap.ResetLighting();
				}
				else
				{
					aMap.map[TileX,TileY,1]=0;
					aMap.map[TileX,TileY,2]=0;
					ApplyShadows(aMap);
					aMap.ResetLighting();
				}
			}
		}
	}
	
	/// <summary>
	/// Finishes in a single call, sending both signals at once. An item goes on layer 1 if that is
	/// empty and it is a background item. Otherwise it goes on layer 3 if that is empty and it is a
	/// foreground item.
	/// </summary>
	public void Build(Sprite aSprite, Map aMap)
	{
		{
			SignalStartTask(aSprite);
			SignalStopTask(aSprite);
			Done = true;
			Kill = true;
			if(aMap.map[TileX,TileY,1] == 0)
			{
				if(Item.Background == true)
				{
					if(Item.Name == "rock")
					{
						aMap.map[TileX,TileY,1] = (ushort)(Item.Tile+5);
					}
					else
					{
						aMap.map[TileX,TileY,1] = (ushort)Item.Tile;
					}
					ApplyShadows(aMap);
					aMap.ResetLighting();
				}
			}
			else//if background
			{
				if(aMap.map[TileX,TileY,3] == 0)
				{	
					if(Item.Foreground)
					{
						aMap.map[TileX,TileY,3] = (ushort)(Item.Tile);
						// A torch adds a light using the map's CurrentColor when TestColor is set,
						// then applies lights instead of resetting them.
						if(Item.Name == "torch")
						{
							if(aMap.TestColor)
							{
								aMap.AddLight(TileX, TileY, aMap.CurrentColor, Item.LightIntensity, Item.LightRange);
							}
							else
							{
								aMap.AddLight(TileX, TileY, Item.LightColor, Item.LightIntensity, Item.LightRange);
							}
							aMap.ApplyLights();
						}
						else
						{
							aMap.ResetLighting();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only the column is compared, so reaching TileX ends the move whatever the row. Done is left
	/// false.
	/// </summary>
	public void Move(Sprite aSprite)
	{
		if(aSprite.PositionXTile == TileX)
		{
			Kill = true;
		}
	}
	
	public void Attack(Sprite aSprite, Map aMap)
	{
		if(InRange(aSprite, aSprite.PositionXTile, aSprite.PositionYTile+1, TileX, TileY,1))
		{
			TimeOut = 1000;
			Count--;
			SignalStartTask(aSprite);
			if(Count < 1)
			{
				Done = true;
				Kill = true;
				// TargetSprite must be assigned before an Attack task reaches zero.
				TargetSprite.Kill();				
			}
		}
	}
	
	public void AttackRanged(Sprite aSprite, Map aMap)
	{
	}
	
	public void Craft(Sprite aSprite, Map aMap)
	{

	}
	
	/// <summary>
	/// It runs before the action on every Run, so with the starting value of 120 the 120th call
	/// sets Kill.
	/// </summary>
	private void CheckForTimeOut()
	{
		TimeOut--;
		if(TimeOut < 1)
		{
			Kill = true;
		}
	}
	
	public void Run(Sprite aSprite, Map aMap)
	{
		// Recorded so ShutDown can send the stop signal to the sprite running this task.
		OwnerSprite = aSprite;
		CheckForTimeOut();
		switch(Type)
		{
		case TaskTypes.Move:
			Move(aSprite);
			break;
		case TaskTypes.Dig:
			Dig(aSprite, aMap);
			break;
		case TaskTypes.Build:
			Build(aSprite, aMap);
			break;
		case TaskTypes.Craft:
			Craft(aSprite, aMap);
			break;
		case TaskTypes.Attack:
			Attack(aSprite, aMap);
			break;
		case TaskTypes.AttackRanged:
			AttackRanged(aSprite, aMap);
			break;
		default:
			break;
		}
	}
}
