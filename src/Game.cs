/*
 * Runs a tile-map game session: Awake fills the quick-slot inventory, Start either loads the last
 * saved world or generates a new one, and Update, unless paused, handles keys, updates every
 * sprite, and on frame counters refreshes the map and tops up blob mobs. The sprites list is the
 * shared registry: SpawnSprite creates prefabs and AddSprite registers them under lowercased
 * names, which the save format writes and the loader's name switch matches. Binary saves use a
 * versioned layout of map settings, six tile layers, packed lighting, sprites and lights; the JSON
 * variant stores tiles and sprites only. Quick-slot buttons and inventory keys share names, so
 * selecting a button equips its item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Game : MonoBehaviour {
	/// <summary>
	/// While true, Update skips input, sprite, map and mob updates; set by PauseGame and cleared by
	/// ResumeGame.
	/// </summary>
	private bool Paused = false;
	public Map map;
	[HideInInspector]
	public List<Sprite> sprites = new List<Sprite>();
	public GameObject InventoryPanel;
	public GameObject CraftPanel;
	public GameObject PausePanel;
	public GameObject SavePanel;
	public Player PlayerPreFab;
	public Player player;
	public Blob BlobPreFab;
	public Blob blob;
	private bool CheckForLoadLevel = true;
	/// <summary>
	/// Keyed by quick-slot button names, so SetButtonState can look up the item for a button by its
	/// GameObject name.
	/// </summary>
	public Inventory inventory = new Inventory();
	private Preferences prefs;
	/// <summary>
	/// Frames between map updates; UpdateMap fires when the counter exceeds it, so 60 means every
	/// 61st frame.
	/// </summary>
	private int MapUpdateRate = 60;
	private int MapUpdateCount = 0;

	/// <summary>
	/// Same counting as MapUpdateRate, for the blob spawn check in UpdateMobs.
	/// </summary>
	private int MobUpdateRate = 60;
	private int MobUpdateCount = 0;

	public float duration = 1f;
	public Color color0 = Color.red;
	public Color color1 = Color.blue;

	void Awake() {

		// A 60 fps target makes the frame-counted update rates roughly once per second.
		Application.targetFrameRate = 60;
		prefs = new Preferences ();

		// Seeds quick slots 1 to 7; slot 8, which UnselectAllButtons also visits, gets no item
		// here.
		InventoryItem itm = new InventoryItem();
		itm.Init("player");
		inventory.AddItem ("QuickSlot1", itm);

		itm = new InventoryItem();
		itm.Init("pickaxe");
		inventory.AddItem("QuickSlot2", itm);

		itm = new InventoryItem();
		itm.Init("axe");
		inventory.AddItem("QuickSlot3", itm);

		itm = new InventoryItem();
		itm.Init("sword");
		inventory.AddItem("QuickSlot4", itm);

		itm = new InventoryItem();
		itm.Init("rock");
		inventory.AddItem("QuickSlot5", itm);

		itm = new InventoryItem();
		itm.Init("workbench");
		inventory.AddItem("QuickSlot6", itm);

		itm = new InventoryItem();
		itm.Init("torch");
		inventory.AddItem("QuickSlot7", itm);

	}

	// Use this for initialization
	void Start () {

		// An empty LastWorld means no world was chosen or saved yet; LoadGameBinary itself falls
		// back to a new game if the named file is missing.
		if (prefs.LastWorld != string.Empty)
		{
			LoadGameBinary (prefs.LastWorld);
		}
		else
		{
			InitNewGame();
		}
	}

	void InitNewGame()
	{

		// Init runs before Generate, the same order the loaders keep: dimensions first, then Init,
		// then tile data.
		map.Init();
		map.Generate();

		// The player is spawned before SetUpGUI so the GUI setup finds it and equips the slot 1
		// item.
		SpawnPlayer ();
		SpawnMobs ();

		SetUpGUI ();

	}

	void ResetGame()
	{
		KillAllSprites ();
		map.MoveCameraTo(0,0);
		SetUpGUI ();

	}
	
	private string GetSavedDataPath()
	{
		// persistentDataPath plus a trailing slash; callers append the world name directly, e.g.
		// World1.
		string path = Application.persistentDataPath;
		path += "/";
		return path;
	}

	private void SaveGameBinary(string aLevelName)
	{
		string path = GetSavedDataPath ();
		path += aLevelName;

		FileInfo fil = new FileInfo(path);

		// Creates the save folder if absent so File.Create does not fail on a first save.
		Directory.CreateDirectory(fil.Directory.FullName);


		using (FileStream f = File.Create(path)) 
		{
			BinaryWriter bw = new BinaryWriter(f);

			// Format version 1; LoadGameBinary reads nothing further for any other number.
			bw.Write(1); //Version of File

			// Header of eight ints in a fixed order that LoadGameBinary reads back before calling
			// map.Init.
			bw.Write(map.TileWidth);
			bw.Write(map.TileHeight);
			bw.Write(map.TileTextureWidth);
			bw.Write(map.TileTextureHeight);
			bw.Write(map.TileTexturePaddingX);
			bw.Write(map.TileTexturePaddingY);
			bw.Write(map.TileGridWidth);
			bw.Write(map.TileGridHeight);

			// Six layers, each written row by row with x varying fastest; the loader loops in
			// exactly this order.
			for (int layer = 0; layer < 6; layer++)
			{
			for (int TileY = 0; TileY < map.TileGridHeight; TileY++)
			{
				for (int TileX = 0; TileX < map.TileGridWidth; TileX++)
				{
					bw.Write(map.map[TileX,TileY,layer]);
				}
			}
			}

			for (int TileY = 0; TileY < map.TileGridHeight; TileY++)
			{
				for (int TileX = 0; TileX < map.TileGridWidth; TileX++)
				{
					// Packs RGBA into one 32-bit value with red in the top byte; each channel is
					// scaled by 255 and truncated, so 0.5 becomes 127, and shifts bind tighter
					// than the ORs so each channel lands in its own byte.
					UInt32 color = (
										((UInt32)(255.0f * map.mapLighting[TileX,TileY].r)) << 24) |
										((UInt32)(255.0f * map.mapLighting[TileX,TileY].g)) << 16 |
										((UInt32)(255.0f * map.mapLighting[TileX,TileY].b)) << 8 |
										((UInt32)(255.0f * map.mapLighting[TileX,TileY].a)
										);
					bw.Write(color);
				}
			}

			// Count, then name, PositionX and PositionY per sprite; names are the lowercased ones
			// set by AddSprite, which SpawnSprite switches on at load.
			bw.Write(sprites.Count);
			for (int i = 0; i < sprites.Count; i++)
			{
				Sprite spr = sprites[i];

				bw.Write(spr.name);
				bw.Write(spr.PositionX);
				bw.Write(spr.PositionY);
			}

			// Lights store position, RGB without alpha, intensity and range; the loader reads them
			// in this same order.
			bw.Write(map.Lights.Count);
			for (int i = 0; i < map.Lights.Count; i++)
			{
				Light l = map.Lights[i];
				bw.Write(l.PositionX);
				bw.Write(l.PositionY);
				bw.Write(l.LightColor.r);
				bw.Write(l.LightColor.g);
				bw.Write(l.LightColor.b);
				bw.Write(l.LightIntensity);
				bw.Write(l.LightRange);
			}

			f.Flush ();
			f.Close();


			print("Saving Data to Path = " + path);
		}

	}

	private void LoadGameBinary(string aLevelName)
	{

		// Runs before the file check, so the missing-file path also starts its new game from this
		// reset.
		ResetGame ();

		string path = GetSavedDataPath ();
		path += aLevelName;
		print("Loading Data From Path = " + path);

		if (File.Exists(path)) 
		{
		using (FileStream f = File.OpenRead(path)) 
			{
				BinaryReader br = new BinaryReader(f);
				// Written as 1 by SaveGameBinary; any other value skips all reading, leaving the
				// game as ResetGame left it.
				int version =  br.ReadInt32();

				if (version == 1) //Correct Version of File
				{
					map.TileWidth =  br.ReadInt32();
					map.TileHeight =  br.ReadInt32();
					map.TileTextureWidth =  br.ReadInt32();
					map.TileTextureHeight =  br.ReadInt32();
					map.TileTexturePaddingX =  br.ReadInt32();
					map.TileTexturePaddingY =  br.ReadInt32();
					map.TileGridWidth =  br.ReadInt32();
					map.TileGridHeight =  br.ReadInt32();

					// Init after the header so map storage is sized to the loaded grid before
					// tiles are read.
					map.Init();

					for (int layer = 0; layer < 6; layer++)
					{
						for (int TileY = 0; TileY < map.TileGridHeight; TileY++)
						{
							for (int TileX = 0; TileX < map.TileGridWidth; TileX++)
							{
								// Tiles are read as 16-bit values in the same layer, row, column
								// order they were written.
								map.map[TileX,TileY,layer] =  br.ReadUInt16();
							}
						}
					}

					for (int TileY = 0; TileY < map.TileGridHeight; TileY++)
					{
						for (int TileX = 0; TileX < map.TileGridWidth; TileX++)
						{

							// Unpacks the value built in SaveGameBinary: each mask keeps only the
							// bits below a channel before shifting, e.g. 0xFF804000 gives r 1, g
							// 128/255, b 64/255, a 0.
							UInt32 color = br.ReadUInt32();
							map.mapLighting[TileX,TileY].r = ((float)(color >> 24)) / 255.0f;
							map.mapLighting[TileX,TileY].g = ((float)((color & 0x00FFFFFF) >> 16)) / 255.0f;
							map.mapLighting[TileX,TileY].b = ((float)((color & 0x0000FFFF) >> 8)) / 255.0f;
							map.mapLighting[TileX,TileY].a = ((float)(color & 0x000000FF)) / 255.0f;
						}
					}

					// Written as an int, read as an unsigned 32-bit count; the four bytes are the
					// same.
					UInt32 NoOfSprites =  br.ReadUInt32();
					for (int i = 0; i < NoOfSprites; i++)
					{
						 string SpriteName =  br.ReadString();
						 int SpritePositionX =  br.ReadInt32();
						 int SpritePositionY =  br.ReadInt32();

						 // Names other than player and blob spawn nothing.
						 SpawnSprite(SpriteName, SpritePositionX, SpritePositionY);
					}

					// Reuses the same variable for the light count.
					NoOfSprites =  br.ReadUInt32();
					for (int i = 0; i < NoOfSprites; i++)
					{
						Light l =  new Light();
						l.PositionX =  br.ReadInt32();
						l.PositionY =  br.ReadInt32();
						l.LightColor.r =  br.ReadSingle();
						l.LightColor.g =  br.ReadSingle();
						l.LightColor.b =  br.ReadSingle();
						l.LightIntensity =  br.ReadSingle();
						l.LightRange =  br.ReadInt32();

						// Loaded lights are appended to map.Lights.
						map.Lights.Add(l);
					}
				}
			}
		}
		else
		{
			print("ERROR LoadGame: Saved Game File not found");
			InitNewGame();
		}
	}

	/// <summary>
	/// Stores header, tiles and sprites as JSON; lighting is not written, so LoadGameJSON rebuilds
	/// it with ResetLighting.
	/// </summary>
	private void SaveGameJSON(string aLevelName)
	{
		string path = GetSavedDataPath ();

		SimpleJSON.JSONClass N = new SimpleJSON.JSONClass();
		N.Add("version","1");

		N["map.TileWidth"].AsInt = map.TileWidth;
		N["map.TileHeight"].AsInt = map.TileHeight;
		N["map.TileTextureWidth"].AsInt = map.TileTextureWidth;
		N["map.TileTextureHeight"].AsInt = map.TileTextureHeight;
		N["map.TileTexturePaddingX"].AsInt = map.TileTexturePaddingX;
		N["map.TileTexturePaddingY"].AsInt = map.TileTexturePaddingY;
		N["map.TileGridWidth"].AsInt = map.TileGridWidth;
		N["map.TileGridHeight"].AsInt = map.TileGridHeight;

		for (int layer = 0; layer < 6; layer++)
		{
			string layername = "map.layer." + layer.ToString();
			for (int TileY = 0; TileY < map.TileGridHeight; TileY++)
			{
				string row = string.Empty;
				for (int TileX = 0; TileX < map.TileGridWidth; TileX++)
				{
				// Flattens each layer to one array indexed TileY * width + TileX; with width 100,
				// tile (3,2) is index 203.
				N[layername][TileY * map.TileGridWidth + TileX].AsInt = map.map[TileX,TileY,layer];
				row += map.map[TileX,TileY,layer].ToString();
				}
				// Prints layer 0 one row per line as concatenated tile numbers.
				if (layer == 0) print (row);
			}
		}

		for (int i = 0; i < sprites.Count; i++)
		{
			Sprite spr = sprites[i];
			N["sprites"][i]["name"] = spr.name;
			N["sprites"][i]["PositionX"].AsInt = spr.PositionX;
			N["sprites"][i]["PositionY"].AsInt = spr.PositionY;
			// Tile positions are written, but LoadGameJSON reads only PositionX and PositionY.
			N["sprites"][i]["PositionXTile"].AsInt = spr.PositionXTile;
			N["sprites"][i]["PositionYTile"].AsInt = spr.PositionYTile;
		}

		path += aLevelName;

		N.SaveToFile (path);
		print("Saving Data to Path = " + path);

	}

	private void LoadGameJSON(string aLevelName)
	{
		ResetGame ();

		string path = GetSavedDataPath ();
		path += aLevelName;
		print("Loading Data From Path = " + path);
		
		if (File.Exists(path)) {
			
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.LoadFromFile (path);
			// Version is saved as the string "1" and parsed back with AsInt.
			int version = N["version"].AsInt;
			
			if (version == 1)
			{
				map.TileWidth = N["map.TileWidth"].AsInt;
				map.TileHeight = N["map.TileHeight"].AsInt;
				map.TileTextureWidth = N["map.TileTextureWidth"].AsInt;
				map.TileTextureHeight = N["map.TileTextureHeight"].AsInt;
				map.TileTexturePaddingX = N["map.TileTexturePaddingX"].AsInt;
				map.TileTexturePaddingY = N["map.TileTexturePaddingY"].AsInt;
				map.TileGridWidth = N["map.TileGridWidth"].AsInt;
				map.TileGridHeight = N["map.TileGridHeight"].AsInt;
				map.Init();

				for (int layer = 0; layer < 6; layer++)
				{
					string layername = "map.layer." + layer.ToString();
					for (int TileY = 0; TileY < map.TileGridHeight; TileY++)
					{
						for (int TileX = 0; TileX < map.TileGridWidth; TileX++)
						{
							int tidx = N[layername][TileY * map.TileGridWidth + TileX].AsInt;
						map.map[TileX,TileY,layer] = (UInt16)tidx;
						}
					}
				}

				// The JSON save holds no lighting, so it is reset here instead of read.
				map.ResetLighting();

				SimpleJSON.JSONArray ns = N["sprites"].AsArray;
				for (int i = 0; i < ns.Count; i++)
				{
					SpawnSprite(ns[i]["name"], ns[i]["PositionX"].AsInt, ns[i]["PositionY"].AsInt);
				}
			}

		}
		else
		{
			print("ERROR LoadGame: Saved Game File not found");
			InitNewGame();
		}
		

	}

	void KillAllSprites()
	{
		for (int i = sprites.Count - 1; i >= 0; i--) {
			Sprite spr = sprites[i];
			spr.Kill();
		}
	}

	/// <summary>
	/// Creates a sprite from a saved or requested name; only player and blob are known, others are
	/// ignored.
	/// </summary>
	void SpawnSprite(string aName, int PositionX, int PositionY)
	{
		switch(aName)
		{
		case "player":
			// The player uses LoadMove and also resets the quick-slot buttons, selecting slot 1 so
			// its item is equipped.
			player = Instantiate(PlayerPreFab, transform.position, Quaternion.identity) as Player;
			player.LoadMove(PositionX, PositionY);
			AddSprite(player);
			UnselectAllButtons();
			SetButtonState("QuickSlot1", false);
			break;
		case "blob":
			blob = Instantiate(BlobPreFab, transform.position, Quaternion.identity) as Blob;
			// Blob uses MoveTo rather than LoadMove; spawns from UpdateMobs arrive with y -10.
			blob.MoveTo(PositionX, PositionY);
			AddSprite(blob);
			break;
		}
	}
	void SpawnPlayer()
	{
		SpawnSprite("player", 0, 0);
	}

	void SpawnMobs()
	{

	}

	void AddSprite(Sprite aSprite)
	{
		aSprite.game = this;
		// Instantiate names clones like Blob(Clone); stripping that and lowercasing gives blob,
		// the name SpawnSprite, CountMobs and the save file use.
		aSprite.name = aSprite.name.Replace("(Clone)",string.Empty).ToLower();
		sprites.Add (aSprite);	
	}

	void SetUpGUI()
	{
		// Unselecting first and then disabling slot 1 leaves that slot selected; SetButtonState
		// also equips each slot item it finds, so the last call decides what the player holds.
		UnselectAllButtons();
		SetButtonState ("QuickSlot1", false);

		// Equips slot 1 directly as well, which still happens if SetButtonState found no button.
		if (player) {
			player.SetItem (inventory.GetItem ("QuickSlot1"));
		}

		HidePanels ();

	}



	void HandleKeyDown()
	{

		// GetKey fires every frame the key is held; if several are held, the later check wins, so
		// 4 beats 1.
		if (Input.GetKey ("1"))
		{
			map.CurrentColor = Color.white;	
		}
		if (Input.GetKey ("2"))
		{
			map.CurrentColor = Color.red;	
		}
		if (Input.GetKey ("3"))
		{
			map.CurrentColor = Color.green;	
		}
		if (Input.GetKey ("4"))
		{
			map.CurrentColor = Color.blue;	
		}
		// GetKeyDown fires once per press, so a held key saves or loads only once; both use
		// World1, not prefs.LastWorld.
		if (Input.GetKeyDown ("s"))
		{
			print ("SAVE GAME");
			SaveGameBinary("World1");
		}
		if (Input.GetKeyDown ("l"))
		{
			print ("LOAD GAME");
			LoadGameBinary("World1");
		}
		
	}

	// Update is called once per frame
	void Update () {

		if (!Paused)
		{
			HandleKeyDown();
			UpdateSprites ();
			UpdateMap ();
			UpdateMobs ();
		}

	}

	void UpdateSprites()
	{
	// Iterates backwards so RemoveAt(i) only shifts sprites already updated this frame.
	for (int i = sprites.Count - 1; i >= 0; i--) {
			Sprite spr = sprites[i];
			spr.CustomUpdate();

			// A sprite is removed after its own update in the frame its HitPoints fall below 1.
			if (spr.HitPoints < 1)
			{
				sprites.RemoveAt(i);
				spr.Destroy();
			}
	}
	}

	void UpdateTimeOfDay()
	{

	}

	void UpdateMap()
	{
		MapUpdateCount++;
		// The counter runs 1 to 61; on 61 it resets and the map updates, then counting starts
		// again.
		if (MapUpdateCount > MapUpdateRate)
		{
			MapUpdateCount = 0;
			map.CustomUpdate();
		}
	}

	void UpdateMobs()
	{


		MobUpdateCount++;
		if (MobUpdateCount > MobUpdateRate)
		{
			MobUpdateCount = 0;

			// When fewer than 10 blobs exist, the loop spawns MaxBlobCount of them, e.g. 3
			// existing gives 13, each at a random x from 0 up to but excluding TileWidth *
			// TileGridWidth and y -10.
			int MaxBlobCount = 10;
			int count = CountMobs("blob");
			if (count < MaxBlobCount)
			{
				for (int k = 0; k < MaxBlobCount; k++)
				{
				SpawnSprite("blob", UnityEngine.Random.Range(0,(map.TileWidth * map.TileGridWidth)),-10);
				}
			}
		}
	}

	/// <summary>
	/// Counts by exact name, which matches because AddSprite stores lowercased, clone-stripped
	/// names.
	/// </summary>
	int CountMobs(string aName)
	{
		int count = 0;
		for (int i = 0; i < sprites.Count; i++)
		{
			Sprite spr = sprites[i];
			if (spr.name == aName)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Saves to LastWorld, first defaulting it to World1 and persisting prefs if it is empty; the
	/// save panel is shown and hidden around the save call.
	/// </summary>
	public void PauseGame()
	{
		Paused = true;
		ShowPanel ("save");

		if (prefs.LastWorld != string.Empty) {
			SaveGameBinary (prefs.LastWorld);
		}
		else
		{
			prefs.LastWorld = "World1";
			prefs.Save();
			SaveGameBinary(prefs.LastWorld);
		}
		HidePanel ("save");
	}

	public void ResumeGame()
	{
		Paused = false;
	}

	public void SetButtonState(string aButtonName, bool aActive)
	{
		// Looks the button up by GameObject name, so slot names must match scene objects; a false
		// aActive marks the slot as selected.
		GameObject go = GameObject.Find(aButtonName);
		Button asbutton = go ? go.GetComponent<Button>() : null;
		if (asbutton) {
			asbutton.interactable = aActive;

			// The button name doubles as the inventory key, so enabling or disabling a slot equips
			// its item when a player exists.
			InventoryItem itm = inventory.GetItem(aButtonName);
			if (itm != null)
			{
				if (player != null)
				{
					player.SetItem(itm);
				}
			}

		} else {
			print ("SetButtonState: Button Not Found!");
		}

	}

	public void UnselectAllButtons()
	{

		// Visits QuickSlot1 to QuickSlot8.
		for (int i = 1; i < 9; i++)
		{
			string name = "QuickSlot";
			name += i.ToString();
			SetButtonState(name, true);
		}	
	}

	private void HidePanels()
	{
		// Hides inventory, pause and save panels; CraftPanel keeps its current state.
		InventoryPanel.SetActive (false);
		PausePanel.SetActive (false);
		SavePanel.SetActive (false);
	}

	private void ShowPanel(string aPanelName)
	{
		if (aPanelName == "inventory") {
			InventoryPanel.SetActive (true);
		}
		if (aPanelName == "pause") {
			PausePanel.SetActive (true);
		}
		if (aPanelName == "save") {
			SavePanel.SetActive (true);
		}
	}

	private void HidePanel(string aPanelName)
	{
		if (aPanelName == "inventory") {
			InventoryPanel.SetActive (false);
		}
		if (aPanelName == "pause") {
			PausePanel.SetActive (false);
		}
		if (aPanelName == "save") {
			SavePanel.SetActive (false);
		}
	}

	private void ToggleObjectActive(GameObject aObject)
	{
		if(aObject.activeSelf) {
			aObject.SetActive (false);
		} else {
			aObject.SetActive (true);
		}
	}	

	private void TogglePanel(string aPanelName)
	{
		if (aPanelName == "inventory") {
			ToggleObjectActive(InventoryPanel);
		}
		if (aPanelName == "craft") {
			ToggleObjectActive(CraftPanel);
		}
		if (aPanelName == "pause") {
			ToggleObjectActive(PausePanel);
		}
	}

	/// <summary>
	/// The clicked control's name is both its button and its inventory key; unselecting all first
	/// leaves only it selected and its item equipped.
	/// </summary>
	public void SetQuickSlot(GameObject aControl)
	{
		UnselectAllButtons();
		SetButtonState(aControl.name, false);
	}

	public void SetPlayerItem(string aControlName)
	{
		// Expects player to have been set by SpawnSprite.
		player.SetItem (inventory.GetItem (aControlName));
	}

	public void InventoryButton()
	{
		TogglePanel ("inventory");
	}

	public void CraftButton()
	{
		TogglePanel ("craft");
	}

	public void PauseButton()
	{
		// Toggling opens the pause panel, then PauseGame stops updates and saves.
		TogglePanel ("pause");
		PauseGame ();
	}

	public void ResumeButton()
	{
		TogglePanel ("pause");
		ResumeGame ();
	}

	public void ExitButton()
	{
		// Loads the Main menu scene; nothing is saved in this method.
		Application.LoadLevel ("Main");
	}
}
