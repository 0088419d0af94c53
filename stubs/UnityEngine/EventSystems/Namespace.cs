// Stand-in for Unity's UnityEngine.EventSystems namespace: the game names the namespace (using) but none of
// its types, so it holds no public type; this internal marker only makes the namespace exist.
namespace UnityEngine.EventSystems
{
	internal static class NamespaceMarker
	{
	}
}
