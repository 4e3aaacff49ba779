/*
 * Runs the main menu: it switches between the settings, rate and exit panels, loads the level
 * select scene, opens store links and saves steering and audio choices. Unless
 * GameDataExample.IsBoostPurchased is set, most actions first ask the allAds object in the scene
 * to show an ad for a named placement. Escape runs the same path as the exit button.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;


public class MainMenu : MonoBehaviour {


	public static MainMenu instance;
	public GameObject MainPanel;
	public GameObject Settings;
	public GameObject Rate;
	public GameObject Exit;
	public Button volumeBtn;
	public static bool purchase;

	public Text Score;
	public bool	adsOff;
	public GameObject btn1;

	public allAds allAdsObj;


	void Awake()
	{
		Settings.SetActive (false);
		Exit.SetActive (false);
		Rate.SetActive (false);
		Rate.SetActive (false);
		
		// The first instance registers itself; a later one still hides its panels but skips
		// orientation and time setup.
		if (instance == null)
			instance = this;
		else
			return;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		
		// Popwindows pauses with timeScale 0 and its menu() loads this scene without resetting it,
		// so normal time is restored here.
		Time.timeScale = 1.0f;
		
	}


	
	// Use this for initialization
	void Start () {
		// The ad calls below need this to be found whenever adsOff is false.
		allAdsObj = FindObjectOfType(typeof(allAds)) as allAds;
		
		adsOff = GameDataExample.IsBoostPurchased;
		
		if(adsOff){
			btn1.SetActive(false);
		}

		if(!adsOff){
			allAdsObj.showAllAds("entry");
		}

		// GetInt returns 0 when no score has been saved yet.
		Score.text = PlayerPrefs.GetInt("PlayerScore").ToString();
	}
	public void Purchasedclose(){
		
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			exit();
		}
	}
	public void play(){
		if(!adsOff){
			allAdsObj.showAllAds("play");
		}

		// WaitForSeconds counts scaled time, which Awake set to 1, so the scene loads two seconds
		// later.
		StartCoroutine (playTheGame());
	}
	IEnumerator playTheGame(){
		yield return new WaitForSeconds(2f);
		Application.LoadLevel ("LevelSelect");
	}

	public void rateUrl(){
		if(!adsOff){
			allAdsObj.showAllAds("rate");
		}

		Application.OpenURL("market://details?id=" + allAds.PACKAGE_NAME);
	}
	public void RateWin(){
		Settings.SetActive (false);
		Exit.SetActive (false);
		Rate.SetActive (true);	
	}
	public void settings(){
		Exit.SetActive(false);
		Rate.SetActive (false);
		Settings.SetActive (true);
	}
	public void moregames(){
		if(!adsOff){
			allAdsObj.showAllAds("moregames");
		}
		Application.OpenURL (allAds.MORE_APPS_URL);
	}
	/// <summary>
	/// Exit goes through the Rate panel first: later() then shows the Exit panel, where yespressed
	/// quits and Nopressed returns to the main panel.
	/// </summary>
	public void exit(){
		if(!adsOff){
			allAdsObj.showAllAds("exit");
		}
		Exit.SetActive (false);
		Rate.SetActive (true);
		Settings.SetActive (false);
	}
	public void yespressed(){
		Application.Quit();
	}
	public void Nopressed(){
		MainPanel.SetActive (true);
		Exit.SetActive (false);
	}

	public void Now(){ 
		MainPanel.SetActive (true);
		Rate.SetActive (false);
		Exit.SetActive (false);
	}

	public void later(){ 
		Rate.SetActive (false);
		Exit.SetActive (true);
	}

	public void Ok(){ 
		Settings.SetActive (false);
	}
	public void triggerAudio(){
		// Any volume above zero counts as on, so this flips between mute and full volume and swaps
		// the button sprite loaded from Resources.
		if (AudioListener.volume > 0) {
			
			AudioListener.volume = 0;
			volumeBtn.GetComponent<Image>().sprite = Resources.Load <Sprite>("off");
		} else { 
			AudioListener.volume = 1;
			volumeBtn.GetComponent<Image>().sprite = Resources.Load <Sprite>("on");
		}
	}

	public void optTilt(){
		// The steering choice is stored under "optSteering" in PlayerPrefs, so it persists across
		// sessions.
		PlayerPrefs.SetString ("optSteering", "Tilt");
		MainPanel.SetActive (true);
		Settings.SetActive (false);
	}

	public void optTouch(){
		PlayerPrefs.SetString ("optSteering", "Touch");
		MainPanel.SetActive (true);
		Settings.SetActive (false);
	}

	public void optSteer(){
		PlayerPrefs.SetString ("optSteering", "Steer");
		MainPanel.SetActive (true);
		Settings.SetActive (false);
	}
}
