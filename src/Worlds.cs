/*
 * World selection menu: World1 to World3 store the chosen name as Preferences.LastWorld, save
 * prefs and load the Game scene, which then loads that save or, if its file is missing, generates
 * a new world. Deleting takes two steps: each WorldNDelete records the slot number in GameToDelete
 * and shows a confirm panel; Yes hides it and deletes that world's file, No only hides it.
 */
using UnityEngine;
using System.IO;

public class Worlds : MonoBehaviour {

	public GameObject WorldPanel;
	public GameObject WorldPanelDelete;

	private int GameToDelete;

	// Use this for initialization
	void Start () {
	
	}


	public void World1()
	{
		Preferences prefs = new Preferences ();
		prefs.LastWorld = "World1";
		prefs.Save ();
		Application.LoadLevel ("Game");
	}

	public void World2()
	{
		Preferences prefs = new Preferences ();
		prefs.LastWorld = "World2";
		prefs.Save ();
		Application.LoadLevel ("Game");
	}

	public void World3()
	{
		Preferences prefs = new Preferences ();
		prefs.LastWorld = "World3";
		prefs.Save ();
		Application.LoadLevel ("Game");
	}

	/// <summary>
	/// Maps GameToDelete 1 to 3 to a world file name under the saved-data path and deletes that
	/// file if it exists.
	/// </summary>
	void DeleteSavedGame()
	{
		string SavedGame = string.Empty;
		switch (GameToDelete)
		{
		case 1: 
			SavedGame = "World1";
			break;
		case 2:
			SavedGame = "World2";
			break;
		case 3: 
			SavedGame = "World3";
			break;
		}
		GameToDelete = 0;

		Preferences prefs = new Preferences ();
		string path = prefs.GetSavedDataPath ();
		path += SavedGame;

		print("Deleteing Saved Game: " + path);

		if (File.Exists(path)) {
			
			File.Delete(path);
			print("Deleted");
		}
		else
		{
			print("ERROR: File Not Found");
		}
	}

	public void World1Delete()
	{
		GameToDelete = 1;
		WorldPanelDelete.SetActive (true);	
	}

	public void World2Delete()
	{
		GameToDelete = 2;
		WorldPanelDelete.SetActive (true);	
	}


	public void World3Delete()
	{
		GameToDelete = 3;
		WorldPanelDelete.SetActive (true);	
	}

	public void Done()
	{
		WorldPanel.SetActive (false);
	}

	public void Yes()
	{
		WorldPanelDelete.SetActive (false);	
		DeleteSavedGame ();
	}

	public void No()
	{
		WorldPanelDelete.SetActive (false);	
	}
}
