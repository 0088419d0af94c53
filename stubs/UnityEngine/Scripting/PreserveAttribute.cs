// Stand-in for Unity's UnityEngine.Scripting.PreserveAttribute (keeps code through Unity's code stripping):
// no effect here.
using System;

namespace UnityEngine.Scripting
{
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class PreserveAttribute : Attribute
	{
	}
}
