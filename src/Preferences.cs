/*
 * Holds sound and music volumes and the last world name, and persists them as JSON in the
 * application's persistent data folder. The constructor loads at once, and Load writes the current
 * defaults to disk when no file exists yet.
 */
using UnityEngine;
using System.IO;
using SimpleJSON;

public class Preferences 
{
	public float Version = 0.01f;
	public int SoundVolume;
	public int MusicVolume;
	public string LastWorld = string.Empty;

	private string FileName = "Preferences.json";
	
	public Preferences ()
	{
		Load();
	}
	
	public string GetSavedDataPath()
	{
		string path = Application.persistentDataPath;
		path = path +"/";
		return path;
	}
	
	public void Save()
	{
		JSONClass json = new JSONClass();
		
		// Writes a "version" text key besides the numeric "Version" key. Load reads only
		// "Version", since JSON keys are case sensitive.
		json.Add("version", "1.0"); 
		json["Version"].AsFloat = Version;
		json["SoundVolume"].AsInt = SoundVolume;
		json["MusicVolume"].AsInt = MusicVolume;
		json["LastWorld"] = LastWorld;
		
		string path = GetSavedDataPath();
								
		path = path + FileName;
		
		json.SaveToFile(path);
	}
	
	public void Load()
	{	
		string path = GetSavedDataPath();

		path = path + FileName;
		
		if(File.Exists(path) == false)
		{
			Save ();
		}
		else
		{
			JSONNode json = JSONNode.LoadFromFile(path);

			Version = json["Version"].AsFloat;
			SoundVolume = json["SoundVolume"].AsInt;
			MusicVolume = json["MusicVolume"].AsInt;
			LastWorld = (string)json["LastWorld"];

			
		}		
	}
}
