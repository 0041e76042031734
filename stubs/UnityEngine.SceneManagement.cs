// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): LoadScene records the scene's name, and the
// host (example/) drops the loaded scene's objects and builds that scene before its next command.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static string pendingScene;

		public static void LoadScene (string sceneName)
		{
			pendingScene = sceneName;
		}
	}
}
