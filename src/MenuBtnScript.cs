/*
 * Switches the UI canvases of both the menu and the game scene, loads scenes, and sets
 * Time.timeScale to pause and resume play. Start looks up each canvas by name and hides all but
 * the main menu and control canvases; any canvas missing from the current scene stays null, so
 * each handler relies on running in the scene where its button exists. Settings and statistics are
 * kept in PlayerPrefs: SettingsClick loads them into the controls and BackToMenuClick writes them
 * back. OnFinish, OnPause and OnContinue swap the control canvas for the finish or pause canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuBtnScript : MonoBehaviour 
{
	private GameObject MainMenuCanvas;
	private GameObject SettingsCanvas;
	private GameObject ControlCanvas;
	private GameObject FinishCanvas;
	private GameObject PauseCanvas;
	private GameObject StatsCanvas;

	void Start()
	{
		// GameObject.Find only returns active objects, so every canvas is looked up here before
		// any is hidden; the handlers below reactivate them through these saved references.
		MainMenuCanvas = GameObject.Find ("MainMenuCanvas");
		SettingsCanvas = GameObject.Find ("SettingsCanvas");
		StatsCanvas = GameObject.Find ("StatsCanvas");

		ControlCanvas = GameObject.Find ("ControlCanvas");
		FinishCanvas = GameObject.Find ("FinishCanvas");
		PauseCanvas = GameObject.Find ("PauseCanvas");

		if (FinishCanvas != null) {
			FinishCanvas.SetActive (false);
		}

		if (PauseCanvas != null) {
			PauseCanvas.SetActive (false);
		}

		if (SettingsCanvas != null) {
			SettingsCanvas.SetActive (false);
		}

		if (StatsCanvas != null) {
			StatsCanvas.SetActive (false);
		}
	}

	public void NewGameClick()
	{
		// Time.timeScale is global and is not reset by loading a scene, so it is set back to 1 in
		// case the game was left while paused.
		SceneManager.LoadScene ("Game");
		Time.timeScale = 1;
	}

	public void SettingsClick()
	{
		MainMenuCanvas.SetActive (false);
		SettingsCanvas.SetActive (true);

		// These lookups run after SettingsCanvas is activated, since Find skips inactive objects.
		// Volume defaults to 8, which PlayerController divides by 10 to get a listener volume of
		// 0.8.
		GameObject.Find ("VolumeSlider").GetComponent<Slider> ().value = PlayerPrefs.GetInt ("Volume", 8);
		GameObject.Find ("RightControlToggle").GetComponent<Toggle> ().isOn = PlayerPrefs.GetInt ("RightControl", 0) == 1;
		GameObject.Find ("FixedJoystickToggle").GetComponent<Toggle> ().isOn = PlayerPrefs.GetInt ("FixedJoystick", 0) == 1;
	}

	public void ExitClick()
	{
		Application.Quit ();
	}

	public void BackToMenuClick()
	{
		// The same button also leaves the stats screen; settings are saved only when it is the
		// settings canvas being closed.
		if (SettingsCanvas.activeSelf) {
			PlayerPrefs.SetInt ("Volume", (int)GameObject.Find ("VolumeSlider").GetComponent<Slider> ().value);
			PlayerPrefs.SetInt ("RightControl", GameObject.Find ("RightControlToggle").GetComponent<Toggle> ().isOn == false ? 0 : 1);
			PlayerPrefs.SetInt ("FixedJoystick", GameObject.Find ("FixedJoystickToggle").GetComponent<Toggle> ().isOn == false ? 0 : 1);

			PlayerPrefs.Save ();
		}

		SettingsCanvas.SetActive (false);
		StatsCanvas.SetActive (false);
		MainMenuCanvas.SetActive (true);
	}

	public void MainMenuClick()
	{
		SceneManager.LoadScene ("Menu"); 
		Time.timeScale = 1;
	}

	public void StatsClick()
	{
		MainMenuCanvas.SetActive (false);
		StatsCanvas.SetActive (true);

		// HumanTime ends its text with a newline, so play time and air time each take their own
		// line, e.g. 3725 seconds gives "1h 2m 5 sec.".
		GameObject.Find ("TotalText").GetComponent<Text> ().text = 
			HumanTime(PlayerPrefs.GetInt("StatPlayTime", 0)) + 
			HumanTime(PlayerPrefs.GetInt("StatAirTime", 0)) + 
			PlayerPrefs.GetInt("StatJumps", 0) + "\n" +
			PlayerPrefs.GetInt("StatFalls", 0);

		GameObject.Find ("LastText").GetComponent<Text> ().text = 
			PlayerPrefs.GetInt("StatLastPlayTime", 0) + " sec.\n" + 
			PlayerPrefs.GetInt("StatLastAirTime", 0) + " sec.\n" +
			PlayerPrefs.GetInt("StatLastJumps", 0) + "\n" +
			PlayerPrefs.GetInt("StatLastFalls", 0);

		// A best time of 0 means no run has been finished yet.
		GameObject.Find ("BestText").GetComponent<Text> ().text = PlayerPrefs.GetInt("StatBestTime", 0) + " sec.";
	}

	/// <summary>
	/// Converts seconds to "Xh Ym Z sec."; exact boundaries are split too, so 3600 gives "1h 0
	/// sec." and 60 gives "1m 0 sec.".
	/// </summary>
	string HumanTime(int time)
	{
		string result = string.Empty;

		if (time >= 3600) {
			result += (time / 3600).ToString () + "h ";
			time = time % 3600;
		}

		if (time >= 60) {
			result += (time / 60).ToString () + "m ";
			time = time % 60;
		}

		result += time.ToString () + " sec.\n";
		return result;
	}

	public void OnFinish()
	{
		ControlCanvas.SetActive (false);
		FinishCanvas.SetActive (true);
	}

	public void OnPause()
	{
		Time.timeScale = 0;
		ControlCanvas.SetActive (false);
		PauseCanvas.SetActive (true);
	}

	public void OnContinue()
	{
		PauseCanvas.SetActive (false);
		ControlCanvas.SetActive (true);
		Time.timeScale = 1;
	}

	void OnApplicationPause(bool pause){
		// Only in a scene with a pause canvas, and not while the finish screen is shown, does
		// leaving the app open the pause screen.
		if (pause && PauseCanvas != null && !FinishCanvas.activeSelf) {
			OnPause ();
		}
	}

	public void ResetStatClick()
	{
		PlayerPrefs.SetInt ("StatPlayTime", 0);
		PlayerPrefs.SetInt ("StatAirTime", 0);
		PlayerPrefs.SetInt ("StatJumps", 0);
		PlayerPrefs.SetInt ("StatFalls", 0);
		PlayerPrefs.SetInt ("StatLastPlayTime", 0);
		PlayerPrefs.SetInt ("StatLastAirTime", 0);
		PlayerPrefs.SetInt ("StatLastJumps", 0);
		PlayerPrefs.SetInt ("StatLastFalls", 0);
		PlayerPrefs.SetInt ("StatBestTime", 0);
		PlayerPrefs.Save ();

		// The stats screen is redrawn so the zeroed values show at once.
		StatsClick ();
	}
}
