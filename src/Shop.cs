using UnityEngine;

/// <summary>
/// Closes the shop panel. There are no purchases here.
/// </summary>
public class Shop : MonoBehaviour {

	public GameObject ShopPanel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Done()
	{
		ShopPanel.SetActive (false);
	}
}
