// Stand-in for UnityEngine.TouchScreenKeyboard, the on-screen keyboard (TextInput2D opens it). It holds
// the text it was opened with and stays active until closed; the host types nothing into it.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard { text = text, active = true };
		}
	}
}
