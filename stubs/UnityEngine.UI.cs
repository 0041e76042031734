// Stand-in for Unity's UI module (UnityEngine.UI): the state of the components that the scripts read and set;
// nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}

	public class Image : Behaviour
	{
		public Color color = new Color (1, 1, 1, 1);
	}

	public class Toggle : Behaviour
	{
		public bool isOn;
	}

	public class Slider : Behaviour
	{
		public float minValue, maxValue = 1;
		float v;

		// kept between minValue and maxValue
		public float value {
			get => v;
			set => v = System.Math.Clamp (value, minValue, maxValue);
		}
	}
}
