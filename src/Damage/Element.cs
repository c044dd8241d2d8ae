/*
 * Declares four damage elements. none is listed first, so it is the enum's default value.
 */
using UnityEngine;

public enum Element
{
    none,
    fire,
    ice,
    healing
}
