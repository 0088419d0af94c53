// Stand-in for the push notification plug-in (device registration with the push provider). There is
// no push provider here: Regist registers at once and hands out a token it makes, Unregist drops it,
// and the Is* calls report that state; push is available on the device once the plug-in is started.
using System;

public static class PushNotify
{
	public class Initialize
	{
		public Android android = new Android();
		public IOS ios = new IOS();

		public class Android
		{
			public string projectid;
			public bool profiling;
		}

		public class IOS
		{
			public bool profiling;
		}
	}

	private static bool s_Started;
	private static bool s_Error;
	private static string s_Token;

	public static void Start(Initialize initialize)
	{
		s_Started = true;
		s_Error = false;
	}

	public static void Destroy()
	{
		s_Started = false;
	}

	public static void Regist()
	{
		// Registering before Start is an error, as the plug-in has no project to register with.
		s_Error = !s_Started;
		if (!s_Error && string.IsNullOrEmpty(s_Token))
		{
			s_Token = "push-" + Guid.NewGuid().ToString("N");
		}
	}

	public static void Unregist()
	{
		s_Error = !s_Started;
		if (!s_Error)
		{
			s_Token = null;
		}
	}

	public static bool IsBusy() { return false; }
	public static bool IsWait() { return false; }
	public static bool IsError() { return s_Error; }
	public static string GetRegistedToken() { return s_Token ?? string.Empty; }
	public static bool IsSupport() { return true; }
	public static bool IsAvailable() { return s_Started; }
	public static bool IsExpired() { return false; }
	public static bool IsRegisted() { return !string.IsNullOrEmpty(s_Token); }

	/// <summary>For tests: forget the started state and the token.</summary>
	public static void Reset()
	{
		s_Started = false;
		s_Error = false;
		s_Token = null;
	}
}
