/*
 * Drives the game through Game.Run commands, as a console user would, and then checks the world,
 * Constants, PlayerPrefs and the lines in Engine.log. Each test begins at the main menu because
 * the constructor calls Game.Start, and Play fails the test if a command quits the game or a
 * script throws. Game.Start resets the engine, the log and PlayerPrefs but not Constants, so tests
 * that depend on a Constants value set it themselves. Log counts are taken after EnterLevel or
 * Game.Start has emptied the log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in's world and Constants are static: one test at a time, each from a fresh start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the game does, played through the example's scenes.
/// </summary>
public class GameTests {

	/// <summary>
	/// xUnit builds a new instance for each test, so each one runs Game.Start first.
	/// </summary>
	public GameTests () {
		Game.Start();
	}

	static void Play (params string[] commands) {
		foreach (var command in commands) Assert.True(Game.Run(command));
		// MonoBehaviour.Call prints a caught exception with its type name and message, so a line
		// containing Exception: means a script failed at some point since the log was last
		// emptied.
		Assert.DoesNotContain(Engine.log, l => l.Contains("Exception:"));
	}

	static GameObject Find (string name) {
		// Unlike Game.Find, this takes exact names only and gives null when absent, so Assert.Null
		// can show that an object was removed.
		return Engine.objects.FirstOrDefault(o => o.name == name);
	}

	static int Count (string line) {
		// Counts whole log lines, so a message printed twice counts as 2.
		return Engine.log.Count(l => l == line);
	}

	// From the main menu into level 1, until the car has started.
	static void EnterLevel () {
		// Five frames of wait 0.5 cover the asynchronous load, which gains 0.25 a frame, and give
		// the level's scripts their Start.
		Play("click PlayButton", "click NextButton", "wait 0.5");
		// Emptying the log leaves later counts with only the level's own lines.
		Engine.log.Clear();
	}

	[Fact]
	public void PlayReplacesTheMainMenuByTheLevelSelection () {
		Play("click PlayButton");
		// FindGameObjectWithTag returns only live objects, so null means the main menu was removed
		// or hidden.
		Assert.Null(GameObject.FindGameObjectWithTag("MainMenu"));
		Assert.NotNull(GameObject.FindGameObjectWithTag("LevelSelection"));
	}

	[Fact]
	public void EachLinkButtonOpensItsAddress () {
		Play("click RateUsButton", "click MoreAppsButton", "click PrivacyButton");
		// Application.OpenURL prints each address after open, and the addresses are expected in
		// the order of the clicks.
		Assert.Equal(new[] { "open market://details?id=com.example.parkinggame", "open market://search?q=pub:Sample+Studio",
			"open http://studio.example/privacy.html" }, Engine.log.Where(l => l.StartsWith("open ")));
	}

	[Fact]
	public void MusicMutesUnmutesAndWakesMuted () {
		Play("click MusicButton");
		var button = Find("MusicButton").GetComponent<UIButton>();
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(1, PlayerPrefs.GetInt("MusicStatus", 0));
		Assert.Equal(new[] { "soundoff", "soundoff", "soundoff", "soundoff" },
			new[] { Find("MusicIcon").GetComponent<UISprite>().spriteName, button.normalSprite, button.hoverSprite, button.pressedSprite });
		Play("click MusicButton");
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicStatus", 0));
		Assert.Equal("soundon", button.pressedSprite);
		// After a third click the menu is rebuilt through the level selection's Back, and the
		// fresh MusicButton must come up muted from the saved status.
		Play("click MusicButton", "click PlayButton", "click BackButton");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("soundoff", Find("MusicButton").GetComponent<UIButton>().normalSprite);
	}

	[Fact]
	public void FirstStartSelectsLevelOne () {
		Play("click PlayButton");
		// With nothing saved under CurrentLevel, the first visit saves and selects level 1; a
		// saved 5 is selected on the next visit.
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel", 0));
		Assert.Equal(1, Constants.selectedLevel);
		PlayerPrefs.SetInt("CurrentLevel", 5);
		Play("click BackButton", "click PlayButton");
		Assert.Equal(5, Constants.selectedLevel);
	}

	[Fact]
	public void DraggingSpinsTheSelector () {
		// Presses at y 5 miss the level boxes, which span y -0.5 to 0.5, so only spinning happens.
		// From x 0 to 2 the mouse gives (0 - 2) * 0.1 = -0.2; the touch from 0 to 3 adds -3 * 15 *
		// 0.1 = -4.5, making -4.7, since nothing slows angularVelocity.
		Play("click PlayButton", "press 0 5", "drag 2 5");
		var body = Find("Selector").GetComponent<Rigidbody>();
		// Back and Next each carry the listener, yet each frame's torque is added once:
		// (previous x - x) * deltaTime for the mouse, -deltaX * 15 * deltaTime for a touch.
		Assert.Equal(-2 * Game.Step, body.angularVelocity.y, 4);
		Play("release 2 5", "android", "touch began 0 5", "touch moved 3 5");
		Assert.Equal((-2 - 3 * 15) * Game.Step, body.angularVelocity.y, 4);
	}

	[Fact]
	public void ChoosingAnOpenLevelStartsIt () {
		PlayerPrefs.SetInt("UnlockedLevels", 1);
		// Set to 0 first so the later check shows that the choice wrote 1.
		Constants.scenetoload = 0;
		// With UnlockedLevels at 1, level 3 doesn't start, and a press on level 2 with a release
		// on level 1 chooses nothing; neither plays the swipe sound.
		Play("click PlayButton", "press 3 0", "release 3 0", "press 2 0", "release 1 0");
		Assert.NotNull(GameObject.FindGameObjectWithTag("LevelSelection"));
		Assert.Equal(0, Count("Swipe: play"));
		Play("press 2 0", "release 2 0");
		Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel", 0));
		Assert.Equal(2, Constants.selectedLevel);
		Assert.Equal(1, Count("Swipe: play"));
		Assert.Null(GameObject.FindGameObjectWithTag("LevelSelection"));
		Assert.Equal(1, Constants.scenetoload);
		Assert.NotNull(Find("Loading(Clone)"));
	}

	[Fact]
	public void BackReturnsAndNextStartsTheCurrentLevel () {
		Play("click PlayButton", "click BackButton");
		Assert.NotNull(GameObject.FindGameObjectWithTag("MainMenu"));
		Assert.Null(GameObject.FindGameObjectWithTag("LevelSelection"));
		Play("click PlayButton", "click NextButton");
		Assert.Null(GameObject.FindGameObjectWithTag("LevelSelection"));
		Assert.NotNull(Find("Loading(Clone)"));
	}

	[Fact]
	public void LoadingShowsProgressThenTheLevel () {
		Play("click PlayButton", "click NextButton", "wait 0.1");
		Assert.Equal("25%", Find("Progress").GetComponent<UILabel>().text);
		Assert.Equal(0.25f, Find("Bar").GetComponent<UISprite>().fillAmount);
		Assert.Equal(-2, Find("Icon").transform.eulerAngles.z);
		// Five more frames finish the load, and LoadScene removes the Loading copy with every
		// other object.
		Play("wait 0.5");
		Assert.Null(Find("Loading(Clone)"));
		Assert.NotNull(Find("Car"));
	}

	[Fact]
	public void ParkingCompletesOnlyCloseAndSlow () {
		EnterLevel();
		var progress = Find("ParkingProgress");
		var slider = progress.GetComponent<Slider>();
		Play("enter ParkingLot");
		Assert.True(progress.activeSelf);
		Assert.Equal(1, slider.value);
		// ParkingLot lies at z 20: at z 16 and speed 2 the slider reads 76; at z 19 a speed of 6
		// leaves parking incomplete while 4.9 completes it.
		Play("car 0 16 2");
		Assert.Equal(76, slider.value);
		Play("car 0 17.5 2", "car 0 19 6");
		Assert.False(Constants.isParkingComplete);
		// Leaving the lot hides the progress, and Game stops sending OnTriggerStay for it.
		Play("exit ParkingLot");
		Assert.False(progress.activeSelf);
		Play("enter ParkingLot", "car 0 19 4.9");
		Assert.Equal(100, slider.value);
		Assert.True(Constants.isParkingComplete);
		Assert.True(Find("Car").GetComponent<Rigidbody>().isKinematic);
		// Counting the instantiation line shows the clear menu was made once, not on each later
		// frame.
		Assert.Equal(1, Count("instantiated LevelClearMenu(Clone)"));
	}

	[Fact]
	public void AnAccidentStopsTheCameraAndFailsOnce () {
		EnterLevel();
		var camera = Find("MainCamera").transform;
		// The camera followed the car to x 1 with its (0, 5, -10) offset and then stopped, so
		// moving the car to (9, 0, 9) leaves it at (1, 5, -10); two hits still give one failure.
		Play("car 1 0 0", "hit Hurdle", "hit Hurdle", "car 9 9 0");
		Assert.Equal(new Vector3(1, 5, -10).ToString(), camera.position.ToString());
		Assert.Equal(1, Constants.gameOverReason);
		Assert.False(Find("Car").GetComponent<Rigidbody>().isKinematic);
		// The body turns kinematic within a second of the hit, and the fail menu appears only in
		// the following three seconds.
		Play("wait 1");
		Assert.True(Find("Car").GetComponent<Rigidbody>().isKinematic);
		Assert.Null(Find("LevelFailedMenu(Clone)"));
		Play("wait 3");
		Assert.Equal(1, Count("instantiated LevelFailedMenu(Clone)"));
		Game.Start();
		// After a restart, driving into the sea fails the level too, with one splash and one fail
		// menu.
		EnterLevel();
		Play("enter Sea", "wait 3");
		Assert.Equal(1, Count("instantiated WaterSplash(Clone)"));
		Assert.Equal(1, Count("instantiated LevelFailedMenu(Clone)"));
		Assert.Equal(1, Constants.gameOverReason);
	}

	[Fact]
	public void ContactsSparkCheckPointsAndPickupsGo () {
		EnterLevel();
		// Ground gives no spark and the second Hurdle hit none either; Spark isn't registered in
		// Game.Start, so only its instantiation line shows it.
		Play("hit Ground", "hit Hurdle", "hit Hurdle", "enter CheckPoint", "enter Lights");
		Assert.Equal(1, Count("instantiated Spark(Clone)"));
		Assert.Equal(1, Count("CheckPointSound: play"));
		Assert.Null(Find("CheckPoint"));
		Assert.Null(Find("Lights"));
	}

	[Fact]
	public void ASlowCarIsSetUpright () {
		EnterLevel();
		var car = Find("Car").transform;
		// A tilt of 30 survives 1.2 seconds slow followed by 5 seconds at speed 5; the next car
		// command gives no tilt, so 1.8 seconds slow start from 30 and bring it to 0.
		Play("car 0 0 0 30", "wait 1.2", "car 0 0 5", "wait 5");
		Assert.Equal(30, car.eulerAngles.z);
		Play("car 0 0 0", "wait 1.8");
		Assert.Equal(0, car.eulerAngles.z);
	}

	[Fact]
	public void TheLevelTimesOut () {
		EnterLevel();
		// Level 1 has 60 seconds; 59 more after EnterLevel's frames don't end it, 3.5 more do,
		// with reason 0 for a time out.
		Play("wait 59");
		Assert.False(Constants.isGameOver);
		Play("wait 3.5");
		Assert.Equal(0, Constants.gameOverReason);
		Assert.True(Find("Car").GetComponent<Rigidbody>().isKinematic);
		Assert.False(Find("Accident").activeSelf);
		Assert.True(Find("TimeOut").activeSelf);
	}

	[Fact]
	public void ClearingRatesByTimeLeftAndUnlocks () {
		EnterLevel();
		// Parking at once leaves nearly all 60 seconds and gives 3 stars; the saved line lists all
		// 40 levels, beginning 3,0. After 25 seconds waited, only 2 are given.
		Play("enter ParkingLot", "car 0 19 2", "wait 0.2");
		Assert.Equal(3, Constants.starsPerLevel[0]);
		Assert.True(Find("Star3").activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevels", 0));
		Assert.Contains(Engine.log, l => l.StartsWith("PlayerPrefs starsPerLevel = 3,0,"));
		Game.Start();
		// A higher saved unlock is kept as it is after clearing level 1.
		PlayerPrefs.SetInt("UnlockedLevels", 5);
		EnterLevel();
		Play("wait 25", "enter ParkingLot", "car 0 19 2", "wait 0.2");
		Assert.Equal(2, Constants.starsPerLevel[0]);
		Assert.True(Find("Star2").activeSelf);
		Assert.False(Find("Star3").activeSelf);
		Assert.Equal(5, PlayerPrefs.GetInt("UnlockedLevels", 0));
	}

	[Fact]
	public void FailingZeroesTheStarsAndNamesTheAccident () {
		// Preset so the test shows that a failure overwrites a saved rating with 0.
		Constants.starsPerLevel[0] = 3;
		EnterLevel();
		// By 2.5 seconds after the hit the fail menu is up, showing Accident and hiding TimeOut.
		Play("hit Hurdle", "wait 2.5");
		Assert.Equal(0, Constants.starsPerLevel[0]);
		Assert.Contains(Engine.log, l => l.StartsWith("PlayerPrefs starsPerLevel = 0,"));
		Assert.True(Find("Accident").activeSelf);
		Assert.False(Find("TimeOut").activeSelf);
	}

	[Fact]
	public void TheExitDialogQuitsOrCloses () {
		// Called directly, not through Play, because a quit makes Run return false.
		Assert.False(Game.Run("click Quit"));
		Assert.Equal(1, Count("quit"));
		Game.Start();
		Play("click Cancel");
		Assert.Null(Find("ExitDialog"));
		// Cancel removes only the dialog; the menu copy stays.
		Assert.NotNull(Find("MainMenu(Clone)"));
	}

	[Fact]
	public void TheLightsFlash () {
		EnterLevel();
		var light1 = Find("Light1").GetComponent<Light>();
		// Twelve frames of 0.1 seconds, reading Light1 after each; Light2 must match it every
		// time.
		var seen = Enumerable.Range(0, 12).Select(i => {
			Play("wait 0.1");
			Assert.Equal(light1.intensity, Find("Light2").GetComponent<Light>().intensity);
			return light1.intensity;
		}).ToArray();
		Assert.All(seen, intensity => Assert.Contains(intensity, new[] { 0, 1.5f }));
		// Consecutive readings that differ are counted: at least 3 changes among the 11 pairs.
		Assert.True(seen.Zip(seen.Skip(1), (a, b) => a != b).Count(change => change) >= 3);
	}

	[Fact]
	public void EachSoundPlaysAloneAtPitchOne () {
		EnterLevel();
		// Pitch 2 is set beforehand so the one-shot lines show it was put back to 1; each sound
		// follows a stop.
		Find("Car").GetComponent<AudioSource>().pitch = 2;
		Play("hit Hurdle", "wait 1.5");
		Assert.Equal(new[] { "Car: stop", "Car: one-shot collision at pitch 1", "Car: stop", "Car: one-shot fail at pitch 1" },
			Engine.log.Where(l => l.StartsWith("Car:")));
		Game.Start();
		EnterLevel();
		Play("enter ParkingLot", "car 0 19 2");
		Assert.Equal(new[] { "Car: stop", "Car: one-shot win at pitch 1" }, Engine.log.Where(l => l.StartsWith("Car:")));
	}

	[Fact]
	public void ANewLevelStartsAfreshAfterTheLastEnded () {
		EnterLevel();
		Play("enter ParkingLot", "car 0 19 2");
		// LoadScene rebuilds level 1 directly, without the menus and without touching Constants,
		// which still hold the cleared level; the new level must still fail once on a hurdle.
		Engine.LoadScene(1);
		Play("wait 0.2", "hit Hurdle", "wait 2.5");
		Assert.Equal(1, Count("instantiated LevelFailedMenu(Clone)"));
	}
}
