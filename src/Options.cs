using UnityEngine;

/// <summary>
/// Closes the options panel. No options are read or stored here.
/// </summary>
public class Options : MonoBehaviour {

	public GameObject OptionsPanel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Done()
	{
		OptionsPanel.SetActive (false);
	}
}
