/*
 * Lists nine fixed grid anchors and a Custom choice as an enum numbered implicitly from 0.
 */
using UnityEngine;

/// <summary>
/// The nine grid positions run row by row from top-left, so LeftTop is 0, RightBottom is 8 and
/// Custom is 9.
/// </summary>
public enum Anchor
{
    LeftTop = 0,
    CenterTop,
    RightTop,
    LeftMiddle,
    CenterMiddle,
    RightMiddle,
    LeftBottom,
    CenterBottom,
    RightBottom,
    Custom,
}
