/*
 * Sample component using SceneName with enableOnly set to true and to false.
 */
using UnityEngine;

namespace propertydrawercollection
{
	public class SceneNameExample : MonoBehaviour
	{
		[SceneName(true)]
		public string sceneName;

		[SceneName(false)]
		public string sceneName2;
	}

}
