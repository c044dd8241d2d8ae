/*
 * Declares enums for ability categories, aim marker shapes (including none) and drop levels.
 */
using UnityEngine;

public enum AbilityType
{
    A_Basic,
    A_Special,
    A_Consumable
}

public enum AimMarker
{
    line,
    circle,
    cone,
    square,
    none
}

public enum DropType
{
    low,
    medium,
    high,
    boss
}
