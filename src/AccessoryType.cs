/*
 * Lists the accessory slots as enum members with explicit values, from None at 0 through Hip at 6.
 */
using UnityEngine;

public enum AccessoryType
{
    None = 0,
    Head = 1,
    Glass = 2,
    Arm = 3,
    Face = 4,
    Back = 5,
    Hip = 6,
}
