/*
 * Tracks checkpoint progress and a parking check for the player car. Entering a "CheckPoint"
 * trigger advances points and activates the next checkpoint. Each frame the ground hits of the
 * four wheels decide whether the car sits on "Parking"-tagged ground. Once every checkpoint is
 * taken, parking fills bar, and a full bar freezes the car and calls Popwindows.instance.LevelUp
 * once. With reverse set, wheels 2 and 3 must reach the spot first while in reverse gear; Enemy
 * collisions drain health toward LevelFail.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
	public WheelCollider[] wheels;
	public GameObject[] checkPoints;
	public int points;
	public Image bar;
	public Image damage;
	public bool reverse;
	public bool back;
	public GameObject partical;
	public Text parkguide ;
	public int health;

	public static GameController ins;
	bool levelup;
	// Use this for initialization
	void Start () {
		if (ins == null) {
			ins = this;
		}else {
			return;
		}
		// Setting the Active flag makes that checkpoint's Active.Update disable its MeshRenderer;
		// index 0 is the first checkpoint.
		checkPoints [points].GetComponent<Active> ().active = true;
	
	}
	
	// Update is called once per frame
	void Update () {
		WheelHit wheel1,wheel2,wheel3,wheel4;
		if(!reverse){
		
		// All four wheels must be grounded; if any wheel is airborne the block is skipped and the
		// bar keeps its value.
		if(wheels[0].GetGroundHit(out wheel1) && wheels[1].GetGroundHit(out wheel2) && wheels[2].GetGroundHit(out wheel3) &&wheels[3].GetGroundHit(out wheel4)){

			if (wheel1.collider.gameObject.tag == "Parking" && wheel2.collider.gameObject.tag == "Parking" && wheel3.collider.gameObject.tag == "Parking" && wheel4.collider.gameObject.tag == "Parking")

			{
				// points reaches checkPoints.Length only after the last checkpoint pickup in
				// OnTriggerEnter, e.g. 3 after three pickups.
				if(points == checkPoints.Length){
					// Image clamps fillAmount to 1, so 0.06 per frame gives 1.02, clamped to
					// exactly 1, on the 17th frame, which the equality test below relies on.
					bar.fillAmount += 0.06f;
				
				if(bar.fillAmount == 1){
						gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
						partical.SetActive(true);
						// The full-bar branch runs every frame, so levelup limits the LevelUp call
						// to one.
						if(!levelup){
							Popwindows.instance.LevelUp();
							levelup = true;
						}

					}
				}else {
					parkguide.enabled = true;
					parkguide.text = "Pick ALL Check Points";
				}
			
			}else {
					// Any wheel off the spot resets progress to empty.
					bar.fillAmount = 0;
				}
		}

		}
		if(reverse){
			bool reverseGear = gameObject.GetComponent<RCCCarControllerV2>().reverseGear;
			if(wheels[0].GetGroundHit(out wheel1) && wheels[1].GetGroundHit(out wheel2) && wheels[2].GetGroundHit(out wheel3) &&wheels[3].GetGroundHit(out wheel4)){
				

		
				// Wheel 0 or 1 on the spot while wheel 2 or 3 is off shows the reverse hint and
				// clears back, so driving in with wheels 0 and 1 first cannot complete.
				if (wheel3.collider.gameObject.tag != "Parking" || wheel4.collider.gameObject.tag != "Parking"){
					if(wheel1.collider.gameObject.tag == "Parking" || wheel2.collider.gameObject.tag == "Parking"){
						parkguide.enabled = true;
						parkguide.text = "Reverse Parking ";
						back = false;
						bar.fillAmount = 0;
					}
				}

				if(reverseGear){
					if (wheel3.collider.gameObject.tag != "Parking" || wheel4.collider.gameObject.tag != "Parking"){

						back = false;
						bar.fillAmount = 0;
					}

					// back latches only while in reverse gear with just wheels 2 and 3 on the
					// spot, and stays set until a reset above clears it.
					if (wheel3.collider.gameObject.tag == "Parking" && wheel4.collider.gameObject.tag == "Parking" && wheel1.collider.gameObject.tag != "Parking" && wheel2.collider.gameObject.tag != "Parking"){
						back = true;
					}

					// Requiring the latch means the car entered with wheels 2 and 3 first.
					if(wheel1.collider.gameObject.tag == "Parking" && wheel2.collider.gameObject.tag == "Parking" && wheel3.collider.gameObject.tag == "Parking" && wheel4.collider.gameObject.tag == "Parking" && back)

					{
						if(points == checkPoints.Length){
							bar.fillAmount += 0.06f;
							
							if(bar.fillAmount == 1){
								gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
								partical.SetActive(true);
								if(!levelup){
									Popwindows.instance.LevelUp();
									levelup = true;
								}
								
							}

						}else {
							parkguide.text = "Check point Missing";
							parkguide.enabled = true;
						}


					}
				}

			}
			
				
		}
		// Hides the guide text three seconds after it is shown.
		if(parkguide.isActiveAndEnabled){
			StartCoroutine(EnabledDisabled());
		}


	}

	IEnumerator EnabledDisabled() {

		yield return new WaitForSeconds(3f);
		parkguide.enabled = false;

	}
	void OnCollisionEnter(Collision col){
		if(col.gameObject.tag == "Enemy"){
			// One hit costs 100 health and empties the damage bar, so a starting health of 100
			// fails on the first hit.
			health -= 100;
			damage.fillAmount -= 1;
			if(health <= 0){
				Popwindows.instance.LevelFail();
			}

		}
	}
	void OnTriggerEnter(Collider col){

		if(col.gameObject.tag == "CheckPoint"){
			// Before the last checkpoint, points moves on and the next one is activated; the final
			// pickup only increments, e.g. with 3 checkpoints points goes 1, 2, then 3, which
			// unlocks parking.
			if(points < checkPoints.Length -1){
				points ++;
				checkPoints[points].GetComponent<Active>().active = true;
			}else{
				points ++;
			}
			Destroy(col.gameObject);
		}
	}
}
