using UnityEngine;

/// <summary>
/// Only stores the integer ob for the inspector; no shown code reads it.
/// </summary>
public class ObTag : MonoBehaviour {
    public int ob;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
