/*
 * Tests of the game's scripts, run through Host. The constructor sends all console output into a
 * StringWriter, resets the shared static state (stored prefs, the AdOnes flag, volume, the boost
 * purchase) and opens the main menu. Open and Run clear that writer first, so each returns only
 * what its own frames printed, and the tests check that text and the scripts' fields. Play walks
 * from the menu to a chosen level, where the checkpoint, wheels, gear, crash and zone commands
 * stand in for driving. xUnit builds a new instance for each test, so each test starts from a
 * fresh main menu.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static, shared by the tests: they run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The jobs of ../shared/JOBS.md and their rules, played through the example's scenes and commands.
public class JobTests {
	StringWriter output = new StringWriter ();

	public JobTests () {
		System.Console.SetOut (output);
		PlayerPrefs.DeleteAll ();
		Popwindows.AdOnes = false;
		AudioListener.volume = 1;
		GameDataExample.IsBoostPurchased = false;
		Open ();
	}

	string Open () {
		output.GetStringBuilder ().Clear ();
		Host.Open ();
		return output.ToString ();
	}

	// Runs the commands; returns what they printed.
	string Run (params string[] lines) {
		output.GetStringBuilder ().Clear ();
		foreach (var line in lines) {
			Host.Command (line);
		}
		return output.ToString ();
	}

	string Scene () {
		return Engine.scenes [Application.loadedLevel];
	}

	/// <summary>
	/// Play is clicked, 2 seconds (32 frames) pass for the level select scene, and then the level
	/// is picked; the result is the car's GameController.
	/// </summary>
	GameController Play (string level) {
		Run ("click play", "wait 2", "level " + level);
		return GameController.ins;
	}

	[Fact]
	public void MenuOpensWithPanelsClosedScoreAndEntryAdUnlessBoostPurchased () {
		PlayerPrefs.SetInt ("PlayerScore", 3000);
		Time.timeScale = 0;
		Screen.orientation = ScreenOrientation.Unknown;
		Assert.Contains ("ad: entry", Open ());
		var m = MainMenu.instance;
		Assert.False (m.Settings.activeSelf || m.Rate.activeSelf || m.Exit.activeSelf);
		Assert.True (m.btn1.activeSelf);
		Assert.Equal (ScreenOrientation.LandscapeLeft, Screen.orientation);
		Assert.Equal (1, Time.timeScale);
		Assert.Equal ("3000", m.Score.text);

		// With the boost bought, neither opening the menu nor Play prints any ad.
		GameDataExample.IsBoostPurchased = true;
		Assert.DoesNotContain ("ad:", Open () + Run ("click play"));
		Assert.False (MainMenu.instance.btn1.activeSelf);
	}

	[Fact]
	public void PlayShowsAdThenLevelSelectTwoSecondsLater () {
		// 24 frames after the click the scene is still the menu; the level select arrives within 8
		// more.
		Assert.Contains ("ad: play", Run ("click play", "wait 1.5"));
		Assert.Equal ("MainMenu", Scene ());
		Run ("wait 0.5");
		Assert.Equal ("LevelSelect", Scene ());
	}

	[Fact]
	public void MenuDialogsOpenAndClose () {
		var m = MainMenu.instance;
		Run ("click settings");
		Assert.True (m.Settings.activeSelf);
		Run ("click Ok", "click RateWin");
		Assert.False (m.Settings.activeSelf);
		Assert.True (m.Rate.activeSelf);
		Run ("click Now");
		Assert.False (m.Rate.activeSelf);
		// Escape on the menu shows the exit ad and opens the rate dialog; later then leads on to
		// the exit dialog.
		Assert.Contains ("ad: exit", Run ("key Escape"));
		Assert.True (m.Rate.activeSelf);
		Run ("click later");
		Assert.True (m.Exit.activeSelf && !m.Rate.activeSelf);
		Run ("click Nopressed");
		Assert.True (m.MainPanel.activeSelf && !m.Exit.activeSelf);
		Assert.Contains ("quit", Run ("click yespressed"));
		Assert.True (Engine.quit);
	}

	[Fact]
	public void RateAndMoreGamesOpenStorePagesAfterTheirAds () {
		// Each ad is printed on the line just before its store page opens.
		Assert.Contains ("ad: rate\nopen: market://details?id=" + allAds.PACKAGE_NAME, Run ("click rateUrl"));
		Assert.Contains ("ad: moregames\nopen: " + allAds.MORE_APPS_URL, Run ("click moregames"));
	}

	[Fact]
	public void SoundTogglesVolumeAndSprite () {
		var image = MainMenu.instance.volumeBtn.GetComponent<UnityEngine.UI.Image> ();
		Run ("click triggerAudio");
		// Muting sets volume 0 and the sprite named off; a second click restores both.
		Assert.Equal ((0f, "off"), (AudioListener.volume, image.sprite.name));
		Run ("click triggerAudio");
		Assert.Equal ((1f, "on"), (AudioListener.volume, image.sprite.name));
	}

	[Fact]
	public void SteeringChoiceIsStored () {
		foreach (var (button, choice) in new[] { ("optTilt", "Tilt"), ("optTouch", "Touch"), ("optSteer", "Steer") }) {
			// Each steering button stores its choice and closes the settings, so they are reopened
			// for each choice.
			Run ("click settings", "click " + button);
			Assert.Equal (choice, PlayerPrefs.GetString ("optSteering"));
			Assert.False (MainMenu.instance.Settings.activeSelf);
		}
	}

	[Fact]
	public void LevelStartsWithItsCarAndTheEntryAdOncePerRun () {
		// Level2's arguments give car index 1, the reverse-parking car, and the loading ad comes
		// before the entry ad.
		Assert.Contains ("ad: loading\nad: entry", Run ("click play", "wait 2", "level Level2"));
		var p = Popwindows.instance;
		Assert.False (p.success.activeSelf || p.fail.activeSelf || p.pause.activeSelf || p.Image.activeSelf);
		Assert.Equal (1, p.Health.fillAmount);
		Assert.True (p.players [1].GetComponent<GameController> ().reverse);
		Assert.True (GameController.ins.checkPoints [0].GetComponent<Active> ().active);
		// A restart in the same run skips the entry ad. With the flag reset but the boost bought,
		// no ad appears at all.
		Assert.DoesNotContain ("ad: entry", Run ("click restart"));
		Popwindows.AdOnes = false;
		GameDataExample.IsBoostPurchased = true;
		Assert.DoesNotContain ("ad:", Run ("click restart"));
	}

	[Fact]
	public void CheckpointsCountMarkTheNextAndGo () {
		var g = Play ("Level1");
		// A checkpoint is counted, destroyed (so it equals null) and the next one is marked; after
		// both, points equals the number of checkpoints.
		Run ("checkpoint");
		Assert.Equal (1, g.points);
		Assert.True (g.checkPoints [0] == null);
		Assert.True (g.checkPoints [1].GetComponent<Active> ().active);
		Run ("checkpoint");
		Assert.Equal (g.checkPoints.Length, g.points);
	}

	[Fact]
	public void ForwardParkingAfterEveryCheckpointWinsOnce () {
		var g = Play ("Level1");
		// Parking before all the checkpoints shows the guide and leaves the bar empty; leaving the
		// space hides the guide within 3 seconds.
		Run ("wheels Parking Parking Parking Parking");
		Assert.True (g.parkguide.enabled && g.parkguide.text == "Pick ALL Check Points");
		Assert.Equal (0, g.bar.fillAmount);
		Run ("wheels Road Road Road Road", "wait 3");
		Assert.False (g.parkguide.enabled);

		// After both checkpoints, all four wheels on Parking start the fill. A wheel off the
		// ground keeps the progress, and a wheel on Road resets it.
		Run ("checkpoint", "checkpoint", "wheels Parking Parking Parking Parking", "wheels Parking Parking Parking none");
		Assert.Equal (0.06f, g.bar.fillAmount);
		Run ("wheels Parking Parking Parking Road");
		Assert.Equal (0, g.bar.fillAmount);

		// One second on all four wheels freezes the car and shows the particles; success and the
		// 1000 score come one second later.
		Run ("wheels Parking Parking Parking Parking", "wait 1");
		var p = Popwindows.instance;
		Assert.NotEqual (RigidbodyConstraints.None, g.GetComponent<Rigidbody> ().constraints);
		Assert.True (g.partical.activeSelf && !p.success.activeSelf);
		Run ("wait 1");
		Assert.True (p.success.activeSelf);
		Assert.Equal (1000, PlayerPrefs.GetInt ("PlayerScore"));
	}

	[Fact]
	public void ReverseParkingNeedsTheRearWheelsFirstInReverseGear () {
		var g = Play ("Level2");
		// In reverse gear, parking before the checkpoints gives the missing-checkpoint guide.
		Run ("gear reverse", "wheels Road Road Parking Parking", "wheels Parking Parking Parking Parking");
		Assert.Equal ("Check point Missing", g.parkguide.text);
		// In forward gear, with the first two wheels on Parking, the guide asks for reverse
		// parking (the text ends in a space) and the bar stays empty.
		Run ("checkpoint", "checkpoint", "gear forward", "wheels Parking Parking Road Road");
		Assert.Equal ("Reverse Parking ", g.parkguide.text);
		Assert.Equal (0, g.bar.fillAmount);
		// All four wheels landing at once in reverse gear don't fill the bar either.
		Run ("gear reverse", "wheels Parking Parking Parking Parking", "wait 1");
		Assert.Equal (0, g.bar.fillAmount);

		// The last two wheels on Parking first, then all four, and 2 seconds bring the particles,
		// success and 1000 points.
		Run ("wheels Road Road Parking Parking", "wheels Parking Parking Parking Parking", "wait 2");
		Assert.True (g.partical.activeSelf && Popwindows.instance.success.activeSelf);
		Assert.Equal (1000, PlayerPrefs.GetInt ("PlayerScore"));
	}

	[Fact]
	public void CrashesCostHealthAndFailTheLevelAtZero () {
		var g = Play ("Level1");
		var p = Popwindows.instance;
		// One crash takes health from 200 to 100 and empties the damage bar without ending the
		// level.
		Run ("checkpoint", "checkpoint", "wheels Parking Parking Parking Parking", "crash");
		Assert.Equal ((100, 0f), (g.health, g.damage.fillAmount));
		Assert.False (p.gameEnd);
		Run ("crash");
		// The second crash takes away the controls and the controls canvas at once, while the fail
		// panel waits 2 seconds.
		Assert.False (g.GetComponent<RCCCarControllerV2> ().canControl || p.RccCanvas.activeSelf || p.fail.activeSelf);
		Run ("wait 2");
		Assert.True (p.fail.activeSelf && !p.success.activeSelf);
		// Once the level has ended, a further crash prints no fail ad.
		Assert.DoesNotContain ("ad: fail", Run ("crash"));
	}

	[Fact]
	public void AiStopZoneFreezesTheAiCarAndFailsOnce () {
		Play ("Level1");
		// The zone script is found among the live objects of the loaded level.
		var zone = (AiCarStop) Object.FindObjectOfType (typeof (AiCarStop));
		// The player entering freezes the AI car's Rigidbody but doesn't end the game.
		Run ("zone player");
		Assert.NotEqual (RigidbodyConstraints.None, zone.rb.constraints);
		Assert.False (Popwindows.instance.gameEnd);
		// The AI car entering disables its controller, hides the zone and ends the game, so a
		// second entry is refused.
		Run ("zone enemy");
		Assert.False (zone.rb.GetComponent<RCCCarControllerV2> ().enabled || zone.gameObject.activeSelf);
		Assert.True (Popwindows.instance.gameEnd);
		Assert.Contains ("nothing enters the zone", Run ("zone enemy"));
	}

	[Fact]
	public void ScoreTextsAndParkingOverlayShow () {
		PlayerPrefs.SetInt ("PlayerScore", 2500);
		Play ("Level1");
		var p = Popwindows.instance;
		Assert.All (new[] { p.Cash, p.failScore, p.PauseScore, p.TotalScore }, t => Assert.Equal ("2500", t.text));
		// The overlay mirrors the bar a frame later.
		Run ("checkpoint", "checkpoint", "wheels Parking Parking Parking Parking", "wait 0.1");
		Assert.True (p.Image.activeSelf && p.bar.fillAmount > 0);
		Run ("wheels Road Road Road Road", "wait 0.1");
		Assert.False (p.Image.activeSelf);
	}

	[Fact]
	public void PauseStopsTimeAfterTheAnimationAndResumeRestartsIt () {
		Play ("Level1");
		var p = Popwindows.instance;
		Run ("click Pause");
		// Pause disables the button at once; the panel and the stopped time follow the one-second
		// clip.
		Assert.False (p.pausebtn.interactable || p.pause.activeSelf);
		Run ("wait 1");
		Assert.True (p.pause.activeSelf);
		Assert.Equal (0, Time.timeScale);
		// With timeScale 0 a routine's wait never runs down, because Frame takes off dt times
		// timeScale, so the fail panel from these crashes appears only after resume.
		Run ("crash", "crash", "wait 2");
		Assert.False (p.fail.activeSelf);
		Run ("click resume");
		Assert.True (p.pausebtn.interactable && !p.pause.activeSelf);
		Assert.Equal (1, Time.timeScale);
		Run ("wait 1");
		Assert.True (p.fail.activeSelf);
		// Leaving for the menu from the pause sets time running again.
		Run ("click Pause", "wait 1", "click menu");
		Assert.Equal (1, Time.timeScale);
	}

	[Fact]
	public void AfterTheLevelNextRestartMenuBackAndRate () {
		Play ("Level1");
		// Next marks Level1 completed in PlayerPrefs and loads Level2 after 2 seconds.
		Run ("click next", "wait 2");
		Assert.Equal (1, PlayerPrefs.GetInt ("Level1_completed"));
		Assert.Equal ("Level2", Scene ());
		var p = Popwindows.instance;
		Run ("click restart");
		// Restart reloads the same scene; the old popup script was destroyed, so it equals null,
		// while a new instance exists.
		Assert.True (Scene () == "Level2" && p == null && Popwindows.instance != null);
		// From Level2, next goes to the level select scene.
		Run ("click next", "wait 2");
		Assert.Equal ("LevelSelect", Scene ());
		Run ("level Level1", "click menu");
		Assert.Equal ("MainMenu", Scene ());
		// Rate in a level opens the store page, and back returns to the main menu.
		Assert.Contains ("open: market://details?id=", Run ("click play", "wait 2", "level Level1", "click Rate"));
		Run ("click back");
		Assert.Equal ("MainMenu", Scene ());
	}
}
