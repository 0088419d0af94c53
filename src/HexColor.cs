/*
 * Splits 0xRRGGBBAA into four bytes, each divided by 255: 0xFF0000FF gives opaque red.
 */
using UnityEngine;

/// <summary>
/// 0xRRGGBBAA -> Color
/// </summary>
public static class HexColor
{
	public static Color Parse(uint rgba)
	{
		return new Color(
			((rgba >> 24) & 0xFF) / 255f,
			((rgba >> 16) & 0xFF) / 255f,
			((rgba >> 8) & 0xFF) / 255f,
			(rgba & 0xFF) / 255f);
	}
}
