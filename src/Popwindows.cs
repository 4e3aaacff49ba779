/*
 * Runs the in-level overlay: the success, fail and pause panels, score texts, and a copy of the
 * parking bar from GameController.ins. LevelFail and LevelUp end the level once through gameEnd:
 * each takes control away from the selected car, hides the RCC canvas, may show an ad and plays a
 * fade of clip.length before its panel appears. LevelUp also adds 1000 to the "PlayerScore" pref.
 * next marks the level completed in MadLevelProfile and two seconds later continues through
 * MadLevel or falls back to a level select scene. The static instance is how GameController and
 * AiCarStop reach it.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

using MadLevelManager;
using System.Linq;

public class Popwindows : MonoBehaviour {
	public float myTimer = 250;
	public GameObject success;
	public GameObject fail;
	public GameObject pause;
	bool completed;
	public Image Health;
	public Text Cash;
	[HideInInspector]
	public bool failLevel;
	[HideInInspector]
	public bool level_up;
	[HideInInspector]
	public bool level_Start;
	[HideInInspector]
	public bool Crash;
	public bool gameEnd;
	public Text failScore;
	public Text PauseScore;
	public Text TotalScore;
	public Button pausebtn;
	public  GameObject[] players;
	public GameObject RccCanvas;
	public bool adsOff;

	public AnimationClip clip;
	public GameObject fadeIn;
	public Toggle gearShift;
	int carIndex;
	public GameObject Image;
	public Image bar;
	public static Popwindows instance = null;
	
	public allAds allAdsObj;

	public static bool	AdOnes;

	// Use this for initialization
	void Start () {
		// A duplicate instance returns here and skips all setup.
		if (instance == null) {
			instance = this;
				}else {
			return;
				}
		Image.SetActive (false);
		Time.timeScale = 1f;
		// MadLevel.arguments must hold a number indexing players; int.Parse throws on anything
		// else and the rest of Start does not run.
		carIndex = int.Parse (MadLevel.arguments);
		success.SetActive (false);
		pause.SetActive (false);
		fail.SetActive (false);
		// Image clamps fillAmount to 1, so this shows a full health bar.
		Health.fillAmount = 250;
		allAdsObj = FindObjectOfType(typeof(allAds)) as allAds;
		adsOff = GameDataExample.IsBoostPurchased;
		if (!adsOff) {
			allAdsObj.showAllAds ("loading");
		}
		// AdOnes is static and survives scene loads, so the "entry" ad shows once per run while
		// "loading" shows on every Start.
		if (!AdOnes && !adsOff) {
			allAdsObj.showAllAds("entry");
			AdOnes = true;
		}
	}
	
	// Update is called once per frame
	void Update () {

		failScore.text = PlayerPrefs.GetInt("PlayerScore").ToString();

		TotalScore.text = PlayerPrefs.GetInt("PlayerScore").ToString();

		PauseScore.text = PlayerPrefs.GetInt("PlayerScore").ToString();

		Cash.text = PlayerPrefs.GetInt("PlayerScore").ToString();
		// The overlay bar is visible only while GameController's bar has progress and hides again
		// once it resets to 0.
		if (GameController.ins.bar.fillAmount > 0) {
			Image.SetActive (true);
			bar.fillAmount = GameController.ins.bar.fillAmount;
		}
		if (GameController.ins.bar.fillAmount == 0) {
			Image.SetActive (false);
		}


	}
	public void LevelFail(){
		// gameEnd makes fail and success exclusive: whichever comes first wins, and e.g. an Enemy
		// hit after a completed park does nothing.
		if(gameEnd){
			return;
		}
		if(!adsOff){
			allAdsObj.showAllAds("fail");
		}
		pausebtn .interactable = false;
		players [carIndex].GetComponent<RCCCarControllerV2> ().canControl = false;
		RccCanvas.SetActive (false);
		StartCoroutine (waitForLevelFail ());
		gameEnd = true;
	}
	IEnumerator waitForLevelFail()
	{
		fadeIn.SetActive (true);
		// The wait uses scaled time, so it finishes only while timeScale is above zero.
		yield return new WaitForSeconds(clip.length);
		fail.SetActive (true);
		fadeIn.SetActive (false);
		
	}
	public void LevelUp(){
		if(gameEnd){
			return;
		}
		if(!adsOff){
			allAdsObj.showAllAds("success");
		}

		pausebtn .interactable = false;
		// GetInt defaults to 0, so the first win stores 1000.
		int oldscore = PlayerPrefs.GetInt("PlayerScore");
		oldscore += 1000;
		PlayerPrefs.SetInt("PlayerScore", oldscore);
		StartCoroutine (waitForLevelUp ());
		players [carIndex].GetComponent<RCCCarControllerV2> ().canControl = false;
		RccCanvas.SetActive (false);
		gameEnd = true;

	}
	IEnumerator waitForLevelUp()
	{
		fadeIn.SetActive (true);
		yield return new WaitForSeconds(clip.length);
		success.SetActive (true);
		fadeIn.SetActive (false);
		
	}
	public void menu(){
		Application.LoadLevel ("MainMenu");
		fadeIn.SetActive (true);
	}

	public void next(){
		// Time is restored in case the level was left paused.
		Time.timeScale = 1;
		completed = true;
		MarkLevelCompleted ();
		StartCoroutine (WaitForAnimation ());
		fadeIn.SetActive (true);
		
	}

	public void Pause(){
		pausebtn.interactable = false;
		StartCoroutine(PausewaitAnimation());
	}

	IEnumerator PausewaitAnimation()
	{

		// timeScale drops to 0 only after the wait, since a scaled wait would never end once time
		// is stopped; resume sets it back to 1.
		yield return new WaitForSeconds(clip.length);
		pause.SetActive (true);
		Time.timeScale = 0;


	}

	public void back(){
		success.SetActive (false);
		Time.timeScale = 1;
		pausebtn .interactable = true;
		Application.LoadLevel("MainMenu");
		
	}

	public void restart(){
		// timeScale is not reset by a scene load, so it is set to 1 before reloading the current
		// scene.
		Time.timeScale = 1;
		Application.LoadLevel (Application.loadedLevel);
		pausebtn .interactable = true;
	}

	public void Rate(){
		Application.OpenURL ("market://details?id="+allAds.PACKAGE_NAME);
	}
	public void resume(){
		pause.SetActive (false);

		pausebtn .interactable = true;
		Time.timeScale = 1;
		
	}
	IEnumerator WaitForAnimation()
	{
		yield return new WaitForSeconds(2);
		
		// The MadLevel extension continuation is preferred, then the next Level-type level in the
		// group, and otherwise the level select screen.
		if (completed) {
			if (MadLevel.hasExtension && MadLevel.CanContinue ()) {
				// continue with the extension system
				MadLevel.Continue ();
				
			} else if (MadLevel.HasNextInGroup (MadLevelManager.MadLevel.Type.Level)) {
				MadLevel.LoadNextInGroup (MadLevelManager.MadLevel.Type.Level);
				
			} else {
				LoadLevelSelectScreen ();
				
			}
		} else {
			LoadLevelSelectScreen ();
		}
	}
	/// <summary>
	/// Loads "MainLevel" if the configuration has it; otherwise the first "Other"-typed level of
	/// the current group by order, logging an error when none exists.
	/// </summary>
	public void LoadLevelSelectScreen() {
		// if level selection screen scene is available, show it
		if(MadLevel.activeConfiguration.FindLevelByName("MainLevel")!=null) {
			MadLevel.LoadLevelByName("MainLevel");
		} else { // otherwise go to first level of the current group
			
			// get current group name
			string currentGroupName = MadLevel.currentGroupName;
			
			// get the group defintion for the current group
			MadLevelConfiguration.Group group =
				MadLevel.activeConfiguration.FindGroupByName (currentGroupName);
			
			// find levels of type Other that have this group as group id,
			// ordered by their order
			var firstLevel = MadLevel.activeConfiguration.levels.
					Where (level => level.groupId == group.id &&
					       level.type == MadLevel.Type.Other).
					OrderBy (level => level.order);
			
			// get the first of it
			var firstLevelOfGroup = firstLevel.FirstOrDefault ();
			
			if (firstLevelOfGroup != null) {
				// finally load this level
				MadLevelManager.MadLevel.LoadLevelByName (firstLevelOfGroup.name);
			} else {
				Debug.LogError ("Cannot found level to get back to :-(");
				
			}
		}
	}


	void MarkLevelCompleted() {
		// Completion is stored in the MadLevel profile under the current level name.
		MadLevelProfile.SetCompleted(MadLevel.currentLevelName, true);
		completed = true;
	}


}
