// A plain stand-in for the car physics controller asset: it holds the controls the scripts read and set;
// the host program drives the car through it.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour {
	public bool canControl = true;
	public bool reverseGear;
}
