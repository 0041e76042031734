/*
 * Tests of the Game scene. Each test starts at the menu, types the commands that Example.Run
 * reads, and checks the player, the camera, the finish, the canvases, the audio and the saved
 * statistics. With 0.02 s frames, 50 frames make one second, which is how the expected times below
 * are derived.
 */
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Looked up on every use, because each scene load replaces the objects and a Transform kept
	/// from before would belong to a dropped object.
	/// </summary>
	static Transform Player => Example.Find ("Player").transform;
	static Transform Camera => Example.Find ("MainCamera").transform;

	[Fact]
	public void NewGameBuildsACityWithAFinishAndTakesTheSettings ()
	{
		Assert.Equal ("Menu\nGame\n", Session.Start ("tap NewGameBtn"));
		Transform start = Example.Find ("start").transform, finish = Example.Find ("finish").transform;
		// The spawn point is above the start cube, one unit higher than the cube's height.
		Assert.Equal (new Vector3 (start.position.x, start.localScale.y + 1, start.position.z), Player.position);
		Assert.Equal ("FinishMaterial", finish.GetComponent<Renderer> ().material.name);
		// The finish must be farther from the spawn than 5 × the ground's x scale, for example
		// more than 50 units when the city is 10 cells wide.
		Assert.True (Vector3.Distance (finish.position, Player.position) > Example.Find ("ground").transform.localScale.x * 5);
		Transform title = finish.GetChild (0);
		Assert.True (title.position.y > finish.localScale.y);
		Assert.NotNull (GameObject.Find ("ControlCanvas"));
		Assert.Null (GameObject.Find ("FinishCanvas"));
		Assert.Null (GameObject.Find ("PauseCanvas"));
		// The default volume setting shows as 8 on the slider and gives 0.8 here; Volume 5 below
		// gives 0.5.
		Assert.Equal (0.8f, AudioListener.volume);
		Assert.True (Session.Get<SimpleJoystick> ("Joystick").SnapsToFinger);
		Assert.True (Session.Get<SimpleJoystick> ("Joystick").HideOnRelease);
		Assert.Equal (Vector2.zero, Session.Get<RectTransform> ("Joystick").anchorMin);

		// the title turns to the player, yaw only
		Session.Type ("axis Horizontal 1", "frames 30");
		Vector3 toPlayer = Player.position - title.position;
		toPlayer.y = 0;
		// Turning a forward vector of length |toPlayer| by the title's rotation must give
		// toPlayer, so the title faces the player horizontally.
		Assert.True (Vector3.Distance (title.rotation * new Vector3 (0, 0, Vector3.Distance (toPlayer, Vector3.zero)), toPlayer) < 0.01f);

		// Set without Save; the next scene still reads the values because PlayerPrefs stays in
		// memory.
		PlayerPrefs.SetInt ("Volume", 5);
		PlayerPrefs.SetInt ("RightControl", 1);
		PlayerPrefs.SetInt ("FixedJoystick", 1);
		Assert.Equal ("Game\n", Session.Type ("tap PauseBtn", "tap NewGameBtn"));
		Assert.Equal (1, Time.timeScale);
		Assert.Equal (0.5f, AudioListener.volume);
		// RightControl moves the joystick to the right-hand corner and swaps the other controls,
		// and FixedJoystick turns off snapping and hiding.
		Assert.False (Session.Get<SimpleJoystick> ("Joystick").SnapsToFinger);
		Assert.False (Session.Get<SimpleJoystick> ("Joystick").HideOnRelease);
		Assert.Equal (Vector2.right, Session.Get<RectTransform> ("Joystick").anchorMin);
		Assert.Equal (Vector2.up, Session.Get<RectTransform> ("Touchpad").pivot);
		Assert.True (Session.Get<RectTransform> ("Touchpad").anchoredPosition.x > 0);
		Assert.Equal (Vector2.zero, Session.Get<RectTransform> ("JumpButton").anchorMax);
		Assert.True (Session.Get<RectTransform> ("JumpButton").anchoredPosition.x > 0);
		Assert.Equal (Vector2.one, Session.Get<RectTransform> ("PauseBtn").anchorMin);
		Assert.Equal (new Vector2 (-10, -10), Session.Get<RectTransform> ("PauseBtn").anchoredPosition);

		Assert.Equal ("Game\n", Session.Type ("touch finish", "tap NewGameBtn"));
		Assert.True (Session.Get<PlayerController> ("Player").enabled);
	}

	[Fact]
	public void PlayerRunsAlongTheCameraHeadingAndTurns ()
	{
		Session.Start ("tap NewGameBtn", "axis ViewHorizontal 1", "frames 25", "axis ViewHorizontal 0");
		// 25 frames are 0.5 s, which at a rotationSpeed of 90 gives 45°, shared by the player and
		// the camera.
		Assert.Equal (45, Player.eulerAngles.y, 2);
		Assert.Equal (45, Camera.eulerAngles.y, 2);

		// forward input is doubled: 2 × speed 10 for one second
		Vector3 before = Player.position;
		Session.Type ("axis Vertical 1", "frames 50");
		// 50 frames are 1 s at twice speed 10, so 20 units along the camera's heading.
		Assert.True (Vector3.Distance (before + Camera.rotation * new Vector3 (0, 0, 20), Player.position) < 0.01f);
		Assert.True (Player.GetComponents<AudioSource> () [0].isPlaying);

		// on a roof the run stops within a few frames, in the air it goes on
		before = Player.position;
		// The player still moves during the first 10 frames after release and has stopped by the
		// 11th.
		Session.Type ("axis Vertical 0", "frames 10");
		Assert.NotEqual (before, Player.position);
		before = Player.position;
		Session.Type ("frames 1");
		Assert.Equal (before, Player.position);
		Session.Type ("button Jump 1", "axis Vertical 1", "frames 5", "axis Vertical 0", "frames 20");
		before = Player.position;
		Session.Type ("frames 1");
		Assert.NotEqual (before, Player.position);
	}

	[Fact]
	public void JumpFromARoofAndLandFromAbove ()
	{
		Session.Start ("tap NewGameBtn", "button Jump 1", "frames 200");
		// Jump held for 200 frames counts as a single jump.
		Assert.Equal (1, PlayerPrefs.GetInt ("StatJumps"));
		Assert.Equal (new Vector3 (0, 300, 0), Session.Get<Rigidbody> ("Player").velocity);
		Assert.InRange (Camera.eulerAngles.x, 29.9f, 30.3f);

		// a wall contact doesn't land
		Session.Type ("touch start 0", "frames 1");
		Assert.Equal (1, PlayerPrefs.GetInt ("StatJumps"));
		// After a release and a landing from above, the camera pitch is back to 0 within 12
		// frames.
		Session.Type ("button Jump 0", "touch start", "frames 12");
		Assert.Equal (0, Camera.eulerAngles.x, 3);
		Session.Type ("button Jump 1", "frames 1");
		Assert.Equal (2, PlayerPrefs.GetInt ("StatJumps"));

		Session.Type ("leave start");
		// After leaving the roof, exactly one of sources 2 and 3 plays.
		Assert.Single (Player.GetComponents<AudioSource> ().Skip (2), s => s.isPlaying);
	}

	[Fact]
	public void FallFadesToWhiteAndRespawnsAtTheStart ()
	{
		Session.Start ("tap NewGameBtn");
		Vector3 spawn = Player.position;
		Image panel = Session.Get<Image> ("FadeWhitePanel");
		Rigidbody body = Session.Get<Rigidbody> ("Player");
		Session.Type ("axis Vertical 1", "frames 10", "axis Vertical 0", "touch ground", "frames 10");
		Assert.True (body.isKinematic);
		Assert.True (panel.enabled);
		// Ten frames after touching the ground, the panel is half faded; after 11 more the player
		// is at the spawn, and after 25 more the fade ends.
		Assert.Equal (0.5f, panel.color.a, 3);
		Assert.NotEqual (spawn, Player.position);

		Session.Type ("frames 11");
		Assert.Equal (spawn, Player.position);
		Assert.Equal (1, PlayerPrefs.GetInt ("StatFalls"));
		Assert.True (body.isKinematic);
		Session.Type ("frames 25");
		Assert.False (panel.enabled);
		Assert.False (body.isKinematic);

		// dropping below the ground falls too
		Player.position = new Vector3 (spawn.x, -1, spawn.z);
		Session.Type ("frames 1");
		Assert.True (body.isKinematic);
	}

	[Fact]
	public void FinishShowsTheRunAndKeepsTheBestTime ()
	{
		string[] keys = { "StatLastPlayTime", "StatLastAirTime", "StatLastJumps", "StatLastFalls", "StatBestTime" };
		// A wall contact with the finish does not end the run.
		Session.Start ("tap NewGameBtn", "frames 110", "touch finish 0");
		Assert.Null (GameObject.Find ("FinishCanvas"));

		Session.Type ("button Jump 1", "frames 60", "touch finish");
		Assert.NotNull (GameObject.Find ("FinishCanvas"));
		Assert.Null (GameObject.Find ("ControlCanvas"));
		Assert.True (Example.Find ("finish").transform.GetChild (0).GetComponent<AudioSource> ().isPlaying);
		// 170 frames are 3.4 s and 60 airborne frames are 1.2 s, shown as 3 and 1 seconds.
		Assert.Equal ("3 sec.\n1 sec.\n1", Session.Get<Text> ("ScoreNumbers").text);
		Assert.False (Session.Get<PlayerController> ("Player").enabled);
		Assert.Equal (new[] { 3, 1, 1, 0, 3 }, Session.Prefs (keys));

		// a longer run keeps the best time, a shorter one takes its place
		Session.Type ("tap NewGameBtn", "frames 260", "touch finish");
		Assert.Equal (new[] { 5, 0, 0, 0, 3 }, Session.Prefs (keys));
		Session.Type ("tap NewGameBtn", "frames 60", "touch finish");
		Assert.Equal (1, PlayerPrefs.GetInt ("StatBestTime"));
	}

	[Fact]
	public void PauseStopsTimeAndTheBackgroundPausesOnlyARunningGame ()
	{
		// "background" in the menu leaves time running.
		Session.Start ("background");
		Assert.Equal (1, Time.timeScale);

		Session.Type ("tap NewGameBtn", "axis Vertical 1", "tap PauseBtn");
		Vector3 before = Player.position;
		Session.Type ("frames 50");
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (before, Player.position);
		Assert.NotNull (GameObject.Find ("PauseCanvas"));
		Assert.Null (GameObject.Find ("ControlCanvas"));
		Session.Type ("tap ContinueBtn", "frames 1");
		Assert.NotEqual (before, Player.position);
		Assert.Null (GameObject.Find ("PauseCanvas"));

		// "background" pauses only a running game: not after "tap MenuBtn", which restores the
		// time scale, and not after the finish.
		Session.Type ("background");
		Assert.Equal (0, Time.timeScale);
		Assert.Equal ("Menu\n", Session.Type ("tap MenuBtn"));
		Assert.Equal (1, Time.timeScale);
		Session.Type ("tap NewGameBtn", "touch finish", "background");
		Assert.Equal (1, Time.timeScale);
	}

	[Fact]
	public void PlayAndAirTimeGrowBySecondsUntilTheFinish ()
	{
		Session.Start ("tap NewGameBtn", "frames 110");
		// After 2.2 s, play time is 2 and air time is -1, the same figure MenuTests expects for
		// keys right after DeleteAll.
		Assert.Equal (new[] { 2, -1 }, Session.Prefs ("StatPlayTime", "StatAirTime"));
		Session.Type ("button Jump 1", "frames 110");
		Assert.Equal (new[] { 4, 2 }, Session.Prefs ("StatPlayTime", "StatAirTime"));
		Session.Type ("touch finish", "frames 200");
		// The totals stop growing once the finish is reached.
		Assert.Equal (new[] { 4, 2 }, Session.Prefs ("StatPlayTime", "StatAirTime"));
	}
}
