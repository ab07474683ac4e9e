/*
 * Start builds the Main scene and runs its first frame, then each line from standard input is
 * handed to Run until input ends. Scenes are built by the BuildMain and BuildGame delegates, which
 * Application.LoadLevel calls through Application.Levels. Commands work through the static Input
 * fields and Engine.Frame, so a key or click is seen by the behaviours' Update during the frames
 * the command runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The example host: it does the engine's part, building the Main and Game scenes in code as the
/// editor's scenes hold them, running frames and taking typed commands, one a line.
/// </summary>
public static class Example
{
	public static void Main()
	{
		// Start runs before the loop so Main's Start has run before the first command; ReadLine
		// gives null at end of input, which ends the loop.
		Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Run(line);
		}
	}

	/// <summary>
	/// Registers the scenes, the prefabs and the resource, then loads Main and runs its first frame.
	/// </summary>
	public static void Start()
	{
		// Clears the objects, repeating calls and clock, so objects from an earlier Start do not
		// stay in the scene.
		Engine.Reset();
		Application.Levels["Main"] = BuildMain;
		Application.Levels["Game"] = BuildGame;
		// Prefab takes the object out of Engine.Objects, so it is never started, updated or found;
		// only its copies made by Instantiate enter the scene.
		GameObject shatter = Engine.Prefab("BlockShatter");
		shatter.AddComponent<BlockShatter>();
		shatter.AddComponent<Animator>();
		Resources.Registered["Sprites/BlockShatter"] = shatter;
		// LoadLevel destroys the objects that are not kept, calls BuildMain and sends
		// OnLevelWasLoaded; Start for the new behaviours waits for the frame below.
		Application.LoadLevel("Main");
		Engine.Frame();
	}

	public static void Run(string aCommand)
	{
		// RemoveEmptyEntries drops the empty words that repeated spaces would give, so a blank
		// line returns at once.
		string[] words = aCommand.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		switch (words[0])
		{
		case "click":
			// Find returns only objects active in the hierarchy, so a button under a hidden panel
			// gives the message below.
			GameObject go = GameObject.Find(words[1]);
			Button button = go ? go.GetComponent<Button>() : null;
			if (button && button.interactable)
			{
				button.onClick();
				Engine.Frame();
			}
			else
			{
				Console.WriteLine("No button " + words[1] + " on the screen");
			}
			break;
		case "key":
			// Keys stays held for N frames (default 1), but Frame clears KeysDown after the first
			// frame's Update, so "key d 10" makes GetKeyDown true only in the first of ten frames.
			Input.Keys.Add(words[1]);
			Input.KeysDown.Add(words[1]);
			for (int i = words.Length > 2 ? int.Parse(words[2]) : 1; i > 0; i--)
			{
				Engine.Frame();
			}
			Input.Keys.Clear();
			break;
		case "mouse":
			Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
			// MouseDown is true for exactly one frame, so GetMouseButtonDown(0) fires once; the
			// position stays set afterwards.
			Input.MouseDown = true;
			Engine.Frame();
			Input.MouseDown = false;
			break;
		case "frames":
			for (int i = int.Parse(words[1]); i > 0; i--)
			{
				Engine.Frame();
			}
			break;
		case "look":
			// Prefabs are not in Engine.Objects, so they are never listed.
			foreach (GameObject o in Engine.Objects)
			{
				if (o.activeInHierarchy)
				{
					Text text = o.GetComponent<Text>();
					Button b = o.GetComponent<Button>();
					Vector3 p = o.transform.position;
					Console.WriteLine(o.name + " (" + p.x + ", " + p.y + ")" + (text ? " \"" + text.text + "\" colour " + text.color.r + " " + text.color.g + " " + text.color.b : "") + (b ? (b.interactable ? " button" : " button, not interactable") : ""));
				}
			}
			break;
		default:
			Console.WriteLine("Commands: click NAME, key K [N], mouse X Y, frames N, look");
			break;
		}
	}

	private static GameObject Make(string aName, GameObject aParent, bool aActive = true)
	{
		GameObject go = new GameObject(aName);
		if (aParent != null)
		{
			go.transform.parent = aParent.transform;
		}
		// An inactive object also hides its children, because activeInHierarchy checks each
		// parent.
		go.SetActive(aActive);
		return go;
	}

	private static GameObject MakeButton(string aName, GameObject aParent, Action aOnClick)
	{
		GameObject go = Make(aName, aParent);
		go.AddComponent<Button>().onClick = aOnClick;
		return go;
	}

	private static void BuildMain()
	{
		// AddComponent sends Awake at once on this active object, so the fields set below are not
		// yet set in Awake; they are set by Start, which runs at the next frame.
		Main main = Make("Main", null).AddComponent<Main>();
		Make("TextFontFix", null).AddComponent<TextFontFix>();
		GameObject play = MakeButton("Play", null, main.Play);
		main.ContinueText = Make("ContinueText", play).AddComponent<Text>();
		MakeButton("Worlds", null, main.Worlds);
		MakeButton("Shop", null, main.Shop);
		MakeButton("Options", null, main.Options);

		// The panel is inactive when Options is added, so Options gets no Awake then.
		main.OptionsPanel = Make("OptionsPanel", null, false);
		Options options = main.OptionsPanel.AddComponent<Options>();
		options.OptionsPanel = main.OptionsPanel;
		MakeButton("OptionsDone", main.OptionsPanel, options.Done);

		main.ShopPanel = Make("ShopPanel", null, false);
		Shop shop = main.ShopPanel.AddComponent<Shop>();
		shop.ShopPanel = main.ShopPanel;
		MakeButton("ShopDone", main.ShopPanel, shop.Done);

		main.WorldsPanel = Make("WorldsPanel", null, false);
		Worlds worlds = main.WorldsPanel.AddComponent<Worlds>();
		worlds.WorldPanel = main.WorldsPanel;
		// Made at the root, not under WorldsPanel, so Yes and No can be shown while WorldsPanel is
		// hidden.
		worlds.WorldPanelDelete = Make("WorldPanelDelete", null, false);
		MakeButton("World1", main.WorldsPanel, worlds.World1);
		MakeButton("World2", main.WorldsPanel, worlds.World2);
		MakeButton("World3", main.WorldsPanel, worlds.World3);
		MakeButton("World1Delete", main.WorldsPanel, worlds.World1Delete);
		MakeButton("World2Delete", main.WorldsPanel, worlds.World2Delete);
		MakeButton("World3Delete", main.WorldsPanel, worlds.World3Delete);
		MakeButton("WorldsDone", main.WorldsPanel, worlds.Done);
		MakeButton("Yes", worlds.WorldPanelDelete, worlds.Yes);
		MakeButton("No", worlds.WorldPanelDelete, worlds.No);
	}

	/// <summary>
	/// Game is made before Map and its layers, so its Start generates or loads the world before theirs.
	/// </summary>
	private static void BuildGame()
	{
		Game game = Make("Game", null).AddComponent<Game>();
		GameObject mapObject = Make("Map", null);
		game.map = mapObject.AddComponent<Map>();
		// With TileHeight 30 the map sits at y 570; Player.Click adds TileHeight back, so with
		// CameraY 0 a screen y of 600 gives map y 570 + 0 + 30 - 600 = 0, the top of tile row 0.
		mapObject.transform.position = new Vector3(0, 600 - game.map.TileHeight, 0);
		foreach (Map.MapLayers layer in Enum.GetValues(typeof(Map.MapLayers)))
		{
			GameObject layerObject = Make(layer.ToString(), mapObject);
			layerObject.AddComponent<MeshFilter>();
			layerObject.AddComponent<MeshRenderer>();
			layerObject.AddComponent<MapLayer>().Layer = layer;
		}

		GameObject player = Engine.Prefab("Player");
		game.PlayerPreFab = player.AddComponent<Player>();
		player.AddComponent<SpriteRenderer>();
		GameObject blob = Engine.Prefab("Blob");
		game.BlobPreFab = blob.AddComponent<Blob>();
		blob.AddComponent<SpriteRenderer>();

		// Gives QuickSlot1 to QuickSlot8; slot is declared inside the loop, so each lambda passes
		// its own object.
		for (int i = 1; i < 9; i++)
		{
			GameObject slot = Make("QuickSlot" + i, null);
			slot.AddComponent<Button>().onClick = () => game.SetQuickSlot(slot);
		}
		MakeButton("Inventory", null, game.InventoryButton);
		MakeButton("Craft", null, game.CraftButton);
		MakeButton("Pause", null, game.PauseButton);
		MakeButton("Exit", null, game.ExitButton);
		// These panels start hidden, so their buttons, such as Resume, cannot be clicked until a
		// panel is shown.
		game.InventoryPanel = Make("InventoryPanel", null, false);
		game.CraftPanel = Make("CraftPanel", null, false);
		game.PausePanel = Make("PausePanel", null, false);
		MakeButton("Resume", game.PausePanel, game.ResumeButton);
		game.SavePanel = Make("SavePanel", null, false);
	}
}
