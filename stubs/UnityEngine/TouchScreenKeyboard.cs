// Stand-in for UnityEngine.TouchScreenKeyboard, the on-screen keyboard (TextInput2D opens it). It holds
// the text it was opened with and stays active until another is opened, which closes it as the device's one
// keyboard does; the host's typing (EngineHost.TypeText) goes to the last one opened.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }

		internal static TouchScreenKeyboard s_Last;

		public static TouchScreenKeyboard Open(string text)
		{
			if (s_Last != null) s_Last.active = false;
			return s_Last = new TouchScreenKeyboard { text = text, active = true };
		}
	}
}
