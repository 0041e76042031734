/*
 * Tests of the Menu scene: the city layout and the camera circling it, loading and saving of the
 * settings screen, the statistics text and its reset, and the exit button ending Example's loop.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	[Fact]
	public void CityTurnsSlowlyBehindTheMenu ()
	{
		Session.Start ();
		Transform ground = Example.Find ("ground").transform;
		int size = (int) ground.localScale.x;
		GameObject[] cubes = GameObject.FindGameObjectsWithTag ("Cube");
		Assert.InRange (size, 10, 19);
		// One cube per cell of a size × size grid.
		Assert.Equal (size * size, cubes.Length);
		Assert.Equal (new Vector3 (size * 5, 0, size * 5), ground.position);
		// made row by row; the central cells hold the taller blocks
		for (int k = 0; k < cubes.Length; k++) {
			// Cube k sits in row k / size, column k % size. For size 10, central means rows and
			// columns 4 to 6, since 3 < i < 7.
			int i = k / size, j = k % size;
			bool central = i > size * 0.3f && i < size * 0.7f && j > size * 0.3f && j < size * 0.7f;
			Assert.InRange (cubes [k].transform.localScale.y, central ? 15 : 10, central ? 29 : 19);
		}

		Transform cam = Example.Find ("MainCamera").transform;
		Session.Type ("frames 100");
		Vector3 position = cam.position;
		GameObject target = LookedAt (cam, cubes);
		Session.Type ("frames 100");
		// The same block stays in view at the same height while the camera moves more than 5
		// units, so the camera circles it.
		Assert.Same (target, LookedAt (cam, cubes));
		Assert.Equal (position.y, cam.position.y, 3);
		Assert.True (Vector3.Distance (position, cam.position) > 5);
		Assert.InRange (target.transform.position.x, size * 3.5f, size * 6.5f);
		Assert.InRange (target.transform.position.z, size * 3.5f, size * 6.5f);
	}

	// the block on the camera's line of sight
	static GameObject LookedAt (Transform cam, GameObject[] cubes)
	{
		return cubes.First (c => {
			float distance = Vector3.Distance (cam.position, c.transform.position);
			return Vector3.Distance (cam.position + cam.rotation * new Vector3 (0, 0, distance), c.transform.position) < 0.01f;
		});
	}

	[Fact]
	public void SettingsAreShownAndSavedOnlyFromTheSettingsScreen ()
	{
		Session.Start ("tap SettingsBtn");
		// Unsaved settings show as volume 8 with both toggles off.
		Assert.Equal (8, Session.Get<Slider> ("VolumeSlider").value);
		Assert.False (Session.Get<Toggle> ("RightControlToggle").isOn);
		Assert.False (Session.Get<Toggle> ("FixedJoystickToggle").isOn);

		Session.Type ("set VolumeSlider 3", "set RightControlToggle 1", "set FixedJoystickToggle 1", "tap BackBtn");
		Assert.Equal (new[] { 3, 1, 1 }, Session.Prefs ("Volume", "RightControl", "FixedJoystick"));
		Assert.NotNull (GameObject.Find ("MainMenuCanvas"));
		// Rebuilding the menu shows that the values came from the saved prefs.
		Example.Load ("Menu");
		Session.Type ("tap SettingsBtn");
		Assert.Equal (3, Session.Get<Slider> ("VolumeSlider").value);
		Assert.True (Session.Get<Toggle> ("RightControlToggle").isOn);
		Assert.True (Session.Get<Toggle> ("FixedJoystickToggle").isOn);

		Session.Type ("tap BackBtn");
		PlayerPrefs.DeleteAll ();
		// From the statistics screen SettingsBtn is hidden, so only its message is printed.
		// BackBtn from statistics saves no settings, so the prefs stay -1.
		Assert.Equal ("SettingsBtn is not on screen\n", Session.Type ("tap StatsBtn", "tap SettingsBtn", "tap BackBtn"));
		Assert.Equal (new[] { -1, -1, -1 }, Session.Prefs ("Volume", "RightControl", "FixedJoystick"));
	}

	[Fact]
	public void StatisticsShowTheSavedFiguresAndReset ()
	{
		string[] keys = { "StatPlayTime", "StatAirTime", "StatJumps", "StatFalls", "StatLastPlayTime", "StatLastAirTime", "StatLastJumps", "StatLastFalls", "StatBestTime" };
		int[] values = { 3660, 3600, 7, 2, 59, 12, 3, 1, 40 };
		Session.Start ();
		for (int i = 0; i < keys.Length; i++) {
			PlayerPrefs.SetInt (keys [i], values [i]);
		}
		Session.Type ("tap StatsBtn");
		// 3660 s gives "1h 1m 0 sec." and 3600 s gives "1h 0 sec.", so a zero minute count is left
		// out.
		Assert.Equal ("1h 1m 0 sec.\n1h 0 sec.\n7\n2", Session.Get<Text> ("TotalText").text);
		Assert.Equal ("59 sec.\n12 sec.\n3\n1", Session.Get<Text> ("LastText").text);
		Assert.Equal ("40 sec.", Session.Get<Text> ("BestText").text);

		Session.Type ("tap ResetBtn");
		Assert.Equal (new int[9], Session.Prefs (keys));
		Assert.Equal ("0 sec.\n0 sec.\n0\n0", Session.Get<Text> ("TotalText").text);
		Assert.Equal ("0 sec.", Session.Get<Text> ("BestText").text);
	}

	[Fact]
	public void ExitEndsTheExample ()
	{
		Session.Start ("tap ExitBtn");
		// ExitBtn leads to Application.quitting, whose handler sets Example.quit.
		Assert.True (Example.quit);
	}
}
