/*
 * Sample component using each PasswordAttribute constructor: defaults, bounds 3 to 6, unmasked
 * with minimum 3, and unmasked 5 to 6.
 */
using UnityEngine;

namespace propertydrawercollection
{
	public class PasswordExample : MonoBehaviour
	{
		[Password]
		public string pass;
		[Password(3, 6)]
		public string pass2;
		[Password(3, false)]
		public string pass3;
		[Password(5, 6, false)]
		public string pass4;
	}
}
