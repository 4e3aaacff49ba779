/*
 * A trigger zone that ends the level when an "Enemy" car reaches it: the car is frozen, its
 * controller is disabled, the level fails and the zone deactivates. A "Player" entering freezes rb
 * instead.
 */
using UnityEngine;

public class AiCarStop : MonoBehaviour {
	public Rigidbody rb;
	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider col){
		if(col.gameObject.tag == "Enemy"){
			col.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
			col.gameObject.GetComponent<RCCCarControllerV2>().enabled = false;
			Popwindows.instance.LevelFail();
			this.gameObject.SetActive(false);
		}
		if(col.gameObject.tag == "Player"){
			rb.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
		}

}
}
