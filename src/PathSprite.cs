using UnityEngine;

/// <summary>
/// Its Start and Update are empty, so the component has no behaviour yet.
/// </summary>
public class PathSprite : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
