// Stand-in for Unity's SystemInfo: plain values of the machine the stand-in runs on.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "UnityEngine stand-in"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		// Unknown here, as Unity reports it: 0.
		public static int processorFrequency { get { return 0; } }
		// In megabytes.
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}
}
