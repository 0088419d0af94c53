/*
 * Sample component applying Vector3Field to a Vector3 velocity field.
 */
using UnityEngine;

namespace propertydrawercollection
{
	public class Vector3FieldExample : MonoBehaviour
	{
		[Vector3Field]
		public
		Vector3 velocity;
	}
}
