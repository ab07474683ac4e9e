/*
 * Checks that Preferences and the SimpleJSON reader and writer round-trip values through files in
 * the temporary save folder. Constructing a Preferences writes Preferences.json with a Version of
 * 0.01, and a later Save is what a fresh Preferences then reads back.
 */
using System.IO;
using SimpleJSON;
using Xunit;

public class JsonTests : Host
{
	[Fact]
	public void PreferencesAreWrittenWithDefaultsAndReadBack()
	{
		Preferences prefs = new Preferences();
		Assert.True(File.Exists(Path.Combine(SaveFolder, "Preferences.json")));
		Assert.Equal(0.01f, new Preferences().Version);
		prefs.LastWorld = "World2";
		prefs.SoundVolume = 7;
		prefs.Version = 0.5f;
		prefs.Save();

		Preferences read = new Preferences();
		Assert.Equal("World2", read.LastWorld);
		Assert.Equal(7, read.SoundVolume);
		Assert.Equal(0.5f, read.Version);
	}

	[Fact]
	public void ParseGivesObjectsArraysNumbersAndStrings()
	{
		JSONNode n = JSON.Parse("{\"a\": {\"n\": 42, \"f\": 1.5}, \"list\": [1, \"two\"], \"s\": \"text\"}");
		Assert.Equal(42, n["a"]["n"].AsInt);
		Assert.Equal(1.5f, n["a"]["f"].AsFloat);
		Assert.Equal(2, n["list"].AsArray.Count);
		Assert.Equal("two", (string)n["list"][1]);
		Assert.Equal("text", (string)n["s"]);
		// A key that is absent still reads as a node whose AsInt is 0 rather than throwing.
		Assert.Equal(0, n["missing"].AsInt);
	}

	[Fact]
	public void WritesThroughMissingKeysAndIndexesSurviveTheFile()
	{
		JSONClass n = new JSONClass();
		// Indexing keys that don't exist creates them on assignment, so "layer" becomes a
		// two-element array here.
		n["layer"][0].AsInt = 5;
		n["layer"][1].AsInt = 6;
		n["sprites"][0]["name"] = "blob";
		n["sprites"][0]["PositionX"].AsInt = 3;
		// The "sub" folder doesn't exist yet, so SaveToFile has to create it for the read below to
		// work.
		string path = Path.Combine(SaveFolder, "sub", "file");
		n.SaveToFile(path);

		JSONNode read = JSONNode.LoadFromFile(path);
		Assert.Equal(2, read["layer"].Count);
		Assert.Equal(6, read["layer"][1].AsInt);
		Assert.Equal("blob", (string)read["sprites"][0]["name"]);
		Assert.Equal(3, read["sprites"][0]["PositionX"].AsInt);
	}
}
