/*
 * Declares the two knockback kinds, directional and center-based, as an enum.
 */
using UnityEngine;

public enum KnockbackType
{
    directional,
    centerBased
}
