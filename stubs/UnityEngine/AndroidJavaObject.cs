// Stand-in for Unity's AndroidJavaObject (a handle on a Java object on Android): plain, it holds nothing. The
// game names it only as the Intent argument of the purchase plug-in's activity-result event.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
	}
}
