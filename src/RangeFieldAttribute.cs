/*
 * PropertyAttribute with no settings that only marks a field for an editor drawer.
 */
using UnityEngine;

public class RangeFieldAttribute : PropertyAttribute
{
}
