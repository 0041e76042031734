// Replacement for the CN Controls touch-input asset: the virtual axes and buttons that its joystick, touchpad and
// jump button set (here example/'s typed input sets them), and the joystick's two settings.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
	public static class CnInputManager
	{
		// a button is held while its value is not 0
		static readonly Dictionary<string, float> values = new Dictionary<string, float> ();

		public static void SetAxis (string name, float value)
		{
			values [name] = value;
		}

		public static float GetAxis (string name) => values.TryGetValue (name, out float value) ? value : 0;

		public static bool GetButton (string name) => GetAxis (name) != 0;
	}

	public class SimpleJoystick : MonoBehaviour
	{
		public bool SnapsToFinger = true;
		public bool HideOnRelease;
	}
}
