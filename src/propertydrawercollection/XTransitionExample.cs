/*
 * Sample component applying XTransition to a string field.
 */
using UnityEngine;

namespace propertydrawercollection
{
	public class XTransitionExample : MonoBehaviour
	{
		[XTransition]
		public string presetName;
	}
}
