/*
 * Enumerates pointer hover states and the phases of a press, from free through push, hold and
 * release to cancel.
 */
using UnityEngine;

public enum InputHover
{
    None = 0,
    Focus,
    Hover,
    Outed,
}

public enum InputState
{
    Free = 0,
    /// <summary>
    /// Idle is another name for Free, so both equal 0 and Push is 1.
    /// </summary>
    Idle = Free,
    Push,
    Hold,
    Release,
    Cancel,
}
