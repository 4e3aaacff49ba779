using UnityEngine;

/// <summary>
/// Hides this object's mesh every frame while active is set; nothing here shows it again.
/// </summary>
public class Active : MonoBehaviour {
	public bool active;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (active) {
			gameObject.GetComponent<MeshRenderer>().enabled =false;
		}
	}
}
