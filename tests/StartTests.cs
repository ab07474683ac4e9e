/*
 * Exercises the main menu, the world list, pause and the game's buttons, entirely through "click"
 * commands and GameObject.Find. Shown relies on Find returning only active objects, so a closed
 * panel counts as not shown. The save folder starts empty, which is why ContinueText first reads
 * "Play" and only changes to "Resume" after Pause has written World1.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Host
{
	private bool Shown(string aName)
	{
		return GameObject.Find(aName) != null;
	}

	[Fact]
	public void MainShowsPlayThenResumeOncePauseSavedTheWorld()
	{
		Assert.Equal("Play", GameObject.Find("ContinueText").GetComponent<Text>().text);
		Run("click Worlds", "click World1", "click Pause");
		Assert.True(File.Exists(Path.Combine(SaveFolder, "World1")));
		Assert.True(Shown("Resume"));
		Run("click Resume", "click Exit");
		Assert.True(Shown("Main"));
		Assert.False(Shown("Game"));
		Assert.Equal("Resume", GameObject.Find("ContinueText").GetComponent<Text>().text);
	}

	[Fact]
	public void MenuButtonsOpenTheirPanelsAndDoneClosesThem()
	{
		foreach (string panel in new string[] { "Options", "Shop", "Worlds" })
		{
			Run("click " + panel);
			Assert.True(Shown(panel + "Panel"));
			Run("click " + panel + "Done");
			Assert.False(Shown(panel + "Panel"));
		}
	}

	[Fact]
	public void EachWorldIsStoredAsLastWorldAndLoadsTheGame()
	{
		foreach (string world in new string[] { "World1", "World2", "World3" })
		{
			Run("click Worlds", "click " + world);
			// Choosing a world stores its name as LastWorld in Preferences before the game opens.
			Assert.Equal(world, new Preferences().LastWorld);
			Assert.True(Shown("Game"));
			Run("click Exit");
		}
	}

	[Fact]
	public void DeleteAsksAndOnlyYesDeletes()
	{
		string path = Path.Combine(SaveFolder, "World2");
		File.WriteAllText(path, "x");
		Run("click Worlds", "click World2Delete", "click No");
		Assert.True(File.Exists(path));
		Run("click World2Delete", "click Yes");
		Assert.False(File.Exists(path));
		Assert.False(Shown("Yes"));
		// Calling Yes again after the file has gone makes it print a not-found error rather than
		// throw.
		GameObject.Find("WorldsPanel").GetComponent<Worlds>().Yes();
		Assert.EndsWith("ERROR: File Not Found", Output.Trim());
	}

	[Fact]
	public void PlayLoadsTheLastWorldOrANewOneWhenItsFileIsGone()
	{
		Run("click Worlds", "click World1", "click Pause", "click Resume", "click Exit");
		int start = Output.Length;
		Run("click Play");
		// Only the output printed after this click is checked, so that the earlier messages are
		// skipped.
		Assert.DoesNotContain("not found", Output.Substring(start));
		Assert.True(Game.player);
		File.Delete(Path.Combine(SaveFolder, "World1"));
		Run("click Exit", "click Play");
		Assert.Contains("ERROR LoadGame: Saved Game File not found", Output);
		// With World1's file gone, Play logs the error and still starts a new world, which has
		// ground at column 0.
		Assert.True(Map.map[0, Map.SurfaceRow, 1] > 0);
	}

	[Fact]
	public void InventoryAndCraftTogglePanels()
	{
		Run("click Play");
		Run("click Inventory", "click Craft");
		Assert.True(Shown("InventoryPanel") && Shown("CraftPanel"));
		Run("click Inventory", "click Craft");
		Assert.False(Shown("InventoryPanel") || Shown("CraftPanel"));
	}

	[Fact]
	public void PauseStopsTheGameAndResumeGoesOn()
	{
		Run("click Play", "click Pause", "frames 70");
		// No blobs spawn while paused, so only the player is present, and Pause has already stored
		// World1 as LastWorld.
		Assert.Single(Game.sprites);
		Assert.Equal("World1", new Preferences().LastWorld);
		Run("click Resume", "frames 70");
		Assert.False(Shown("PausePanel"));
		Assert.Equal(11, Game.sprites.Count);
	}

	[Fact]
	public void TextFontFixTintsAndRestoresTextsEvery3Seconds()
	{
		Run("click Play", "click Exit");
		Text text = GameObject.Find("ContinueText").GetComponent<Text>();
		Run("frames 2");
		Assert.NotEqual(Color.black, text.color);
		// The tint turns off after 180 frames and back on after another 180, and a fresh
		// ContinueText is tinted again after reopening Main.
		Run("frames 180");
		Assert.Equal(Color.black, text.color);
		Run("frames 180");
		Assert.NotEqual(Color.black, text.color);
		Run("click Play", "click Exit", "frames 2");
		Assert.NotEqual(Color.black, GameObject.Find("ContinueText").GetComponent<Text>().color);
	}

	[Fact]
	public void SetButtonStateWithAnUnknownNameSaysSo()
	{
		GameObject.Find("Main").GetComponent<Main>().SetButtonState("Nowhere", false);
		Run("click Play");
		Game.SetButtonState("Nowhere", false);
		// Splitting on the message gives one more part than the number of times it appears, so
		// this expects two, one from Main and one from Game.
		Assert.Equal(2, Output.Split("SetButtonState: Button Not Found!").Length - 1);
	}
}
