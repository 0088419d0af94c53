// Stand-in for Unity's TextAsset (a text file imported as an asset): plain, it holds its text. A blank
// placeholder (what Resources.Load makes) holds an empty text.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset() { name = ""; text = ""; }

		public string text { get; internal set; }
	}
}
