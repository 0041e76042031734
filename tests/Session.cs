using System.Linq;
using UnityEngine;
using Xunit;

// the scene, time, input and PlayerPrefs are shared
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// A player's session with the example: it starts in the Menu scene with nothing saved, and the commands are typed.
static class Session
{
	public static string Start (params string[] commands)
	{
		PlayerPrefs.DeleteAll ();
		Time.timeScale = 1;
		Example.quit = false;
		return Example.Load ("Menu") + Type (commands);
	}

	public static string Type (params string[] commands) => string.Concat (commands.Select (Example.Run));

	public static T Get<T> (string name) => Example.Find (name).GetComponent<T> ();

	public static int[] Prefs (params string[] keys) => keys.Select (k => PlayerPrefs.GetInt (k, -1)).ToArray ();
}
