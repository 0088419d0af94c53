// Stand-in for the InfinityCode plug-in namespace: TitleDownload names it in a using and uses none of
// its types, so it only has to exist.
namespace InfinityCode
{
	internal static class Namespace { }
}
