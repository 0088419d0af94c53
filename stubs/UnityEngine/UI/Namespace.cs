// Stand-in for Unity's UnityEngine.UI namespace: the game names the namespace (using) but none of its types,
// so it holds no public type; this internal marker only makes the namespace exist.
namespace UnityEngine.UI
{
	internal static class NamespaceMarker
	{
	}
}
