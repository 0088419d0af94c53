using UnityEngine;

//! Core/Platform
/*!
 * \class Platform
 * Platform-dependent answers.
 */
public static class Platform
{
	//! ストアのURI
	/*!
	 * \param[in] package Android package name
	 * \param[in] appId App Store id
	 */
	public static string StoreURI(string package, string appId)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "itms-apps://itunes.apple.com/app/id" + appId;
		}
		return "market://details?id=" + package;
	}
}
