/*
 * Main menu: on Start it reads Preferences and labels the continue button Resume only when
 * LastWorld is set and its save file exists under prefs.GetSavedDataPath, otherwise Play. Play
 * loads the Game scene, whose Start then loads LastWorld or builds a new world. Worlds, Shop and
 * Options each show their own panel.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class Main : MonoBehaviour {

	public GameObject OptionsPanel;
	public GameObject ShopPanel;
	public GameObject WorldsPanel;
	Preferences prefs;
	public Text ContinueText;

	// Use this for initialization
	void Start () {

		prefs = new Preferences ();
		SetUpContinueButton ();


	}

	/// <summary>
	/// Only toggles interactable; unlike Game.SetButtonState it equips nothing.
	/// </summary>
	public void SetButtonState(string aButtonName, bool aActive)
	{
		GameObject go = GameObject.Find(aButtonName);
		Button asbutton = go ? go.GetComponent<Button>() : null;
		if (asbutton) {
			asbutton.interactable = aActive;			
		} else {
			print ("SetButtonState: Button Not Found!");
		}

	}

	void SetUpContinueButton()
	{
		ContinueText.text = "Play";

		if (prefs.LastWorld != string.Empty) 
		{
			string path = prefs.GetSavedDataPath();
			path += prefs.LastWorld;
			if (File.Exists(path)) 
			{
				ContinueText.text = "Resume";
			}
		}
	}

	void ShowPanel(string aPanelName)
	{
		if (aPanelName == "options") {
			OptionsPanel.SetActive (true);
		}
		if (aPanelName == "shop") {
			ShopPanel.SetActive (true);
		}
		if (aPanelName == "worlds") {
			WorldsPanel.SetActive (true);
		}
	}

	void HidePanel(string aPanelName)
	{
		if (aPanelName == "options") {
			OptionsPanel.SetActive (false);
		}
		if (aPanelName == "shop") {
			ShopPanel.SetActive (false);
		}
		if (aPanelName == "worlds") {
			WorldsPanel.SetActive (false);
		}
	}

	public void Play()
	{
		Application.LoadLevel ("Game");
	}

	public void Worlds()
	{
		ShowPanel("worlds");
	}

	public void Shop()
	{
		ShowPanel("shop");
	}

	public void Options()
	{
		ShowPanel("options");
	}

}
